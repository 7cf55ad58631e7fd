/*
 * Chooses between the two speaking paths, Speak and SpeakNative.
 */
namespace Crosstales.RTVoice.Model.Enum
{
   /// <summary>Speak modes.</summary>
   public enum SpeakMode
   {
      Speak, SpeakNative
   }
}
