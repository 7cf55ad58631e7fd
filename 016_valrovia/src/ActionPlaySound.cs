/*
 * Plays a named sound once after a delay and ends when it has played through. The delay is
 * measured in Time.fixedTime from StartAction, the sound comes from SoundMgr.PlaySoundOnCam, and
 * playback time is checked against the clip length using Time.time. Ending, whether by time or
 * because the AudioSource was destroyed, goes through EndAction, which destroys the source's
 * GameObject.
 */
using UnityEngine;

public class ActionPlaySound : ActionBase
{
    private float m_StartTime;

    private float m_StartTimeStamp;

    public readonly float m_WaitLength;

    public readonly string m_SoundName;

    public readonly float m_Volume;

    public bool m_DoAction;

    public AudioSource m_SoundSource;

    private bool m_Started;

    public ActionPlaySound(string _SoundName, float _Volume, float _WaitLength)
    {
        this.m_SoundName = _SoundName;
        this.m_WaitLength = _WaitLength;
        this.m_Volume = _Volume;
    }

    public static ActionPlaySound CreatePlaySoundDefault(string _SoundName)
    {
        return new ActionPlaySound(_SoundName, 1f, 0f);
    }

    public override void StartAction()
    {
        this.m_StartTime = Time.fixedTime;
        this.m_DoAction = true;
        this.m_Started = false;
    }

    public bool IsFinished()
    {
        if (this.m_SoundSource == null && !this.m_Started)
        {
            return false;
        }
        if (this.m_SoundSource == null && this.m_Started)
        {
            return true;
        }
        return Time.time - this.m_StartTimeStamp >= this.m_SoundSource.clip.length;
    }

    public override bool Update_LL()
    {
        // The test is strictly greater, so even a zero wait plays only after fixedTime has moved
        // past the start stamp.
        if (!this.m_Started && this.m_SoundSource == null && Time.fixedTime > this.m_StartTime + this.m_WaitLength)
        {
            this.m_SoundSource = SoundMgr.PlaySoundOnCam(this.m_SoundName, this.m_Volume, false);
            this.m_StartTimeStamp = Time.time;
            this.m_Started = true;
        }
        else if ((this.m_Started && this.m_SoundSource == null) || (this.m_SoundSource != null && Time.time - this.m_StartTimeStamp >= this.m_SoundSource.clip.length))
        {
            // For example, a 2-second clip started at time 5 ends on the first update at or after
            // time 7.
            this.m_DoAction = false;
        }
        if (!this.m_DoAction)
        {
            this.EndAction();
        }
        return this.m_DoAction;
    }

    public void Stop()
    {
        if (this.m_SoundSource != null)
        {
            UnityEngine.Object.Destroy(this.m_SoundSource.gameObject);
        }
    }

    public override void EndAction()
    {
        this.Stop();
    }
}
