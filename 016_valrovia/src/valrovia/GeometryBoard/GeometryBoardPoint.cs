/*
 * A lattice point of the board that tracks which GeometryBoardGeoPoints currently rest on it.
 * AddTouchedPoint and RemoveTouchedPoint keep that list free of duplicates and switch the base
 * touch highlight. PlayWave forwards a wave to each resting point or, when none remain, plays its
 * own wave animation. It holds two coordinates set separately, one by Init and one by
 * SetBoardCoordinate, and GetCoordText formats the Init one.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace VALROVIA.GeometryBoard
{
    public class GeometryBoardPoint : GeometryBoardPointBase
    {
        public GeoCoordinate CurrentCoordinate
        {
            get;
            private set;
        }

        public GeoCoordinate BoardCoordinate
        {
            get;
            private set;
        }

        Animator myAnimator;
        
        protected override void Awake()
        {
            base.Awake();
            myAnimator = GetComponent<Animator>();
        }

        /// <summary>
        /// Unity calls this when a renderer on the object becomes visible to any camera, restarting
        /// the idle animation.
        /// </summary>
        private void OnBecameVisible()
        {
            PlayAnimation("idle");
        }

        public void Init(GeoCoordinate coord)
        {
            CurrentCoordinate = coord;
        }

        public void SetBoardCoordinate(GeoCoordinate coord)
        {
            BoardCoordinate = coord;
        }

        List<GeometryBoardGeoPoint> touchedGeoPoints = new List<GeometryBoardGeoPoint>();

        public void PlayWave()
        {
            StartCoroutine(PlayWaveCoroutine());
        }

        IEnumerator PlayWaveCoroutine()
        {
            // Destroyed entries are purged first, so no wave is sent to a point that no longer
            // exists.
            ClearEmptyPoints();
            if (!gameObject.activeSelf)
                yield break;

            // Waits one frame before reading the list.
            yield return null;

            if (touchedGeoPoints.Count < 1)
            {
                PlayAnimation("wave");
                yield break;
            }

            foreach (var point in touchedGeoPoints)
            {
                point.PointWave();
            }
        }

        void PlayAnimation(string trigger)
        {
            myAnimator.SetTrigger(trigger);
        }

        void ClearEmptyPoints()
        {
            // Collected first and removed afterwards, because removing inside the foreach would
            // throw. Unity's == null is also true for destroyed objects.
            List<GeometryBoardGeoPoint> empties = new List<GeometryBoardGeoPoint>(); 
            foreach (var item in touchedGeoPoints)
            {
                if (item == null)
                {
                    empties.Add(item);
                }
            }

            foreach (var empty in empties)
            {
                touchedGeoPoints.Remove(empty);
            }
        }

        public void AddTouchedPoint(GeometryBoardGeoPoint point)
        {
            if(touchedGeoPoints.Contains(point))
            {
                return;
            }
            touchedGeoPoints.Add(point);
            // The highlight is set on every new entry. In RemoveTouchedPoint, removing any one
            // entry returns it to the default colour even when others remain.
            OnTouchAnimaiton(true);
        }

        public void RemoveTouchedPoint(GeometryBoardGeoPoint point)
        {
            if(!touchedGeoPoints.Contains(point))
            {
                return;
            }
            touchedGeoPoints.Remove(point);
            OnTouchAnimaiton(false);
        }

        public string GetCoordText()
        {
            // Example: CurrentCoordinate (3,-1) gives "(3,-1)".
            return "("+CurrentCoordinate.x.ToString()+","+CurrentCoordinate.y.ToString()+")";
        }
    }
}
