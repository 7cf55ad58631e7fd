/*
 * Typed layer over EntitySpawnerBase that declares the spawn operations controllers call for a
 * MonoBehaviour entity type T.
 */
using UnityEngine;

namespace TalreLin.School.Core.Tools.EntitySystem.Spawner
{
    public abstract class EntitySpawnerBase<T> : EntitySpawnerBase, IEntitySpawner<T> where T : MonoBehaviour
    {
        public abstract T Spawn(T prefab, int amount = 1, Vector3 position = default);

        public abstract T SpawnIntoBounds(T prefab, Vector3 from, Bounds intoBounds, int amount = 1);

        public abstract int GetSpawnableAmount(int amount);
    }
}
