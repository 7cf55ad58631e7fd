/*
 * Callback signature that receives a StatusInfo and returns nothing.
 */
namespace TalreLin.School.Core.Progression
{
    public delegate void StatusInfoDelegate(StatusInfo statusInfo);
}
