using TalreLin.Commands;

namespace TalreLin.AccountServices.Commands
{
    /// <summary>
    /// Wipes the current profile's learning progression.
    /// </summary>
    public interface IResetProgressionCommand : ICommand
    {
    }
}
