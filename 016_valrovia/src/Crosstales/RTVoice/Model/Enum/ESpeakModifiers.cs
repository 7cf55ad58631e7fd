/*
 * Lists eSpeak-NG voice modifiers; none is zero and the rest count up from one, so whisper is 12.
 */
namespace Crosstales.RTVoice.Model.Enum
{
   /// <summary>eSpeak-NG voice modifiers</summary>
   public enum ESpeakModifiers
   {
      none = 0,
      m1, m2, m3, m4, m5, m6, f1, f2, f3, f4, croak, whisper
   }
}
