/*
 * Describes a spawner controller by its prefab Type, EntityType and list of pipe buttons; the
 * generic form adds registering and unregistering buttons and spawning an amount, one by default,
 * at a position, returning a T.
 */
using System;
using System.Collections.Generic;
using TalreLin.School.Core.Tools.EntitySystem.EntityType;
using TalreLin.School.Core.Tools.Pipes2D;

namespace TalreLin.School.Core.Tools.EntitySystem.ViewController
{
    public interface IEntitySpawnerController
    {
        Type PrefabType { get; }
        EntityType.EntityType ValuableType { get; }
        List<IPipeButton> PipeButtons { get; }
    }

    public interface IEntitySpawnerController<T> : IEntitySpawnerController
    {
        void RegisterPipeButton(IPipeButton button);
        void UnRegisterPipeButton(IPipeButton button);
        T SpawnAtPos(UnityEngine.Vector3 position, int amount = 1);
    }
}
