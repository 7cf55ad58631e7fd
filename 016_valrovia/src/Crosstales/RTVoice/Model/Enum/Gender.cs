namespace Crosstales.RTVoice.Model.Enum
{
   /// <summary>Gender of a voice.</summary>
   public enum Gender
   {
      /// <summary>
      /// UNKNOWN comes last (2), so the default value of a Gender field is MALE, not UNKNOWN.
      /// </summary>
      MALE, FEMALE, UNKNOWN
   }
}
