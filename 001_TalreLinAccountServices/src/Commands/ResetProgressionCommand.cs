/*
 * Abstract base joining the scriptable command type with the reset-progression interface.
 */
using TalreLin.Commands;
using UnityEngine;

namespace TalreLin.AccountServices.Commands
{
    public abstract class ResetProgressionCommand : CommandScriptableObject, IResetProgressionCommand
    {
        protected ResetProgressionCommand()
        {
        }
    }
}
