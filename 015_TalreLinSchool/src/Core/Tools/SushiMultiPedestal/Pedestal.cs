/*
 * Holds at most one sushi on a pedestal. The spot's compute event links a vertically oriented
 * sushi whose multiplicand is 1. Leaving the spot, being dragged, being sliced or being rejected
 * releases it. While linked, the sushi is pinned to the anchor every frame, its lateral merger
 * collider is off, and its value and slice events are watched. Each link, and each value change
 * that keeps multiplicand 1, raises OnSushiSpoted so an owner can re-check all pedestals. Reject
 * moves the sushi off and raises OnSushiRejected.
 */
using System;
using System.Linq;
using TalreLin.School.Core.Tools.Nums.Sushi.Scripts;
using TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Merger;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;

namespace TalreLin.School.Core.Tools.SushiMultiPedestal
{
    public class Pedestal : MonoBehaviour
    {
        /// <summary>
        /// Source of the compute and exit events that link and release sushi.
        /// </summary>
        [SerializeField] private SushiSpot spot = default(SushiSpot);
        /// <summary>
        /// Position the linked sushi is snapped to on link and every frame; a rejected sushi is
        /// dropped one unit above it.
        /// </summary>
        [SerializeField] private GameObject anchorPoint = default(GameObject);

        /// <summary>
        /// Linked sushi, or null when the pedestal is empty; every handler tests it before acting.
        /// </summary>
        [SerializeField] private Sushi currentSushi = default(Sushi);

        public Sushi CurrentSushi => this.currentSushi;

        /// <summary>
        /// Cached on link so the drag handler can be removed later; it is not cleared when the
        /// sushi is unlinked.
        /// </summary>
        private DraggableSushi currentDraggableSushi = default(DraggableSushi);
        private SushiMerger currentLateralSushiMerger = default(SushiMerger);

        public Action<Pedestal> OnSushiSpoted;
        public Action<Pedestal> OnSushiRejected;

        private void Awake()
        {
            this.spot.m_OnCompute += this.OnCompute;
            this.spot.m_OnExit += this.OnExit;
        }

        /// <summary>
        /// get the value of the sushi, 0 if no sushi on pedestal
        /// </summary>
        public int GetValue()
        {
            var returnValue = 0;
            if (this.currentSushi != null)
            {
                returnValue = this.currentSushi.Multiplier;
            }

            return returnValue;
        }

        /// <summary>
        /// Links only when the pedestal is empty and the sushi arrives vertically with multiplicand
        /// 1, e.g. multiplier 4 with multiplicand 1 links, while multiplicand 2 is ignored.
        /// </summary>
        private void OnCompute(SushiMergeableBase _mergeable)
        {
            if (this.currentSushi == null
                && (_mergeable is SushiMergeable)
                && _mergeable.Orientation == SushiMergeableOrientation.VERTICAL)
            {
                var sushi = ((SushiMergeable) _mergeable).Sushi;
                if (this.currentSushi == null && sushi.Multiplicand == 1)
                {
                    this.LinkSushi(sushi);
                    SoundMgr.PlaySoundOnCam("Sounds/chtonk2", 0.25f);
                }
            }
        }

        /// <summary>
        /// Releases only when the leaving sushi is the linked one; other sushi exiting the spot
        /// change nothing.
        /// </summary>
        private void OnExit(SushiMergeableBase _mergeable)
        {
            if ((this.currentSushi != null)
                && (_mergeable is SushiMergeable)
                && (((SushiMergeable) _mergeable).Sushi == this.currentSushi))
            {
                this.UnLinkSushi(this.currentSushi);
                this.currentSushi = null;
            }
        }

