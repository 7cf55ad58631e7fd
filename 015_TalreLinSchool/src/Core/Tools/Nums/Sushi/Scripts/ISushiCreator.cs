/*
 * Raises OnSushiCreated with the Sushi that was created.
 */
using System;

namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts
{
    public interface ISushiCreator
    {
        event Action<Sushi> OnSushiCreated;
    }
}
