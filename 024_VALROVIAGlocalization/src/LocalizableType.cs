/*
 * Marks a localizable as either built-in or custom.
 */
namespace VALROVIA.Glocalization
{
    public enum LocalizableType
    {
        BuiltIn,
        Custom
    }
}
