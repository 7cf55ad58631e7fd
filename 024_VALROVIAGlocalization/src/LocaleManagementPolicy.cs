/*
 * Three policies: manual, manual cascade and automatic cascade.
 */
namespace VALROVIA.Glocalization
{
    public enum LocaleManagementPolicy
    {
        Manual,
        ManualCascade,
        AutoCascade,
    }
}
