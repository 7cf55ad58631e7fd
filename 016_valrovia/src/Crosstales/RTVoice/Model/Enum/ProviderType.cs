/*
 * Names the speech provider types by platform, with Custom and Any as extra entries.
 */
namespace Crosstales.RTVoice.Model.Enum
{
   /// <summary>Provider type.</summary>
   public enum ProviderType
   {
      Windows, macOS, Android, iOS, WSA, Linux, Custom, Any
   }
}
