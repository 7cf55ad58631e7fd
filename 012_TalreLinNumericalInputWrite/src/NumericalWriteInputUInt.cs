/*
 * Handles unsigned integers with the ones digit in box 0. SetValue clamps the value and writes its
 * digits into the boxes. ApplyBoxes reads the boxes back into a number. A new maximum sets the
 * number of shown boxes to its digit count.
 */
using TalreLin.NumericalInput.Tools;

namespace TalreLin.NumericalInput.Write
{
    public class NumericalWriteInputUInt : NumericalWriteInputBase<uint>
    {
        public override void SetValue(uint value)
        {
            currentValue = Clamp(value);
            // Detached while writing so that ApplyBoxes cannot run in the middle of the write.
            content.onValueChanged -= ApplyBoxes;

            string valueString = currentValue.ToString();
            for (int i = 0; i < valueString.Length && i < content.Boxes.Length; ++i)
            {
                // Digits are read from the right. For example, 305 puts 5 in box 0, 0 in box 1 and
                // 3 in box 2.
                int currentDigit = int.Parse(valueString[valueString.Length - 1 - i].ToString());
                content.Boxes[i].CurrentNumber = currentDigit;
            }
            // Shown boxes above the value's digits are set to -1. For example, 7 with 3 shown
            // boxes sets boxes 1 and 2 to -1.
            for (int i = valueString.Length; i < content.DisplayBoxCount; ++i)
            {
                content.Boxes[i].CurrentNumber = -1;
            }

            content.onValueChanged += ApplyBoxes;
        }

        protected override void ApplyBoxes()
        {
            string boxesValue = "";
            for (int i = 0; i < content.DisplayBoxCount; i++)
            {
                int currentNumber = this.content.Boxes[i].CurrentNumber;
                // Each digit is prepended, so box 0 ends up last, and empty boxes count as 0.
                // Boxes [5,-1,3] give "305".
                boxesValue = boxesValue.Insert(0, currentNumber > -1 ? currentNumber.ToString() : "0");
            }
            // Passing the result through SetValue clamps it and rewrites the boxes, so the empty
            // box in the example becomes 0.
            SetValue(uint.Parse(boxesValue));
        }

        protected override void MaxValueChanged(uint value)
        {
            content.DisplayBoxCount = NumericalInputTools.GetDigitCount(value);
        }
    }
}
