/*
 * Snapshots the grouping machine and describes an expected answer in the same form, so the two can
 * be compared. GetState goes through each root platform from the platform manager and puts its
 * attached platforms' values into one MachineValues. It then adds the free entity count and their
 * summed value from the entity manager to make a GroupingMachineSandboxStatus. A status can also
 * be built from an expression string (a bare number, an addition, a multiplication or a division)
 * or from a plain total. Equals then checks a status against a scene snapshot in either of two
 * modes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.Controllers;
using TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.Utils;
using TalreLin.School.Core.Utilities;
using UnityEngine;
using VALROVIA.Core;

namespace TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.Models
{
    public class GroupingMachineSandboxModel : MonoBehaviour, IStateable<GroupingMachineSandboxStatus>
    {
        [SerializeField] GroupingPlatformManager groupingPlatformManager;
        [SerializeField] GroupableEntityManager groupableEntityManager;

        public void SetState(GroupingMachineSandboxStatus activityProgression)
        {
        }


        public GroupingMachineSandboxStatus GetState()
        {
            var machines = new List<MachineValues>();


            // Each root platform becomes one MachineValues entry, with its values in the order
            // AttachedPlatforms yields them. That order matters, because MachineValues.Equals
            // compares sequences.
            foreach (var rootPlatform in groupingPlatformManager.GetRootPlatforms())
            {
                var currentMachineValues = new MachineValues();
                foreach (var groupingPlatform in rootPlatform.AttachedPlatforms)
                {
                    currentMachineValues.platformValues.Add(groupingPlatform.Model.Value);
                }

                machines.Add(currentMachineValues);
            }

            var freeEntities = groupableEntityManager.GetFreeEntities();


            // The snapshot keeps only the count and summed value of free entities, not the
            // entities themselves.
            return new GroupingMachineSandboxStatus(freeEntities.Count(), machines,
                groupableEntityManager.GetFreeEntitiesTotalValue());
        }
    }

    public class MachineValues
    {
        public List<int> platformValues = new List<int>();

        public string ToString()
        {
            // Values 3, 3, 3 print as "3+3+3", the same form that SetStatusFromAddition parses.
            return string.Join("+", platformValues.ToArray());
        }

        public bool Equals(MachineValues other)
        {
            // The count check is a shortcut. SequenceEqual also checks order, so [2,3] does not
            // equal [3,2].
            if (other.platformValues.Count != platformValues.Count)
            {
                return false;
            }

            return other.platformValues.SequenceEqual(platformValues);
        }
    }

    [Serializable]
    public class GroupingMachineSandboxStatus : ISerializationCallbackReceiver,
        IEquatable<GroupingMachineSandboxStatus>, IComparable<GroupingMachineSandboxStatus>
    {
        private int freeEntities = 0;
        private int freeEntitiesTotalValue = 0;
        /// <summary>
        /// Stays -1 unless the total-only constructor sets it, and it is read only in CompareTotals
        /// mode.
        /// </summary>
        private int totalEntities = -1;

        private List<MachineValues> machines = new List<MachineValues>();


        private StatusTypeEnum statusType = StatusTypeEnum.ComparePlatformsAndEntities;
        /// <summary>
        /// Holds the swapped form of a multiplication or division, so that either arrangement can
        /// match in Equals. Null means there is no alternative form.
        /// </summary>
        private string commutativeExpression = null;

        public int FreeEntities => freeEntities;

        public int FreeEntitiesTotalValue => freeEntitiesTotalValue;
        public List<MachineValues> Machines => machines;
        public StatusTypeEnum StatusType => statusType;

        public bool HasCommutative => commutativeExpression != null;


        public GroupingMachineSandboxStatus(int freeEntities, List<MachineValues> machines,
            int freeEntitiesTotalValue)
        {
            this.freeEntities = freeEntities;
            this.machines = machines;
            this.freeEntitiesTotalValue = freeEntitiesTotalValue;
        }

        /// <summary>
        /// In total-only mode, Equals compares nothing but the sum of values.
        /// </summary>
        public GroupingMachineSandboxStatus(int total)
        {
            totalEntities = total;
            statusType = StatusTypeEnum.CompareTotals;
        }

        public GroupingMachineSandboxStatus(string expression)
        {
            MachineStatusFromExpression(expression);
        }

        /// <summary>
        /// A positive leftover is stored as a single free entity holding that whole value. For
        /// example, "7" with 2 gives "[7]|2". A value of 0 keeps whatever the expression decoding
        /// set.
        /// </summary>
        public GroupingMachineSandboxStatus(string expression, int freeEntitiesTotalValue)
        {
            MachineStatusFromExpression(expression);
            if (freeEntitiesTotalValue > 0)
            {
                this.freeEntitiesTotalValue = freeEntitiesTotalValue;
                this.freeEntities = 1;
            }
        }

        /// <summary>
        /// The free total is carried over, so the swapped form of a division keeps its remainder.
        /// Callers check HasCommutative first, as CompareStatusBasedOnExpression does.
        /// </summary>
        public GroupingMachineSandboxStatus GetCommutative()
        {
            return new GroupingMachineSandboxStatus(commutativeExpression, freeEntitiesTotalValue);
        }

        private void MachineStatusFromExpression(string expression)
        {
            // Operators are checked in a fixed order: '*' first, then ':' or '/', then '+', and
            // otherwise a plain integer.
            if (expression.Contains("*"))
            {
                DecodeStringMultiplication(expression);
                return;
            }

            if (expression.Contains(":") || expression.Contains("/"))
            {
                DecodeStringDivision(expression);
                return;
            }

            if (expression.Contains("+"))
            {
                commutativeExpression = null;
                SetStatusFromAddition(expression);
                return;
            }

            // A bare number becomes one machine with a single platform. Text that does not parse
            // is rethrown as an ArgumentException that includes the expression.
            try
            {
                commutativeExpression = null;
                int platformValue = int.Parse(expression);
                MachineValues machine = new MachineValues();
                machine.platformValues.Add(platformValue);
                machines.Add(machine);
            }
            catch (Exception)
            {
                throw new ArgumentException("unexpected expression:" + expression);
            }
        }

        private void SetStatusFromAddition(string equationString)
        {
            // Each term between '+' signs becomes one platform value in a single machine. The
            // machines list is replaced, not appended to. An empty term, as in "3++4", makes
            // int.Parse throw.
            var equation = equationString.Split('+');
            machines = new List<MachineValues>();
            MachineValues machine = new MachineValues();
            foreach (var platformValueString in equation)
            {
                machine.platformValues.Add(int.Parse(platformValueString));
            }

            machines.Add(machine);
        }

        private void DecodeStringMultiplication(string equation)
        {
            float factor1Value = 0f;
            float factor2Value = 0f;
            int multiplicand;
            int multiplier;


            EquationQuizUtility.DecodeStringMultiplication(equation, false, ref factor1Value, ref factor2Value);

            multiplicand = Mathf.RoundToInt(factor1Value);
            multiplier = Mathf.RoundToInt(factor2Value);
            // With factor1 = 3 and factor2 = 4, the status becomes one machine "3+3+3+3" (four
            // platforms of 3). The swapped form "4*3" later decodes to "4+4+4".
            this.commutativeExpression = multiplier + "*" + multiplicand;
            SetStatusFromAddition(ConvertMultiplicationToAddition(multiplicand, multiplier));
        }

        private void DecodeStringDivision(string equation)
        {
            // ':' is rewritten as '/' before decoding, so both division signs take the same path.
            equation = equation.Replace(':', '/');
            float factor1Value = 0f;
            float factor2Value = 0f;
            int dividend;
            int divisor;

            EquationQuizUtility.DecodeStringDivision(equation, false, ref factor1Value, ref factor2Value);
            dividend = Mathf.RoundToInt(factor1Value);
            divisor = Mathf.RoundToInt(factor2Value);

            // The remainder becomes one free entity. For 7 / 2: the remainder is 1, platformValue
            // is 3, the machine is "3+3" and the swapped form is "2+2+2". A divisor of 0 throws
            // DivideByZeroException.
            freeEntities = 1;
            freeEntitiesTotalValue = dividend % divisor;

            int platformValue = dividend / divisor;
            commutativeExpression = ConvertMultiplicationToAddition(divisor, platformValue);
            SetStatusFromAddition(ConvertMultiplicationToAddition(platformValue, divisor));
        }

        /// <summary>
        /// Repeats platformValue platformsCount times, joined by '+', so (3, 2) gives "3+3". A
        /// count of 0 or less returns an empty string.
        /// </summary>
        private string ConvertMultiplicationToAddition(int platformValue, int platformsCount)
        {
            StringBuilder stringBuilder = new StringBuilder();
            for (int i = 0; i < platformsCount; i++)
            {
                stringBuilder.Append(platformValue);
                if (i != platformsCount - 1) stringBuilder.Append("+");
            }


            return stringBuilder.ToString();
        }


        /// <summary>
        /// Produces output such as "[3+3]|1  commutative:2+2+2", or "total:12" in total-only mode.
        /// </summary>
        public override string ToString()
        {
            var stringStatus = new StringBuilder();
            if (statusType == StatusTypeEnum.ComparePlatformsAndEntities)
            {
                foreach (var machine in machines)
                {
                    stringStatus.Append("[");
                    stringStatus.Append(machine.ToString());
                    stringStatus.Append("]");
                }

                if (freeEntitiesTotalValue > 0)
                {
                    stringStatus.Append("|" + freeEntitiesTotalValue);
                }

                if (commutativeExpression != null)
                {
                    stringStatus.Append("  commutative:" + commutativeExpression);
                }
            }
            else
            {
                stringStatus.Append("total:");
                stringStatus.Append(totalEntities);
            }

            return stringStatus.ToString();
        }

        public bool ContainsMachine(MachineValues otherMachine)
        {
            foreach (var machine in machines)
            {
                if (otherMachine.Equals(machine))
                {
                    return true;
                }
            }

            return false;
        }


        /// <summary>
        /// Returns the sum of all platform values plus the free value, so [3+3]|1 gives 7. In
        /// total-only mode the stored total is returned instead.
        /// </summary>
        public int CalculateSceneTotal()
        {
            if (this.statusType == StatusTypeEnum.CompareTotals)
            {
                return totalEntities;
            }

            int total = 0;

            foreach (var machine in machines)
            {
                foreach (var platformValue in machine.platformValues)
                {
                    total += platformValue;
                }
            }

            return total + freeEntitiesTotalValue;
        }

        public enum StatusTypeEnum
        {
            CompareTotals,
            ComparePlatformsAndEntities,
        }

        /// <summary>
        /// Only this instance's mode decides how the comparison works. A total-only status of 12
        /// equals a snapshot [4+4+4] because that snapshot sums to 12.
        /// </summary>
        public bool Equals(GroupingMachineSandboxStatus other)
        {
            if (this.statusType == StatusTypeEnum.CompareTotals)
            {
                return this.totalEntities == other.CalculateSceneTotal();
            }
            else
            {
                return CompareStatusBasedOnExpression(other);
            }
        }

        /// <summary>
        /// The other status is tried first as it is, then in its swapped form. So a snapshot
        /// [4+4+4] fails against an expected "3*4" ([3+3+3+3]) but matches its swapped form "4*3".
        /// </summary>
        private bool CompareStatusBasedOnExpression(GroupingMachineSandboxStatus other)
        {
            if (CompareFreeEntitiesAndPlatformContent(other))
                return true;
            if (other.HasCommutative && CompareFreeEntitiesAndPlatformContent(other.GetCommutative()))
                return true;

            return false;
        }

        private bool CompareFreeEntitiesAndPlatformContent(GroupingMachineSandboxStatus other)
        {
            int machineCount = this.Machines.Count();
            int machineCountOther = other.Machines.Count();

            // Free values must match before any machine is looked at.
            if (freeEntitiesTotalValue != other.freeEntitiesTotalValue)
            {
                Debug.Log("GroupingMachineSandboxStatus.Equal free units different");
                return false;
            }

            // When the machine counts differ, a match is possible only if one side has exactly one
            // machine and the other has more. That single machine must then appear among the other
            // side's machines. Counts of 1 against 0 fail.
            if (machineCount != machineCountOther)
            {
                if (machineCount != 1 && machineCountOther != 1)
                {
                    return false;
                }

                if (machineCount == 0 || machineCountOther == 0)
                {
                    return false;
                }

                if (machineCount > machineCountOther)
                {
                    return ContainsMachine(other.Machines[0]);
                }

                return other.ContainsMachine(Machines[0]);
            }


            // When the counts are equal, machines are compared in pairs, in order.
            for (int i = 0; i < machineCount; i++)
            {
                if (!Machines[i].Equals(other.Machines[i]))
                {
                    return false;
                }
            }

            return true;
        }

        void ISerializationCallbackReceiver.OnBeforeSerialize()
        {
        }

        void ISerializationCallbackReceiver.OnAfterDeserialize()
        {
        }

        public int CompareTo(GroupingMachineSandboxStatus other)
        {
            return 0;
        }
    }
}
