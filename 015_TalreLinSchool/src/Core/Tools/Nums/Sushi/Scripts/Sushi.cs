/*
 * Holds a block's two integer dimensions, its orientation and a division flag, and reports each
 * change through events that collider, canvas and drag components listen to. SetValues changes the
 * dimensions at once. The two Animate methods instead run a coroutine that steps toward a target
 * multiplicand one unit per tick. That coroutine disables the colliders while it runs and destroys
 * the object if a dimension ends at zero or below. Starting a new animation stops a running one
 * through the stored coroutine handle.
 */
using UnityEngine;
using UnityEngine.Rendering;
using System;
using System.Collections;

namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts
{
    public class Sushi : MonoBehaviour
    {
        #region EVENTS
        public event Action<int,int> OnValueChange;
        public event Action<Sushi> OnSushiValueChange;
        public event Action<Sushi> OnOrientationChange;
        public event Action onOrientationChangeEnd;
        public event Action<Sushi> onDivisionModeSwitch;
        public event Action<Sushi,Sushi,Sushi> OnSliced;
        #endregion EVENTS

        #region FIELDS
        [SerializeField] private GameObject m_Root;
        [SerializeField] private SortingGroup m_SortingGroup;
        [SerializeField] private int m_Multiplier;
        [SerializeField] private int m_Multiplicand;

        [SerializeField] private bool divisionMode;

        [SerializeField] private Collider[] colliders;

        Coroutine animateValueCoroutine;

        [SerializeField] private bool isVertical = true;
        #endregion FIELDS

        #region PROPERTIES
        public bool IsAnimating { get; private set; }

        public SortingGroup SortingGroup
        {
            get
            {
                return m_SortingGroup;
            }
        }

        public bool DivisionMode {

            get { return divisionMode; }
            // Goes through SetDivisionMode, so onDivisionModeSwitch fires only when the value
            // actually changes.
            set { SetDivisionMode(value); }
        }

        public bool IsVertical {
            get {
                return isVertical;
            }
        }

        public int Multiplier { get { return m_Multiplier; } }
        public int Multiplicand { get { return m_Multiplicand; } }

        #endregion PROPERTIES

        #region UNITY LIFECYCLE

        void OnDestroy()
        {
            OnValueChange = null;
            OnSushiValueChange = null;
            OnOrientationChange = null;
            onOrientationChangeEnd = null;
            onDivisionModeSwitch = null;
            OnSliced = null;
        }

        void SetDivisionMode(bool enable)
        {
            if (enable == divisionMode)
            {
                return;
            }
            divisionMode = enable;

            onDivisionModeSwitch?.Invoke(this);
        }
        #endregion UNITY LIFECYCLE

        #region PUBLIC
        /// <summary>
        /// No range check is made: any integers are stored and the object is renamed. OnValueChange
        /// fires before OnSushiValueChange.
        /// </summary>
        public void SetValues(int _multiplier, int _multiplicand)
        {
            m_Multiplier = _multiplier;
            m_Multiplicand = _multiplicand;
            gameObject.name = "Sushi_" + m_Multiplier.ToString() + "*" + m_Multiplicand.ToString();

            OnValueChange?.Invoke(m_Multiplier, m_Multiplicand);
            OnSushiValueChange?.Invoke(this);
        }

        /// <summary>
        /// The step count is the distance between the current multiplicand and _multiplicand. Each
        /// step adds _Multiplier to m_Multiplier while m_Multiplicand stays unchanged. Example:
        /// multiplier 6, multiplicand 4, target 1 and _Multiplier -2 give three steps, which end at
        /// 0 and destroy the object.
        /// </summary>
        public void AnimateMulitiplier(int _Multiplier, int _multiplicand, float _animateTime = 0.5f, bool _autoReacitve = true)
        {
            if (animateValueCoroutine != null)
            {
                StopCoroutine(animateValueCoroutine);
            }

            animateValueCoroutine = StartCoroutine(AnimateValueCoroutine(_Multiplier, _multiplicand, _animateTime, _autoReacitve, true));
        }

        public void AnimateMultiplicand(int _multiplicand, float _animateTime = 0.5f, bool _autoReacitve = true)
        {
            if (animateValueCoroutine != null)
            {
                StopCoroutine(animateValueCoroutine);
            }

            animateValueCoroutine = StartCoroutine(AnimateValueCoroutine(0, _multiplicand, _animateTime, _autoReacitve, false));
        }

        private IEnumerator AnimateValueCoroutine(int _Multiplier, int _Multiplicand, float _animateTime, bool _autoReacitve, bool isAnimateMultiplier)
        {
            SetActive(false);
            IsAnimating = true;
            int _index = m_Multiplicand;

            // If the target equals the current multiplicand, the loop never runs and the coroutine
            // finishes at once.
            while (_index != _Multiplicand)
            {

                yield return new WaitForSeconds(_animateTime);

                // The component may have been destroyed during the wait; Unity's overloaded null
                // check catches that and ends the coroutine.
                if (this == null)
                {
                    yield break;
                }

                _index += _index < _Multiplicand ? +1 : -1;

                if (isAnimateMultiplier)
                {
                    m_Multiplier += _Multiplier;
                }
                else
                {
                    m_Multiplicand = _index;
                }

                OnValueChange?.Invoke(m_Multiplier, m_Multiplicand);
                OnSushiValueChange?.Invoke(this);

                // Each wait is 10% shorter than the last: going from multiplicand 2 to 5 with 0.5
                // s gives waits of 0.5, 0.45 and 0.405 s.
                _animateTime *= 0.9f;

            }

            if (m_Multiplier <= 0 || m_Multiplicand <= 0)
            {
                Destroy(gameObject);
                yield break;
            }

            // With _autoReacitve false, the colliders stay disabled until something calls
            // SetActive(true).
            if (_autoReacitve)
            {
                SetActive(true);
            }

            gameObject.name = "Sushi_" + m_Multiplier.ToString() + "*" + m_Multiplicand.ToString();
            IsAnimating = false;

            animateValueCoroutine = null;

        }

        public void Sliced(Sushi _n1, Sushi _n2)
        {
            if (OnSliced != null)
            {
                OnSliced(this, _n1, _n2);
            }
        }

        public void SetIsVertical(bool _vertical)
        {
            if (_vertical != isVertical)
            {
                isVertical = _vertical;

                if (OnOrientationChange != null)
                {
                    OnOrientationChange(this);
                }
            }
        }

        public void SetActive(bool active)
        {
            foreach (Collider col in colliders)
            {
                col.enabled = active;
            }
        }
        #endregion PUBLIC
    }
}
