/*
 * Lists the input formats a MaryTTS request can take, from raw MaryXML to plain text.
 */
namespace Crosstales.RTVoice.Model.Enum
{
   /// <summary>MaryTTS type.</summary>
   public enum MaryTTSType
   {
      RAWMARYXML, EMOTIONML, SSML, TEXT
   }
}
