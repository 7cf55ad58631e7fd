// Stands in for the bit of Unity's audio module that the 015 sticker zone (StickerZoneSoundSystem) calls: AudioSource.PlayDelayed.
// Written for this project from its callers.
namespace UnityEngine
{
    public partial class AudioSource
    {
        /// <summary>As in Unity, a source scheduled to play counts as playing from the call on (the stand-in plays no sound).</summary>
        public void PlayDelayed(float delay) => Play();
    }
}
