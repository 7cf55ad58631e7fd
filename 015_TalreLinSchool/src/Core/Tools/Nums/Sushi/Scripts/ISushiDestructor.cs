/*
 * Raises OnSushiDestroyed with the Sushi that was destroyed.
 */
using System;

namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts
{
    public interface ISushiDestructor
    {
        event Action<Sushi> OnSushiDestroyed;
    }
}