        /// <summary>
        /// Link sushi to pedestal overiding existing sushi if set
        /// </summary>
        private void LinkSushi(Sushi _sushi)
        {
            this.currentSushi = _sushi;
            this.currentSushi.transform.position = this.anchorPoint.transform.position;
            this.OnSushiSpoted?.Invoke(this);
            // Removes handlers left on the previously cached drag and merger components and turns
            // that merger's collider back on. It also takes this pedestal's handlers off the
            // sushi, so the subscriptions below are not doubled.
            this.UnLinkSushi(_sushi);

            // A listener of OnSushiSpoted may have rejected this sushi and cleared currentSushi;
            // if so the value, slice, drag and merger hooks are skipped.
            if (this.currentSushi == null)
            {
                return;
            }

            _sushi.OnValueChange += this.OnSushiValueChange;
            _sushi.OnSliced += this.OnSushiSliced;
            this.currentDraggableSushi = this.currentSushi.GetComponentInChildren<DraggableSushi>();
            this.currentDraggableSushi.m_DraggedStart += this.OnLinkedSushiDragStart;

            this.currentLateralSushiMerger =
                this.currentSushi.GetComponentsInChildren<SushiMerger>().Where(x => x.Orientation == MergerOrientation.LATERAL).FirstOrDefault();
            // The lateral merger's BoxCollider stays off while the sushi is linked; UnLinkSushi
            // turns it back on.
            this.currentLateralSushiMerger.GetComponent<BoxCollider>().enabled = false;
        }

        /// <summary>
        /// Picking the sushi up releases it at once, so Update stops pinning it to the anchor.
        /// </summary>
        private void OnLinkedSushiDragStart()
        {
            this.UnLinkSushi(this.currentSushi);
            this.currentSushi = null;
        }

        private void UnLinkSushi(Sushi _sushi)
        {
            if (this.currentDraggableSushi != null)
            {
                this.currentDraggableSushi.m_DraggedStart -= this.OnLinkedSushiDragStart;
            }

            if (this.currentLateralSushiMerger != null)
            {
                this.currentLateralSushiMerger.GetComponent<BoxCollider>().enabled = true;
            }

            _sushi.OnValueChange -= this.OnSushiValueChange;
            _sushi.OnSliced -= this.OnSushiSliced;
        }
        
        /// <summary>
        /// A value change keeps the sushi only while its multiplicand stays 1; any other value
        /// rejects it off the pedestal.
        /// </summary>
        private void OnSushiValueChange(int _multiplier, int _multiplicand)
        {
            if (_multiplicand != 1)
            {
                this.Reject();
            }
            else
            {
                this.OnSushiSpoted?.Invoke(this);
            }
        }

        private void OnSushiSliced(Sushi _origin, Sushi _n1, Sushi _n2)
        {
            // Only a slice of the linked sushi matters: it is released, and the first piece is
            // relinked if its multiplicand is 1; the second piece is never linked here.
            if (_origin == this.currentSushi)
            {
                this.UnLinkSushi(this.currentSushi);
                this.currentSushi = null;
                if (_n1.Multiplicand == 1)
                {
                    this.LinkSushi(_n1);
                }
            }
        }

        /// <summary>
        /// reject current sushi on this pedestal
        /// </summary>
        public void Reject()
        {
            if (this.currentSushi != null)
            {
                SoundMgr.PlaySoundOnCam("Sounds/chtonk2", 0.25f);
                // Moved one unit above the anchor; Update no longer pins it because currentSushi
                // is cleared below.
                this.currentSushi.transform.position = this.anchorPoint.transform.position + new Vector3(0, 1, 0);
                this.UnLinkSushi(this.currentSushi);
                // Raised before currentSushi is cleared, so listeners can still read CurrentSushi.
                this.OnSushiRejected?.Invoke(this);
                this.currentSushi = null;
            }
        }

        /// <summary>
        /// Re-pins the linked sushi every frame so it stays on the anchor.
        /// </summary>
        private void Update()
        {
            if (this.currentSushi != null)
            {
                this.currentSushi.transform.position = this.anchorPoint.transform.position;
            }
        }
    }
}
