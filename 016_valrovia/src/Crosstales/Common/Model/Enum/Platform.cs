/*
 * Lists the known platforms, ending with an Unsupported entry.
 */
using System;

namespace Crosstales.Common.Model.Enum
{
   /// <summary>Platforms.</summary>
   public enum Platform
   {
      Windows, OSX, Linux, IOS, Android, WSA, Web, Unsupported
   }
}
