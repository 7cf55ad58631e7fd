/*
 * Pairs a DateTime with an integer sign; both are public mutable fields.
 */
using System;

namespace TalreLin.School.Core.Tools.NumberSound
{
    public struct SignedDateTime
    {
        public DateTime dateTime;
        public int sign;
    }
}
