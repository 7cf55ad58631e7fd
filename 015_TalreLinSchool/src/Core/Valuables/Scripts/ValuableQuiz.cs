/*
 * Holds a quiz's expected value (IntValue) and checks answers against it, reporting each answer
 * through callbacks. SetAnswer with a ValuableBase stores it and passes on to the int overload, so
 * the int callbacks fire before the ValuableBase ones.
 */
using System;
using UnityEngine;

namespace TalreLin.School.Core.Valuables.Scripts
{
	public class ValuableQuiz : ValuableBase
	{
		public int Answer => m_Answer;
		
        public ValuableBase VlbAnswer            => m_VlbAnswer;        
        protected ValuableBase m_VlbAnswer;


        private int m_Answer;

		public Action<int>              m_OnNewAnswer;
        public Action<ValuableBase>     m_OnNewAnswerVlb;
		public Action				    m_OnRightAnswer;
		public Action				    m_OnWrongAnswer;
		public Action<ValuableQuiz, ValuableBase>	m_OnRightAnswerVlb;
		public Action<ValuableQuiz, ValuableBase>	m_OnWrongAnswerVlb;
        public Action                               m_OnReset;

        public virtual void SetAnswer( ValuableBase _vlb )
		{
			m_VlbAnswer = _vlb;
			SetAnswer( m_VlbAnswer.IntValue );

            if ( m_OnNewAnswerVlb != null )
                m_OnNewAnswerVlb(m_VlbAnswer);

            // Both checks compare IntValue, so at most one of each right/wrong pair fires per
            // answer.
            if ( _vlb.IntValue == IntValue && m_OnRightAnswerVlb != null )
				m_OnRightAnswerVlb( this, _vlb );
			
			if ( _vlb.IntValue != IntValue && m_OnWrongAnswerVlb != null )
				m_OnWrongAnswerVlb( this, _vlb );
		}

		public virtual void SetAnswer( int _value )
		{
			m_Answer = _value;
			
            if ( m_OnNewAnswer != null )
				m_OnNewAnswer( m_Answer );

            if ( IntValue == m_Answer && m_OnRightAnswer != null )
				m_OnRightAnswer(  );
			
			if ( IntValue != m_Answer && m_OnWrongAnswer != null )
				m_OnWrongAnswer(  );
		}
		
		public virtual void Reset(  )
		{
            if(m_OnReset != null)
                m_OnReset();

            // m_OnReset runs before the answer's game object is destroyed, so handlers can still
            // read it.
            if(m_VlbAnswer != null)
                GameObject.Destroy(m_VlbAnswer.gameObject);
		}
	}
}
