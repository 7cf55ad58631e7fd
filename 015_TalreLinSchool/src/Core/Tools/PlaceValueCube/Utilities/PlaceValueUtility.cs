/*
 * Holds the integer power-of-ten and digit-count helpers behind the place-value layout and totals.
 * GetMaxPlace finds how many digits the largest axis of a coordinate has, GetPow10 turns a place
 * into its power of ten, and GetPlaceValueUnits multiplies a count by that power.
 */
using UnityEngine;

namespace TalreLin.School.Core.Tools.PlaceValueCube.Utilities
{
    public static class PlaceValueUtility
    {     
        /// <summary>
        /// Value of count items at a place: 3 at place 2 is 300, and 5 at place -1 is 0.5.
        /// </summary>
        public static float GetPlaceValueUnits(System.Int32 count, System.Int32 place)
        {
            return count * GetPow10((float)place);
        }
        
        /// <summary>
        /// Truncates each axis to int, keeps the largest and returns its digit count minus one, so
        /// (3, 47, 120) gives 2. Anything below 10, negatives included, gives 0. The ref argument
        /// is only read.
        /// </summary>
        public static System.Int32 GetMaxPlace(ref Vector3 coordinates)
        {
            var maxCoordinate = System.Int32.MinValue;
            var c = (int)coordinates.x;
            if (c > maxCoordinate) maxCoordinate = c;
            c = (int)coordinates.y;
            if (c > maxCoordinate) maxCoordinate = c;
            c = (int)coordinates.z;
            if (c > maxCoordinate) maxCoordinate = c;
    
            if (maxCoordinate < 1000000000)
            {
                if (maxCoordinate < 100000000)
                {
                    if (maxCoordinate < 10000000)
                    {
                        if (maxCoordinate < 1000000)
                        {
                            if (maxCoordinate < 100000)
                            {
                                if (maxCoordinate < 10000)
                                {
                                    if (maxCoordinate < 1000)
                                    {
                                        if (maxCoordinate < 100)
                                        {
                                            if (maxCoordinate < 10)
                                                return 0;
                                            return 1;
                                        }
                                        return 2;
                                    }
                                    return 3;
                                }
                                return 4;
                            }
                            return 5;
                        }
                        return 6;
                    }
                    return 7;
                }
                return 8;
            }
            return 9;
        }

        /// <summary>
        /// Digits minus one for positive input: 1234 divides three times, giving 3; 9 or less,
        /// negatives included, gives 0.
        /// </summary>
        public static System.Int32 GetLog10(System.Int32 i)
        {
            System.Int32 count = 0;
            while(i>9)
            {
                i /= 10;
                count++;
            }
            return count;
        }
        
        public static System.Int32 GetPow10(this System.Int32 i)
        {
            // Casting to unsigned sends negatives past every case, so they reach the fallback and
            // get -1; 9 and above all give 1000000000.
            switch((System.UInt32) i) {
                case 8: return 100000000;
                case 7: return 10000000;
                case 6: return 1000000;
                case 5: return 100000;
                case 4: return 10000;
                case 3: return 1000;
                case 2: return 100;
                case 1: return 10;
                case 0: return 1;
            }
            return i < 9 ? -1 : 1000000000;
        }
        
        /// <summary>
        /// Non-negative input is truncated and handed to the integer overload, so 2.7 gives 100; -1
        /// through -8 give the matching fractions.
        /// </summary>
        public static float GetPow10(float i)
        {
            if (i >= 0) 
                return GetPow10((System.Int32)i);
            switch (i)
            {
                case -1f: return 0.1f;
                case -2f: return 0.01f;
                case -3f: return 0.001f;
                case -4: return 0.0001f;
                case -5f: return 0.00001f;
                case -6f: return 0.000001f;
                case -7f: return 0.0000001f;
                case -8f: return 0.00000001f;
                // Any other negative value, including fractions such as -1.5, returns -1.
                default: return (i >= 9 ? 0 : -1);
            }
        }
    }
}
