/*
 * Declares a parameterless quit delegate and an internal interface that exposes it as an event.
 */
namespace TalreLin.School.Activities.CountingJump_MiniGame.Systems.api
{
    public delegate void QuitEvent();
    
    internal interface IQuit
    {
        event QuitEvent OnQuit;
    }
}
