/*
 * Serializable snapshot of one long addition or subtraction: two operands, the operation and
 * whether the answer was right. Equality accepts the operands in either order, and ordering
 * compares the computed result.
 */
using System;

namespace TalreLin.School.Activities.LongAddition_Sandbox.Scripts
{
    [Serializable]
    public partial class LongAdditionState: IEquatable<LongAdditionState>, System.IComparable<LongAdditionState>
    {
        public int value1;
        public int value2;
        public bool isAddition = true;
        [UnityEngine.HideInInspector] public bool isGoodAnswer;

        public bool Equals(LongAdditionState other)
        {
            if (other == null)
            {
                return false;
            }
            
            // Only this state's isGoodAnswer is checked, not the other state's. A state whose
            // isGoodAnswer is false equals nothing, itself included. With it true, 2+6 equals 6+2,
            // but 2+6 does not equal 2-6.
            if (isGoodAnswer && isAddition == other.isAddition && (
                    (value1 == other.value1 && value2 == other.value2) || 
                    (value1 == other.value2 && value2 == other.value1)
                ))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Orders states by the result of their operation, so 2+6 compares equal to 3+5.
        /// </summary>
        public int CompareTo(LongAdditionState other)
        {
            if (other == null)
            {
                // A non-null state sorts after null.
                return 1;
            }

            return Result.CompareTo(other.Result);
        }

        /// <summary>
        /// For subtraction the result is value1 - value2, so 7 and 9 give -2.
        /// </summary>
        int Result => isAddition ? value1 + value2 : value1 - value2;
    }
}
