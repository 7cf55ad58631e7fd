/*
 * A ScriptableObject asset holding the named clips for this mode. MultWario_SoundManager.Awake
 * exposes the assigned asset through its static Sources field, so other code can read clips
 * without a manager reference. Unassigned fields stay null, and passing null to the play methods
 * keeps a source's current clip.
 */
using UnityEngine;
using UnityEngine.Events;

namespace VALROVIA.MultWario
{
    public class MultWario_SoundSources : ScriptableObject
    {
        public AudioClip Au_Click;
        public AudioClip Au_Click_Disable;
        public AudioClip Au_Beat;
        public AudioClip Au_Die;
        public AudioClip Au_SmallHurt;
        public AudioClip Au_BigHurt;
        public AudioClip Au_Wrong;
        public AudioClip Au_Correct;
        public AudioClip Au_Complete;
        public AudioClip Au_Clink;
        public AudioClip Au_Swoosh;
        public AudioClip Au_Swoosh2;
        public AudioClip Au_AlarmClock;
        public AudioClip Au_Weeeeeeeee;
        public AudioClip Au_AlertAlarm;
        public AudioClip Au_DropObj;
        public AudioClip Au_Kiss;
        public AudioClip Au_Vomit;
        public AudioClip Au_Crunch;
        public AudioClip Au_Slap;
    }
}
