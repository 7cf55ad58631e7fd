/*
 * Exposes the registered sushis as an enumerable and raises events when a sushi is registered or
 * unregistered.
 */
using System;
using System.Collections.Generic;

namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts
{
    public interface ISushiManager
    {
        event Action<Sushi> OnSushiRegistered;
        event Action<Sushi> OnSushiUnRegistered;

        IEnumerable<Sushi> Sushis { get; }
    }
}
