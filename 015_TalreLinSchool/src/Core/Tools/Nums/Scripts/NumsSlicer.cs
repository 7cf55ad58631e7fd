/*
 * Cuts Nums objects with a swipe. Update starts a drag when a single touch goes down on nothing
 * touchable. Each frame it samples the screen path from the last position to the current one,
 * raycasts each sample against the Nums layer and splits any hit object at the height of the hit.
 * A split replaces one object with two copies of it whose values add up to the original, stacked
 * vertically. m_LNumsJusteCreated keeps the same frame's path from cutting an object twice. A
 * particle effect follows the finger for the whole drag.
 */
using UnityEngine;
using UnityEngine.Events;
using Zenject;
using System.Collections.Generic;
using TalreLin.School.Core.Valuables.Scripts;

namespace TalreLin.School.Core.Tools.Nums.Scripts
{
    /// <summary>
    /// Serializable so listeners can be wired in the Inspector; NumsEater and RegletteNums use it
    /// too.
    /// </summary>
    [System.Serializable]
    public class EventNums : UnityEvent<Nums> { }

    public class NumsSlicer : MonoBehaviour
    {
        [Inject]
        private MultiTouchMgr m_TouchMgr;

        [Inject]
        private IInstantiator instantiator;

        [SerializeField]
        private ParticleSystem m_PS;

        private bool m_IsDraging;
        private ParticleSystem m_CurrentParticle;
        private Vector3 m_LastPos = Vector3.zero;

        private List<Nums> m_LNumsJusteCreated = new List<Nums>();

        public EventNums m_EvtSlice;
        public EventNums m_EvtDestroy;
        public UnityEvent m_EvtSliced;
        public string m_Prefab            = "Nums";

        /// <summary>
        /// Holds the last slice sound; its object is destroyed before a new one plays, so rapid
        /// slices don't stack sounds.
        /// </summary>
        AudioSource m_Audio;

        void Update()
        {
            // Starts only on a fresh click-down with fewer than two touches, no drag in progress
            // and nothing touchable under the finger.
            if (m_TouchMgr.GetTouchCount() < 2 && !m_IsDraging && m_TouchMgr.CurrentState == MultiTouchMgr.TouchState.ClickDown && m_TouchMgr.CurrentTouchable == null)
            {
                OnStartDrag();
            }

            if (m_IsDraging)
            {
                // Cleared each frame, so an object can be cut again on a later frame but only once
                // along one frame's path.
                m_LNumsJusteCreated.Clear();
                
				if (m_TouchMgr.CurrentState == MultiTouchMgr.TouchState.Drag)
				{
					var intensity = 1f; // how often per unit to test collisions
					// Steps from m_LastPos toward the current screen position one unit at a time;
					// the do-while tests the start point even when the finger did not move.
					// Example: a move of 3.4 units tests offsets 0, 1, 2 and 3.
					var diff = m_TouchMgr.MousePosition() - m_LastPos;
					var dist = diff.magnitude;
					diff = diff.normalized;
					var i = 0f;
					do
					{
						var point = m_LastPos + diff * i;
						SLice_LL(point);
						i += intensity;
					} while(i < dist);
				}
                // Stored after sampling so the next frame's walk starts where this one ended.
                m_LastPos = m_TouchMgr.MousePosition();
                var pos = Camera.main.ScreenToWorldPoint(m_LastPos);
                pos.z = 0;
                m_CurrentParticle.transform.position = pos;
                // Release, lost touch or a second finger ends the drag after this frame's slicing
                // is done.
                if (m_TouchMgr.CurrentState == MultiTouchMgr.TouchState.ClickUp || m_TouchMgr.CurrentState == MultiTouchMgr.TouchState.None || m_TouchMgr.GetTouchCount() >= 2)
                {
                    OnEndDrag();
                }
            }
        }

        private void OnStartDrag()
        {
            m_IsDraging         = true;
            m_LastPos           = m_TouchMgr.MousePosition();
			m_CurrentParticle   = instantiator.InstantiatePrefabForComponent<ParticleSystem>(m_PS);
            m_CurrentParticle.transform.parent = transform.parent;
            m_CurrentParticle.transform.localScale = Vector3.one;
        }

        private void SLice_LL(Vector3 _mousePos)
        {
            Nums n              = null;
            Ray ray             = Camera.main.ScreenPointToRay(_mousePos);
            RaycastHit hit;

            // NameToLayer gives a layer index; the shift turns it into a mask for that single
            // layer.
            int intlayer = 1 << LayerMask.NameToLayer("Nums");
            if (Physics.Raycast(ray, out hit, 10000, intlayer))
            {
                n = hit.collider.GetComponent<Nums>();
            }

            // A value of at least 2 is needed for two positive parts.
            if (n != null && n.Slicable && n.Value >= 2 && !m_LNumsJusteCreated.Contains(n))
            {
                m_LNumsJusteCreated.Add(n);

                // Example: pivot at y 2, hit at y 5.4, value 7 gives a cut of 3, so the pieces are
                // 3 and 4; a cut of 0 or the full value is ignored.
                var value = Mathf.RoundToInt(hit.point.y - n.transform.position.y);

                if (value > 0 && value < n.IntValue)
                {
                    Slice(n, value);
                }
            }
        }

        private void Slice(Nums _n, int _v)
        {
            // Only unparented objects are split.
            if (_n.transform.parent == null)
            {
                var pos0 = _n.transform.position;
                var pos1 = _n.transform.position + new Vector3(0, _v, 0);

                var value0 = _v;
                var value1 = _n.IntValue - _v;

                // Both pieces are instantiated from the hit object itself; the lower piece keeps
                // its position and the upper sits _v units above it.
                var n0 = instantiator.InstantiatePrefabForComponent<Nums>(_n);
                n0.SetValue(value0, 1000);
                n0.transform.position = pos0;

                var n1 = instantiator.InstantiatePrefabForComponent<Nums>(_n);
                n1.SetValue(value1, 1000);
                n1.transform.position = pos1;

                n0.SetTextureInNums(_n.GetTexInNums(), _n.GetSzInNums());
                n1.SetTextureInNums(_n.GetTexInNums(), _n.GetSzInNums());

                // Added so later samples in the same frame skip the new pieces.
                m_LNumsJusteCreated.Add(n0);
                m_LNumsJusteCreated.Add(n1);

                // Fired before Destroy; Unity destroys the object at the end of the frame, so
                // listeners still get a usable object.
                if (m_EvtDestroy != null)
                {
                    m_EvtDestroy.Invoke(_n);
                }
                Destroy(_n.gameObject);

                if (m_Audio != null)
                {
                    Destroy(m_Audio.gameObject);
                }
                m_Audio = SoundMgr.PlaySoundOnCam("Sounds/zipCratch", 0.1f);
                if (m_EvtSliced != null)
                {
                    m_EvtSliced.Invoke();
                }

                if (m_EvtSlice != null)
                {
                    // The original's m_OnTransform is only called when m_EvtSlice is set, and it
                    // gets the lower piece first.
                    if (_n.m_OnTransform != null)
                    {
                        _n.m_OnTransform(n0);
                        _n.m_OnTransform(n1);
                    }
                    m_EvtSlice.Invoke(n0);
                    m_EvtSlice.Invoke(n1);
                }
            }
        }

        private void OnEndDrag()
        {
            if (m_IsDraging)
            {
                m_IsDraging = false;
                Destroy(m_CurrentParticle.gameObject);
                m_CurrentParticle = null;
            }
        }
    }
}
