/*
 * Draws a negative number as a vertical column of animated laser rods under rootRods, one unit per
 * rod, and plays their vanishing tweens when numbers cancel. RefreshView appends rods. Each call
 * with exactly 10 advances a tens counter, so the next call starts 10 units higher with a plus
 * sign at the boundary. Clear resets the rods, the counter and the list, as IntegerNums does
 * before recomputing.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using TalreLin.School.Utilities;

namespace TalreLin.School.Core.Tools.Nums.IntegerNums.Scripts
{
    public class LaserDisplayer : MonoBehaviour
    {
        [SerializeField]
        private GameObject laserTemplate;
        [SerializeField]
        private GameObject plusTemplate;
        [SerializeField]
        private GameObject rootRods;

        [SerializeField]
        private AudioClip laserClip;

        /// <summary>
        /// Count of full groups of ten drawn so far. It sets the vertical offset of later rods and
        /// plus signs.
        /// </summary>
        private int tensNumber;

        /// <summary>
        /// Rods in creation order, bottom first. MergeAnimation(int) relies on this order.
        /// </summary>
        private List<Transform> createdLasersTransforms = new List<Transform>();

        public List<Transform> CreatedLasersTransforms
        {
            get
            {
                return createdLasersTransforms;
            }
        }

        public void Clear()
        {
            rootRods.ClearAllChild();
            tensNumber = 0;
            createdLasersTransforms.Clear();
        }

        /// <summary>
        /// Example: RefreshView(10) puts rods at y 0.5 to 9.5 and sets tensNumber to 1. A later
        /// RefreshView(3) adds a plus at y 10 and rods at 10.5, 11.5 and 12.5. A value of 0 draws
        /// nothing.
        /// </summary>
        public void RefreshView(int _value)
        {
            if(tensNumber > 0 && _value > 0)
            {
                CreatePlus();
            }
            for (int i = 0; i < _value; i++)
            {
                GameObject laserGO = CreateLaser(i);
                laserGO.transform.localPosition = new Vector3(0, i + 0.5f + (tensNumber * 10), -0.5f);
                createdLasersTransforms.Add(laserGO.transform);
            }
            if(_value == 10)
            {
                tensNumber++;
            }
        }

        protected GameObject CreateLaser(int index)
        {
            // Each rod is a fresh copy of the template. It is named with its index within the
            // current call, activated, and given a looping sprite-sheet animation.
            GameObject laserGo = GameObject.Instantiate<GameObject>(laserTemplate);
            laserGo.name = laserGo.name + "_" + index.ToString();
            laserGo.SetActive(true);
            laserGo.transform.SetParent(rootRods.transform);
            laserGo.GetComponent<SpriteSheet>().PlayAnim(0.15f, true, new int[] { 0, 4, 5, 6, 1, 3, 2, 1 });
            return laserGo;
        }

        protected void CreatePlus()
        {
            GameObject plusGo = GameObject.Instantiate<GameObject>(plusTemplate);
            plusGo.name = plusGo.name + "_" + tensNumber.ToString();
            plusGo.SetActive(true);
            plusGo.transform.SetParent(rootRods.transform);
            plusGo.transform.localPosition = new Vector3(0, tensNumber * 10, 0);
        }

        public void MergeAnimation()
        {
            foreach (Transform transform in createdLasersTransforms)
            {
                LaserVanishingAnimation(transform);
            }
        }

        /// <summary>
        /// Vanishes the first animationNumber rods, which are the lowest ones. Asking for more rods
        /// than exist simply vanishes all of them.
        /// </summary>
        public void MergeAnimation(int animationNumber)
        {
            for (int i = 0; i < createdLasersTransforms.Count && i < animationNumber; i++)
            {
                LaserVanishingAnimation(createdLasersTransforms[i]);
            }
        }

        /// <summary>
        /// laserNumber indexes the creation order. speedFactor scales both the delay and the tween
        /// durations.
        /// </summary>
        public void LaserVanishingAnimation(int laserNumber, float speedFactor = 1)
        {
            LaserVanishingAnimation(createdLasersTransforms[laserNumber], speedFactor);
        }

        private void LaserVanishingAnimation(Transform transform, float speedFactor = 1)
        {
            // Higher rods start later, at 1 s per 40 units; for example, a rod at y 10.5 waits
            // about 0.26 s. The rod stretches to 2.2 in Y, then shrinks to 0, while widening to
            // 1.25 in X. SetLink kills the sequence when this GameObject is destroyed.
            float delay = (transform.localPosition.y / 40) * speedFactor;
            DOTween.Sequence()
                .AppendInterval(delay)
                .Append(transform.DOScaleY(2.2f, 0.5f * speedFactor).SetEase(Ease.InQuad))
                .Append(transform.DOScaleY(0, 0.5f * speedFactor).SetEase(Ease.OutQuad))
                .SetLink(this.gameObject);
            transform.DOScaleX(1.25f, 0.5f * speedFactor).SetDelay(delay);
        }

        public void PlayLaserSound()
        {
            SoundMgr.PlaySoundOnCam(laserClip, 0.15f, false);
        }
    }
}
