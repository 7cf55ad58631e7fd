using TalreLin.School.Core.Utilities;

/// <summary>
/// Digit helpers under the name the valuables and the place value rail call; the work is done
/// by NumberUtility.
/// </summary>
public static class DigitUtil
{
    public static int GetDigitCount(int _value) => NumberUtility.GetDigitCount(_value);

    /// <summary>Power of ten of the lowest digit: 1.25 gives -2, whole numbers give 0.</summary>
    public static int GetMinDigitPower(float _value) => NumberUtility.GetMinDigit(_value);

    /// <summary>The digit at power _pow, sign dropped.</summary>
    public static int GetAbsoluteDigit(float _value, int _pow) => NumberUtility.GetAbsoluteDigitValue(_value, _pow);
}
