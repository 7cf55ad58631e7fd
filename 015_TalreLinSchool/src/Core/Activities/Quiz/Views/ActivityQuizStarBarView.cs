/*
 * Drives a vertical progress gauge from 0 to 1 that shows a percentage label, plays a mark effect
 * at each quarter and raises a completion event. SetPct stores the target and tweens the displayed
 * value through one reusable tweener. Each tween step goes through SetPct_LL, which clamps the
 * value, rescales the fill, updates the text and checks the mark and completion thresholds.
 * SetState and GetState restore and snapshot progress through StarBarState without any animation.
 * AnimateYeah pops the two end-star anchors, which Start fills with the localized star groups.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using VALROVIA.Core;
using Zenject;

namespace TalreLin.School.Core.Activities.Quiz.Views
{
    public class ActivityQuizStarBarView : MonoBehaviour, IStateable<StarBarState>
    {
        [System.Serializable]
        public class Settings
        {
            public GameObject endStarGroupLeft;
            public GameObject endStarGroupRight;
        }

        /// <summary>
        /// Start dereferences these settings, so they must come either from injection or from the
        /// inspector.
        /// </summary>
        [InjectOptional] [SerializeField] private Settings localizedSettings;
        
        [SerializeField] TextMesh m_TxtPct;
        [SerializeField] SpriteRenderer m_JaugeContent;
        [SerializeField] SpriteRenderer m_Lock;
        [SerializeField] List<GameObject> m_MarkSpot = new List<GameObject>();
        [SerializeField] AudioClip m_AudioMark1;
        [SerializeField] AudioClip m_AudioMark2;
        [SerializeField] Transform topPosition;
        [SerializeField] Transform bottomPosition;
        [SerializeField] GameObject m_StarMarkEffect;
        [SerializeField] RendererAnchor m_NLeft;
        [SerializeField] RendererAnchor m_NRight;

        /// <summary>
        /// Full-height scale of the gauge fill, captured in Awake; Refresh multiplies its y by the
        /// current percentage.
        /// </summary>
        private Vector3 m_JaugeScale100;
        /// <summary>
        /// Number of quarter marks already played (0 to 3); it keeps each mark from replaying.
        /// </summary>
        private int m_MarkSteps = 0;
        private float m_CurrentPct = 0;
        /// <summary>
        /// The last requested target. GetState saves this rather than the value partway through the
        /// tween.
        /// </summary>
        private float m_CurrentPctGoal = 0;
        private float m_Max;
        /// <summary>
        /// Ensures the tween path raises completion only once.
        /// </summary>
        private bool m_Stared = false;
        /// <summary>
        /// Set only by SetState when the restored percentage is at least 1; it makes GetState
        /// report full.
        /// </summary>
        private bool m_IsFull;

        private Tweener fillAnimation;

        public delegate void StarBarEventHandler(ActivityQuizStarBarView starBar);

        public event StarBarEventHandler onStarBarComplete;
        
        #region METHODS : MONOBEHAVIOUR

        private void Awake()
        {
            m_JaugeScale100 = m_JaugeContent.transform.localScale;
        }

        private void Start()
        {
            Refresh();
            
            var starsLeft = Instantiate(localizedSettings.endStarGroupLeft);
            starsLeft.transform.SetParent(m_NLeft.transform, false);
            starsLeft.gameObject.layer = m_NLeft.gameObject.layer;
            var starsRight = Instantiate(localizedSettings.endStarGroupRight);
            starsRight.transform.SetParent(m_NRight.transform, false);
            starsRight.gameObject.layer = m_NRight.gameObject.layer;
        }

        #endregion

        Vector3 CurrentLocalPosition
        {
            // Point between the bottom and top markers at the current fill; 0.5 gives the
            // midpoint. Lock uses it to place the lock icon.
            get { return Vector3.Lerp(bottomPosition.localPosition, topPosition.localPosition, m_CurrentPct); }
        }

        /// <summary>
        /// Created lazily as a paused 0-to-0 placeholder. Auto-kill is off so AnimateFill can reuse
        /// it through ChangeValues and Restart, and it is linked to the game object so it dies
        /// along with it.
        /// </summary>
        Tweener FillAnimation => fillAnimation ?? (fillAnimation = DOVirtual.Float(0, 0, 0.2f, SetPct_LL)
                                     .SetAutoKill(false).SetLink(gameObject).Pause());
        

        /// <summary>
        /// While the displayed value is below 1, the fill is tweened over 0.2 s from the value
        /// shown now to the target. Once the display has reached 1, a call with 1 or more raises
        /// onStarBarComplete directly, and does so on every such call.
        /// </summary>
        public void SetPct(float _pct)
        {
            m_CurrentPctGoal = _pct;
            m_Max = m_Max > _pct ? m_Max : _pct;

            if (m_CurrentPct < 1)
            {
                AnimateFill(m_CurrentPct, _pct, 0.2f);
            }
            else if (_pct >= 1)
            {
                onStarBarComplete?.Invoke(this);
            }
        }

        void SetPct_LL(float _pct)
        {
            // Work is done only when the clamped value actually changed.
            if (SetPct_LLL(_pct))
            {
                Refresh();

                // The thresholds are strict and checked in order. A value of exactly 0.25 does not
                // mark, and a single step from 0.2 to 0.8 plays marks 1, 2 and 3 in one call.
                if (m_CurrentPct > 0.25 && m_MarkSteps < 1)
                    MarkStep(1);

                if (m_CurrentPct > 0.50 && m_MarkSteps < 2)
                    MarkStep(2);

                if (m_CurrentPct > 0.75 && m_MarkSteps < 3)
                    MarkStep(3);


                // Any input of 1 or more is clamped to exactly 1, so the equality test holds.
                if (m_CurrentPct == 1f && !m_Stared)
                {
                    m_Stared = true;
                    onStarBarComplete?.Invoke(this);
                }
            }
        }

        /// <summary>
        /// Restarting from m_CurrentPct lets a new target set partway through a tween continue from
        /// the value already shown, without a jump.
        /// </summary>
        private void AnimateFill(float from, float to, float duration)
        {
            FillAnimation.ChangeValues(from, to, duration);
            FillAnimation.Restart();
        }

        /// <summary>
        /// _stp runs from 1 to 3 and indexes m_MarkSpot[_stp - 1], so the list needs at least three
        /// entries. The effect is parented to the bar, placed on the spot at half scale, and
        /// followed by two sounds 0.1 s apart.
        /// </summary>
        void MarkStep(int _stp)
        {
            m_MarkSteps = _stp;

            var effect = Instantiate(m_StarMarkEffect, m_MarkSpot[_stp - 1].transform.position, m_StarMarkEffect.transform.rotation);
            effect.transform.parent = transform;
            effect.transform.position = m_MarkSpot[_stp - 1].transform.position;
            effect.transform.localScale = Vector3.one * 0.5f;

            var mark_sequence = DOTween.Sequence();
            mark_sequence.SetLink(gameObject);

            mark_sequence.AppendCallback(() => SoundMgr.PlaySoundOnCam(m_AudioMark1));
            mark_sequence.AppendInterval(0.1f);
            mark_sequence.AppendCallback(() => SoundMgr.PlaySoundOnCam(m_AudioMark2));
        }

        /// <summary>
        /// Clamps to the range 0 to 1 and returns whether the displayed value changed; a change
        /// also raises m_Max when the value is higher.
        /// </summary>
        bool SetPct_LLL(float _pct)
        {
            bool _is_changed = false;
            float _clamped = Mathf.Clamp(_pct, 0f, 1f);
            if (_clamped != m_CurrentPct)
            {
                _is_changed = true;
                m_CurrentPct = _clamped;
                m_Max = Mathf.Max(m_Max, m_CurrentPct);
            }
            return _is_changed;
        }

        private void Refresh()
        {
            // The fill's y scale follows the percentage: 0.37 gives 0.37 times the full height and
            // the text "37/100". Flooring shows 0.999 as 99/100.
            m_JaugeContent.transform.localScale = Vector3.Scale(m_JaugeScale100, new Vector3(1f, m_CurrentPct, 1f));

            m_TxtPct.text = Mathf.FloorToInt(m_CurrentPct * 100f) + "/100";
        }

        #region METHODS : IStateable

        /// <summary>
        /// Restores the value, the maximum (clamped to 0 to 1) and the mark count with no tween,
        /// effects or events. Because the mark count is restored, marks already earned do not
        /// replay.
        /// </summary>
        public void SetState(StarBarState activityProgression)
        {
            SetPct_LLL(activityProgression.Pct);
            m_Max = Mathf.Clamp(activityProgression.Max,0, 1);
            m_MarkSteps = activityProgression.Mark;
            Refresh();
            if (activityProgression.Pct >= 1)
            {
                m_IsFull = true;
            }
        }

        public StarBarState GetState()
        {
            // Once the bar is marked full, Pct and Max both report 1, whatever the goal and
            // maximum hold.
            var state = new StarBarState
            {
                Pct = m_IsFull ? 1 : m_CurrentPctGoal,
                Max = m_IsFull ? 1 : m_Max,
                Mark= m_MarkSteps
            };
            return state;
        }

        #endregion

        /// <summary>
        /// With the default waitTime of 1, both anchors grow to 3.5 scale over 0–0.5 s, hold,
        /// shrink over 1–1.5 s and are deactivated at 1.5 s. The right anchor bounces on the way in
        /// and backs in on the way out. The first callback resets and activates both anchors and
        /// installs an update hook that recomputes them every frame.
        /// </summary>
        public Sequence AnimateYeah(float waitTime = 1)
        {
            var animSeq = DOTween.Sequence();
            animSeq.SetLink(gameObject);
            animSeq.AppendCallback(() =>
            {
                m_NLeft.transform.localScale = Vector3.zero;
                m_NRight.transform.localScale = Vector3.zero;
                m_NLeft.gameObject.SetActive(true);
                m_NRight.gameObject.SetActive(true);

                animSeq.OnUpdate(() =>
                {
                    m_NLeft.Compute();
                    m_NRight.Compute();
                });
            });

            animSeq.Insert(0, m_NLeft.transform.DOScale(Vector3.one * 3.5f, 0.5f));
            animSeq.Insert(0, m_NRight.transform.DOScale(Vector3.one * 3.5f, 0.5f).SetEase(Ease.OutBounce));
            animSeq.AppendInterval(waitTime);
            animSeq.Insert(waitTime, m_NLeft.transform.DOScale(Vector3.zero, 0.5f));
            animSeq.Insert(waitTime, m_NRight.transform.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InBack));
            animSeq.AppendCallback(() =>
            {
                m_NLeft.gameObject.SetActive(false);
                m_NRight.gameObject.SetActive(false);
            });

            return animSeq;
        }

        public void Lock()
        {
            Lock(true);
        }

        public void Unlock()
        {
            Lock(false);
        }

        /// <summary>
        /// Does nothing when no lock renderer is assigned. Otherwise it moves the lock to the
        /// current fill height and shows or hides it.
        /// </summary>
        void Lock(bool locked)
        {
            if (m_Lock == null)
                return;

            m_Lock.transform.localPosition = CurrentLocalPosition;
            m_Lock.enabled = locked;
        }
    }

    /// <summary>
    /// Serializable snapshot of the bar: the percentage, the highest value reached and the count of
    /// marks played.
    /// </summary>
    [System.Serializable]
    public class StarBarState
    {
        public float Pct;
        public float Max;
        public int Mark;
    }
}
