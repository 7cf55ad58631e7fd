using System;

namespace VALROVIA.Util
{
    public class DefaultTimeService:ITimeService
    {
        /// <summary>
        /// Current time in seconds
        /// </summary>
        /// <returns></returns>
        public long NowInSeconds()
        {
            // Local clock ticks turned into whole seconds; fractions are truncated.
            return DateTime.Now.Ticks / TimeSpan.TicksPerSecond;
        }
    }
}
