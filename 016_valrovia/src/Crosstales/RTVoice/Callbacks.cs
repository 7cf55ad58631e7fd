using Crosstales.RTVoice.Model;

namespace Crosstales.RTVoice
{
   // speaks methods
   /// <summary>Gets called just before the speech-generation is complete.</summary>
   public delegate void SpeakAudioGenerationComplete(Wrapper wrapper);

   /// <summary>Gets called just before the speech-generation starts.</summary>
   public delegate void SpeakAudioGenerationStart(Wrapper wrapper);

   /// <summary>Gets called just before the speech finishes.</summary>
   public delegate void SpeakComplete(Wrapper wrapper);

   /// <summary>Gets called each time a new viseme is available.</summary>
   /// <param name="viseme">Current viseme</param>
   public delegate void SpeakCurrentViseme(Wrapper wrapper, string viseme);

   /// <summary>Gets called each time a new phoneme is available.</summary>
   /// <param name="phoneme">Current phoneme</param>
   public delegate void SpeakCurrentPhoneme(Wrapper wrapper, string phoneme);

   /// <summary>Gets called each time a new word is available.</summary>
   /// <param name="speechTextArray">Original text split into words as array.</param>
   /// <param name="wordIndex">Index of the current spoken word.</param>
   public delegate void SpeakCurrentWord(Wrapper wrapper, string[] speechTextArray, int wordIndex);

   /// <summary>Gets called each time a new word is available.</summary>
   /// <param name="word">Current word</param>
   public delegate void SpeakCurrentWordString(Wrapper wrapper, string word);

   /// <summary>Gets called just after the speech has started.</summary>
   public delegate void SpeakStart(Wrapper wrapper);

   // Speaknative methods
   /// <summary>Gets called just after the native speech has started.</summary>
   public delegate void SpeechTextStart();

   /// <summary>Gets called just before the native speech ends.</summary>
   public delegate void SpeechTextComplete();

   /// <summary>Gets called just after the paralanguage has started.</summary>
   public delegate void ParalanguageStart();

   /// <summary>Gets called just before the paralanguage ends.</summary>
   public delegate void ParalanguageComplete();

   // errors
   /// <summary>Gets called when a TTS provider has an error.</summary>
   /// <param name="wrapper">Wrapper with the relevant information.</param>
   /// <param name="info">Error information</param>
   public delegate void ErrorInfo(Wrapper wrapper, string info);

   // voices
   /// <summary>Gets called when the voices are available.</summary>
   public delegate void VoicesReady();

   // provider
   /// <summary>Gets called when the active provider was changed.</summary>
   /// <param name="provider">Name of the current provider</param>
   public delegate void ProviderChange(string provider);

   // text files
   /// <summary>Gets called when the speech of a text file starts.</summary>
   public delegate void TextFileSpeakerStart();

   /// <summary>Gets called when the speech of a text file ends.</summary>
   public delegate void TextFileSpeakerComplete();

   /// <summary>Gets called when the audio file generation is started.</summary>
   public delegate void AudioFileGeneratorStart();

   /// <summary>Gets called when the audio file generation is complete.</summary>
   public delegate void AudioFileGeneratorComplete();
}
