using System.Collections;

namespace TalreLin.School.Utilities
{
    public static class BitArrayExtensions
    {
        /// <summary>
        /// Returns the size of the given BitArray instance when it is converted to an int array.
        /// </summary>
        public static int GetArrayLength(this BitArray bitArray)
        {
            return GetArrayLength(bitArray.Length, 32);
        }

        public static int GetArrayLength(this int n, int div)
        {
            if (n <= 0)
                return 0;

            // A ceiling division: n 33, div 32 gives 2; n 32 gives 1.
            return (n - 1) / div + 1;
        }
    }
}
