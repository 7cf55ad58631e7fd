/*
 * Plays two decaying oscillations on its GameObject. StartBounce pulses the scale around the one
 * recorded at Start or by CopyScale, and StartNoNo wobbles the z rotation. Both last 0.8 s and
 * share one start time, so starting either one restarts the other's clock.
 */
using UnityEngine;


namespace VALROVIA.Basket
{
	public class BkAutoBounce : MonoBehaviour
	{
		private Vector3 m_StartScale = Vector3.one;
		private float m_StartTime;
		private bool m_DoBounce;
		private bool m_DoNoNo;
		private float m_TimeBounceLength = 0.8f;
		private float m_BounceStrength = 0.6f;
		private float m_NoNoStrength = 45f;

		private void Start()
		{
			m_StartScale = (this.transform).localScale;
		}

		private void Update()
		{
			if (this.m_DoBounce)
			{
				Vector3 result = Vector3.one;
				float time = Time.time - this.m_StartTime;

				if (time > this.m_TimeBounceLength)
				{
					this.m_DoBounce = false;
					result = this.m_StartScale;
				}
				else
				{
					// Factor 1 + 0.6·sin(7·3.14·t/0.8)·e^(−3t/0.8): 1 at t = 0, about 1.48 at the
					// first peak near t = 0.057 s, then dying away.
					float val = 1f + this.m_BounceStrength * Mathf.Sin(time * 7f * 3.14f / this.m_TimeBounceLength) * Mathf.Exp(-time / this.m_TimeBounceLength * 3f);
					result = new Vector3(this.m_StartScale.x * val, this.m_StartScale.y * val, 1f);
				}
				(this.gameObject.transform).localScale = result;
			}
			if (this.m_DoNoNo)
			{
				Vector3 result = Vector3.zero;
				float time = Time.time - this.m_StartTime;

				if (time > this.m_TimeBounceLength)
				{
					// The rotation is still written this frame, as zero, so the wobble ends flat.
					this.m_DoNoNo = false;
				}
				else
				{
					float val = this.m_StartScale.x * (1f + this.m_NoNoStrength * Mathf.Sin(time * 7f * 3.14f / this.m_TimeBounceLength) * Mathf.Exp(-time / this.m_TimeBounceLength * 3f));
					result = new Vector3(0f, 0f, val);
				}
				(this.gameObject.transform).eulerAngles = result;
			}
		}

		public void CopyScale()
		{
			this.m_StartScale = (this.transform).localScale;
		}

		public void StartBounce()
		{
			this.m_DoBounce = true;
			this.m_StartTime = Time.time;
		}

		public void StartNoNo()
		{
			this.m_DoNoNo = true;
			this.m_StartTime = Time.time;
		}
	}
}
