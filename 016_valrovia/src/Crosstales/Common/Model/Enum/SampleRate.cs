/*
 * Lists sample rates whose underlying integer equals the rate in hertz, so
 * (int)SampleRate._44100Hz is 44100.
 */
using System;

namespace Crosstales.Common.Model.Enum
{
   /// <summary>Sample rates.</summary>
   public enum SampleRate
   {
      _8000Hz = 8000,
      _11025Hz = 11025,
      _22050Hz = 22050,
      _44100Hz = 44100,
      _48000Hz = 48000
   }
}
