/*
 * Plays a named sound after an optional delay and keeps the action alive until the clip's length
 * has elapsed. The delay is measured on Time.fixedTime from StartAction. The playing time is
 * measured on Time.time from the moment PlaySound is called. Ending the action destroys the
 * GameObject holding the AudioSource.
 */
using System;
using UnityEngine;
using VALROVIA.Core.Math;


namespace VALROVIA.Basket
{
	public class		BkActionPlaySound : ActionBase
	{

		float	m_StartTime;
		float	m_StartTimeStamp;
		public readonly	float	m_WaitLength;
		public readonly	string	m_SoundName;
		public readonly float	m_Volume;
		public	bool	m_DoAction;
		public		AudioSource	m_SoundSource;
		bool	m_Started;


		public BkActionPlaySound( string _SoundName, float _Volume, float _WaitLength )
		{
			m_SoundName = _SoundName;
			m_WaitLength = _WaitLength;
			m_Volume = _Volume;
		}

		public		static		BkActionPlaySound CreatePlaySoundDefault( string _SoundName )
		{
			// Full volume and no delay.
			return (new BkActionPlaySound(_SoundName, 1.0f, 0.0f));
		}

		public		override	void		StartAction()
		{
			m_StartTime = Time.fixedTime;
			m_DoAction  = true;
			m_Started = false;
		}


		/// <summary>
		/// Reports false until the sound has been started and true once it was started without a
		/// source. Otherwise it reports true once the clip length has passed since playback began.
		/// </summary>
		public		bool	IsFinished()
		{
			if ((m_SoundSource == null) && (m_Started == false))
				return (false);
			if ((m_SoundSource == null) && (m_Started == true))
				return (true);
			if ((Time.time - m_StartTimeStamp) >= m_SoundSource.clip.length)
				return (true);
			return (false);
		}
		
		public		override	bool	Update_LL()
		{
			// The sound is started at most once. If PlaySound returns null, m_DoAction is cleared
			// and the action ends at once.
			if ((m_Started == false) && (m_SoundSource == null) && (Time.fixedTime > (m_StartTime + m_WaitLength)))
			{
				m_SoundSource = BkSoundMgr.Inst.PlaySound( m_SoundName, m_Volume );
				m_StartTimeStamp = Time.time;
				m_Started = true;
				if (m_SoundSource == null)
					m_DoAction = false;
			}
			else if ((m_SoundSource != null) && ((Time.time - m_StartTimeStamp) >= m_SoundSource.clip.length))
				m_DoAction = false;
			if (m_DoAction == false )
				EndAction();
			return (m_DoAction);
		}
		
		public		void			Stop()
		{
			if (m_SoundSource != null)
				UnityEngine.Object.Destroy(m_SoundSource.gameObject);
		}
		
		public		override	void	EndAction()
		{
			Stop();
		}


	}
}
