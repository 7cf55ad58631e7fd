/*
 * Plays time-driven frame animations. A JojoAnimInstance holds a time window, a day rule and a
 * period. When TestMustPlay accepts the current time, it asks its JojoAnimProto to show one frame.
 * The prototype's frames are the children of an animation GameObject: the chosen frame is
 * activated, the others are hidden, and its position is returned through the ref argument.
 */
using UnityEngine;
using System.Collections.Generic;

using TalreLin.School.Activities.Time_MiniGame.DateTime;

namespace TalreLin.School.Activities.Time_MiniGame.StageSet.Jojo
{
    public class JojoAnimInstance
    {
		private readonly DateTimeManager m_TimeMgr;

        private readonly JojoAnimProto m_Proto;

        private readonly System.DateTime m_TimeStart;
        private readonly System.DateTime m_TimeEnd;

        private readonly float m_Period;

        private readonly DateTimeUtil.DayMask m_DayMask;

        /// <summary>
        /// A period of -1 means it is derived from the window as DifferenceInSameDay(end, start),
        /// so one full frame cycle spans the whole window. Any other value sets the length of one
        /// cycle directly.
        /// </summary>
        public JojoAnimInstance(JojoAnimProto _Proto, System.DateTime _TimeStart, System.DateTime _TimeEnd, DateTimeUtil.DayMask _DayMask, float _Period = -1.0f)
        {
            if (m_TimeMgr == null)
				m_TimeMgr = DateTimeManager.GetInstance ();

            m_Proto     = _Proto;

            m_TimeStart = _TimeStart;
            m_TimeEnd   = _TimeEnd;

            m_DayMask   = _DayMask;

            if (_Period == -1)
                 m_Period  = DateTimeUtil.DifferenceInSameDay (m_TimeEnd, m_TimeStart);
            else m_Period = _Period;
        }

        public virtual void SetVisible (bool _b)
        {
            m_Proto.SetVisible (_b);
        }

        // Pour les besoins de l'Anim du début (actuellement la seule opportunité pour l'instant).
        // Ies animations de certains jours sont enlevées.

        readonly List <System.DateTime> m_LDayException_NO  = new List <System.DateTime> ();
        /// <summary>
        /// A date in the NO list blocks the animation on that day, whatever the mask says. A date
        /// in the YES list lets it play on a day the mask would reject. Both lists start empty and
        /// are only read in this class.
        /// </summary>
        readonly List <System.DateTime> m_LDayException_YES = new List <System.DateTime> ();

        public virtual bool Play(ref Vector3 _Pos, System.DateTime _T)
        {
            // S'il y a des exclusions de jour pour l'animation courante, alors inutile de calculer le temps de parcours de l'animation.

            if (TestMustPlay(_T))
            {
                m_AnimIsVisiblethisFrame = true;
                m_Proto.PlayAnim(ref _Pos, _T, m_TimeStart, m_Period);
                return true;
            }

            return false;
        }
        
		// Pour les besoins des widgets d'ajustement visible uniquement quand l'animation est visible
        public bool m_AnimIsVisiblethisFrame;

        /// <summary>
        /// AbsoluteDate tests the full date against the interval. Any other mask requires the day
        /// to be in the YES list or accepted by the mask, and also requires the time to fall in the
        /// interval.
        /// </summary>
        public virtual bool TestMustPlay(System.DateTime _T)
        {
		            if (DateTimeUtil.DayIsInList(_T, m_LDayException_NO))
			            return false;

			if (m_DayMask == DateTimeUtil.DayMask.AbsoluteDate)
				return (DateTimeUtil.TimeIsInInterval (_T, m_TimeStart, m_TimeEnd, true));
			else
				return (DateTimeUtil.DayIsInList (_T, m_LDayException_YES) || DateTimeUtil.DayIsAcceptable (_T, m_DayMask)) && DateTimeUtil.TimeIsInInterval (_T, m_TimeStart, m_TimeEnd, false);    
        }
        public bool IsAnimOfJuju()
        {
            string AnimName = m_Proto.m_AnimDirectory.name.ToLower();
            if (AnimName.Contains("juju") || AnimName.Contains("eleve"))
                return true;

            return false;
        }
    }

    public class JojoAnimProto
    {
		private readonly StageSetManager m_PSDMgr;

        public GameObject m_AnimDirectory;
        public List <GameObject> m_LFrame = new List <GameObject> ();

        public JojoAnimProto (string _AnimDirectoryName)
        {
            if (m_PSDMgr == null)
				m_PSDMgr = StageSetManager.GetInstance ();

			// Lookup keys are lowercase. An unknown name only logs, which leaves m_AnimDirectory
			// null and m_LFrame empty, so PlayAnim then returns without doing anything.
			if (!m_PSDMgr.m_DicoAnim.ContainsKey (_AnimDirectoryName.ToLower ()))
            {
				Debug.Log ("Animation inconnue : " + _AnimDirectoryName);
                return;
            }

			m_AnimDirectory = m_PSDMgr.m_DicoAnim [_AnimDirectoryName.ToLower ()];

            PrepareFrameFromGameObject ();
        }

        public JojoAnimProto (GameObject _AnimDirectory)
        {
            m_AnimDirectory = _AnimDirectory;

            PrepareFrameFromGameObject ();
        }

        public virtual void PrepareFrameFromGameObject ()
        {
            int NbChild = m_AnimDirectory.transform.childCount;

            for (int i = 0; i<NbChild; ++i)
            {
                m_LFrame.Add (m_AnimDirectory.transform.GetChild (i).gameObject);
            }
        }

        public virtual void PlayAnim(ref Vector3 _Pos, System.DateTime _T, System.DateTime _TStart, float _Period)
        {
            if (m_LFrame.Count == 0)
                return;

            // The frame is the elapsed fraction of the period times the frame count, wrapped. With
            // 4 frames and a period of 10, an elapsed 7.5 gives frame 3, and 12.5 gives floor(5) %
            // 4 = 1.
            int Frame = (int) System.Math.Floor(DateTimeUtil.DifferenceInSameDay (_T, _TStart) / _Period * m_LFrame.Count) % m_LFrame.Count;

            for (int i = 0; i<m_LFrame.Count; ++i)
            {
                if (i == Frame)
                {
                    m_LFrame [i].gameObject.SetActive (true);
                    _Pos = m_LFrame [i].transform.position;
                }
                else
                {
                    m_LFrame [i].gameObject.SetActive (false);
                }
            }
        }

        public virtual void SetVisible (bool _b)
        {
            m_AnimDirectory.SetActive (_b);
        }
    }
}
