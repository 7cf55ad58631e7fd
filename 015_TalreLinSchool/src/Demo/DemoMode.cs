/*
 * Callback signature that reports whether demo mode is on.
 */
namespace TalreLin.School.Demo 
{  
    public delegate void DemoModeEvent(bool isDemoMode);
}
