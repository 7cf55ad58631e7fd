/*
 * Turns a one-finger drag that touches no touchable into a slice stroke. Each frame, the pointer
 * path since the last frame is sampled in screen steps and raycast against the Sushi layer. When
 * the stroke leaves a sushi it entered, the entry and exit points decide whether it cut straight
 * across. A clean cut replaces the sushi with two Zenject-instantiated pieces whose sizes add up
 * to the cut dimension, fires the slice events and destroys the original. A particle system
 * follows the pointer for the length of the stroke.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Zenject;


namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Interactors
{
    public class SushiSlicer : MonoBehaviour, ISushiCreator, ISushiDestructor
    {
        [Inject]
        private MultiTouchMgr m_TouchMgr;
        [Inject]
        private IInstantiator instantiator;

        [SerializeField]
        private ParticleSystem m_PS;
        private Vector3 m_LastPos = Vector3.zero;

        private bool m_IsDraging = false;
        private ParticleSystem m_CurrentParticle;
        public EventSushi m_EvtSlice;
        public EventSushi m_EvtDestroy;
        public UnityEngine.Events.UnityEvent m_EvtSliced;

        public event Action<Sushi> OnSushiCreated;
        public event Action<Sushi> OnSushiDestroyed;

        /// <summary>
        /// A stroke starts only with fewer than two touches, in the Drag state, with no touchable
        /// held and no stroke already running; it ends on ClickUp or None, or once a second touch
        /// appears.
        /// </summary>
        private void Update()
        {

            if (m_TouchMgr.GetTouchCount() < 2
                && !m_IsDraging
                && m_TouchMgr.CurrentState == MultiTouchMgr.TouchState.Drag
                && m_TouchMgr.CurrentTouchable == null)
            {
                OnStartDrag();
            }

            if (m_IsDraging)
            {
                m_LNumsJusteCreated.Clear();
                if (m_TouchMgr.CurrentState == MultiTouchMgr.TouchState.Drag)
                {
                    // Samples the path every 1 screen unit from the last position; the do-while
                    // always samples at least once, even with no movement. Example: a 3.5-unit
                    // move samples at offsets 0, 1, 2 and 3.
                    var fStep = 1.0f;
                    Vector3 screenMove = m_TouchMgr.MousePosition() - m_LastPos;
                    float fDist = screenMove.magnitude;
                    screenMove = screenMove.normalized;
                    float fStepsPassed = 0;
                    do
                    {
                        Vector3 screenPos = m_LastPos + screenMove * fStepsPassed;
                        SLice_LL(screenPos);
                        fStepsPassed += fStep;
                    } while (fStepsPassed < fDist);
                }
                m_LastPos = m_TouchMgr.MousePosition();

                // Keeps the trail particle on the pointer, flattened to z 0.
                Vector3 v = Camera.main.ScreenToWorldPoint(m_LastPos);
                v.z = 0;
                m_CurrentParticle.transform.position = v;
                if (m_TouchMgr.CurrentState == MultiTouchMgr.TouchState.ClickUp
                    || m_TouchMgr.CurrentState == MultiTouchMgr.TouchState.None
                    || (m_TouchMgr.GetTouchCount() >= 2 && m_IsDraging)
                    )
                {
                    OnEndDrag();
                }
            }
        }

        private void OnStartDrag()
        {
            m_IsDraging = true;
            m_LastPos = m_TouchMgr.MousePosition();
            m_CurrentParticle = instantiator.InstantiatePrefabForComponent<ParticleSystem>(m_PS);
            m_CurrentParticle.transform.parent = transform.parent;
            m_CurrentParticle.transform.localScale = Vector3.one;
        }

        List<Sushi> m_LNumsJusteCreated = new List<Sushi>();

        /// <summary>
        /// Tracks one sushi at a time: the first sample that hits a sushi records it with the entry
        /// point, and the first later sample that hits nothing or a different sushi ends the cut
        /// there. Moving straight from one sushi into another slices the first; the second is
        /// recorded at the following sample.
        /// </summary>
        private void SLice_LL(Vector3 _mousePos)
        {
            Sushi sushi = null;
            var ray = Camera.main.ScreenPointToRay(_mousePos);
            RaycastHit hit;
            // Only colliders on the layer named Sushi are hit, up to 10000 units along the ray.
            int layerMask = 1 << LayerMask.NameToLayer("Sushi");
            if (Physics.Raycast(ray, out hit, 10000, layerMask))
            {
                sushi = hit.collider.GetComponent<Sushi>();
            }

            if (currentSushi == null && sushi != null)
            {
                currentSushi = sushi;
                screenSliceEntryPoint = _mousePos;
            }
            else if (currentSushi != null && sushi != currentSushi)
            {
                Slice(currentSushi, screenSliceEntryPoint, _mousePos);
                currentSushi = null;
            }
        }

        private Vector3 screenSliceEntryPoint = Vector3.zero;

        /// <summary>
        /// Works in the sushi's local space. A stroke is horizontal when its x extent, rounded up,
        /// equals the full x size and its angle is within sliceAngleTreshold of 0 or 180 degrees.
        /// It is vertical when its y extent, rounded up, equals the full y size and its angle is
        /// within the threshold of 90. Exactly one of the two must hold.
        /// </summary>
        private void Slice(Sushi _n, Vector3 _mouseEntryPoint, Vector3 _mouseExitPoint)
        {
            Vector3 sliceEntry = _n.transform.InverseTransformPoint(Camera.main.ScreenToWorldPoint(_mouseEntryPoint));
            Vector3 sliceExit = _n.transform.InverseTransformPoint(Camera.main.ScreenToWorldPoint(_mouseExitPoint));
            Vector3 vecSlice = sliceExit - sliceEntry;

            int nbSlicedX = Mathf.CeilToInt(Mathf.Abs(sliceExit.x - sliceEntry.x));
            int nbSlicedY = Mathf.CeilToInt(Mathf.Abs(sliceExit.y - sliceEntry.y));

            // Modulo PI followed by Abs folds the direction into the range 0 to 180 degrees; the
            // horizontal test accepts either end of that range.
            float angle = Math.Abs(Mathf.Rad2Deg * (Mathf.Atan2(vecSlice.y, vecSlice.x) % Mathf.PI));

            bool horizontalSlice = false;
            bool verticalSlice = false;

            // Example: on a sushi 4 wide, a stroke passes this size check only if its x extent is
            // above 3 and at most 4.
            if (nbSlicedX == (_n.IsVertical ? _n.Multiplicand : _n.Multiplier))
            {
                if (angle < sliceAngleTreshold || (180 - angle) < sliceAngleTreshold)
                {
                    horizontalSlice = true;
                }
            }

            if (nbSlicedY == (_n.IsVertical ? _n.Multiplier : _n.Multiplicand))
            {
                if ((Mathf.Abs(90 - angle) < sliceAngleTreshold))
                {
                    verticalSlice = true;
                }
            }

            // The cut line is the entry coordinate plus the unsigned extent, rounded, with 0.25
            // added first on x. Example: a vertical stroke from local x 1.3 to 1.4 gives
            // round(1.65) = 2. A result of 0 or the full size is ignored.
            var slicedValueY = Mathf.RoundToInt(sliceEntry.y + Mathf.Abs(sliceExit.y - sliceEntry.y));
            var slicedValueX = Mathf.RoundToInt(sliceEntry.x + Mathf.Abs(sliceExit.x - sliceEntry.x) + 0.25f);

            if (horizontalSlice && !verticalSlice && slicedValueY > 0)
            {
                if (slicedValueY < (_n.IsVertical ? _n.Multiplier : _n.Multiplicand))
                {
                    Slice(_n, false, slicedValueY);
                }
            }
            else if (verticalSlice && !horizontalSlice && slicedValueX > 0)
            {
                if (slicedValueX < (_n.IsVertical ? _n.Multiplicand : _n.Multiplier))
                {
                    Slice(_n, true, slicedValueX);
                }
            }
        }

        AudioSource m_Audio;

        /// <summary>
        /// The previous slice sound is destroyed before the new one plays. The events fire while
        /// the original still exists, and the original is destroyed last.
        /// </summary>
        private void Slice(Sushi _sushi, bool _verticalSlice, int _slicedValue)
        {
            Sushi sushi1;
            Sushi sushi2;

            if (_verticalSlice)
            {
                SliceVertical(_sushi, _slicedValue, out sushi1, out sushi2);
            }
            else
            {
                SliceHorizontal(_sushi, _slicedValue, out sushi1, out sushi2);
            }

            if (m_Audio != null)
            {
                Destroy(m_Audio.gameObject);
            }
            m_Audio = SoundMgr.PlaySoundOnCam("Sounds/zipCratch", 0.1f, false);

            SliceEvents(_sushi, sushi1, sushi2);

            if (OnSushiDestroyed != null)
            {
                OnSushiDestroyed(_sushi);
            }
            Destroy(_sushi.gameObject);
        }

        /// <summary>
        /// Cuts at height _v: the first piece keeps the original position with size _v, and the
        /// second sits _v world units higher with the rest. The y size is Multiplier on vertical
        /// sushis and Multiplicand otherwise. Example: a non-vertical sushi with Multiplicand 5 cut
        /// at 2 gives SetValues(Multiplier, 2) and SetValues(Multiplier, 3).
        /// </summary>
        private void SliceHorizontal(Sushi _n, int _v, out Sushi _newSushi1, out Sushi _newSushi2)
        {
            Vector3 i1pos = _n.transform.position;
            Vector3 i2pos = _n.transform.position + new Vector3(0, _v, 0);

            int n1value = _v;
            int n2value = _n.IsVertical ? _n.Multiplier - _v : _n.Multiplicand - _v;


            var instance1 = instantiator.InstantiatePrefabForComponent<Sushi>(_n);
            instance1.SetIsVertical(_n.IsVertical);
            if (_n.IsVertical)
            {
                instance1.SetValues(n1value, _n.Multiplicand);
            }
            else
            {
                instance1.SetValues(_n.Multiplier, n1value);
            }
            instance1.transform.position = i1pos;
            instance1.transform.SetParent(_n.transform.parent);

            var instance2 = instantiator.InstantiatePrefabForComponent<Sushi>(_n);
            instance2.SetIsVertical(_n.IsVertical);
            if (_n.IsVertical)
            {
                instance2.SetValues(n2value, _n.Multiplicand);
            }
            else
            {
                instance2.SetValues(_n.Multiplier, n2value);
            }
            instance2.transform.position = i2pos;
            instance2.transform.SetParent(_n.transform.parent);

            _newSushi1 = instance1;
            _newSushi2 = instance2;
        }

        /// <summary>
        /// Same as SliceHorizontal but along x: the x size is Multiplicand on vertical sushis and
        /// Multiplier otherwise, and the second piece sits _v units to the right.
        /// </summary>
        private void SliceVertical(Sushi _n, int _v, out Sushi _newSushi1, out Sushi _newSushi2)
        {
            Vector3 i1pos = _n.transform.position;
            Vector3 i2pos = _n.transform.position + new Vector3(_v, 0, 0);

            int n1value = _v;
            int n2value = _n.IsVertical ? _n.Multiplicand - _v : _n.Multiplier - _v;

            var instance1 = instantiator.InstantiatePrefabForComponent<Sushi>(_n);
            if (_n.IsVertical)
            {
                instance1.SetValues(_n.Multiplier, n1value);
            }
            else
            {
                instance1.SetValues(n1value, _n.Multiplicand);
            }
            instance1.transform.position = i1pos;
            instance1.transform.SetParent(_n.transform.parent);

            var instance2 = instantiator.InstantiatePrefabForComponent<Sushi>(_n);
            if (_n.IsVertical)
            {
                instance2.SetValues(_n.Multiplier, n2value);
            }
            else
            {
                instance2.SetValues(n2value, _n.Multiplicand);
            }
            instance2.transform.position = i2pos;
            instance2.transform.SetParent(_n.transform.parent);

            _newSushi1 = instance1;
            _newSushi2 = instance2;
        }

        /// <summary>
        /// Fires in this order: the original's Sliced, m_EvtDestroy with the original, m_EvtSliced,
        /// then m_EvtSlice and OnSushiCreated once for each piece.
        /// </summary>
        private void SliceEvents(Sushi _origin, Sushi _n1, Sushi _n2)
        {
            _origin.Sliced(_n1, _n2);
            if (m_EvtDestroy != null)
            {
                m_EvtDestroy.Invoke(_origin);
            }

            if (m_EvtSliced != null)
            {
                m_EvtSliced.Invoke();
            }

            if (m_EvtSlice != null)
            {
                m_EvtSlice.Invoke(_n1);
                m_EvtSlice.Invoke(_n2);
            }

            if (OnSushiCreated != null)
            {
                OnSushiCreated(_n1);
                OnSushiCreated(_n2);
            }
        }

        /// <summary>
        /// currentSushi is cleared even when no stroke was running, so a sushi entered but not yet
        /// left never carries into the next stroke.
        /// </summary>
        private void OnEndDrag()
        {
            if (m_IsDraging)
            {
                m_IsDraging = false;
                Destroy(m_CurrentParticle.gameObject);
                m_CurrentParticle = null;
            }
            currentSushi = null;
        }

        public Sushi currentSushi;

        /// <summary>
        /// Tolerance in degrees shared by the horizontal and vertical angle tests.
        /// </summary>
        private float sliceAngleTreshold = 20.0f;
    }
}
