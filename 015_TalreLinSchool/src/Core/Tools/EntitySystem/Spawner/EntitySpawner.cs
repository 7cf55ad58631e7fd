/*
 * Spawns valuables through the scene's ValuableEntityManager and caps their summed value at
 * settings.max. SpawnIntoBounds checks the cap, creates the entity at the start point, then tweens
 * its scale and position toward a random point inside the target bounds. Both tween durations grow
 * with the distance travelled. The last outer and inner bounds used are kept so they can be drawn
 * as editor gizmos.
 */
using System;
using DG.Tweening;
using TalreLin.School.Core.Tools.PlaceValueCube.Entity;
using TalreLin.School.Core.Valuables.Scripts;
using UnityEngine;
using UnityEngine.Serialization;
using Zenject;
using Random = UnityEngine.Random;

namespace TalreLin.School.Core.Tools.EntitySystem.Spawner
{
    public class EntitySpawner : EntitySpawnerBase<ValuableBase>
    {
        [SerializeField] private ValuableEntityManager entityManager;

        /// <summary>
        /// Returns how much value can still be added. With max 3000 and 2950 already in the scene,
        /// a request of 100 returns 50. At or above the cap it returns 0.
        /// </summary>
        public override int GetSpawnableAmount(int amount)
        {
            var available = 0;
            if (entityManager.GetTotalValueInScene() >= settings.max)
                return available;
            var remaining = settings.max - entityManager.GetTotalValueInScene();
            available = remaining > 0 ? Mathf.Min(remaining, amount) : remaining;
            return available;
        }

        public override ValuableBase Spawn(ValuableBase prefab, int amount = 1, Vector3 position = default)
        {
            var entity = entityManager.CreateEntity(amount, prefab);
            return entity;
        }

        /// <summary>
        /// Throws ArgumentException when the new value would push the scene total past
        /// settings.max. Callers catch this to give feedback instead of spawning.
        /// </summary>
        public override ValuableBase SpawnIntoBounds(ValuableBase prefab, Vector3 from, Bounds intoBounds,
            int amount = 1)
        {
            var total = entityManager.GetTotalValueInScene();

            if (total + amount > settings.max)
            {
                throw new ArgumentException("You reached the maximum value");
            }

            outerBounds = intoBounds;

            // The bounds are shrunk by the size of the first cube setting, so a random target near
            // the edge still leaves the entity inside the original area.
            var cube = cubeSettings.GetSetting(0);
            var size = intoBounds.size;
            size.x -= cube.scale.x;
            size.y -= cube.scale.y;
            intoBounds.size = size;

            var min = intoBounds.min;
            var max = intoBounds.max;

            // The start point is placed at z 0, while the target takes the z of the bounds'
            // centre.
            from.z = 0;

            innerBounds = intoBounds;
            var entity = Spawn(prefab, amount);
            entity.transform.position = from;

            var to = from;
            to.x = Random.Range(min.x, max.x);
            to.y = Random.Range(min.y, max.y);
            to.z = intoBounds.center.z;

            var distX = Mathf.Abs(to.x - from.x);
            var distY = Mathf.Abs(to.y - from.y);

            // Duration is proportional to the Manhattan distance. With scaleDuration 1 and
            // distances 2 and 3, scaling takes 5 seconds, and the move takes 0.01 + 0.01 × 5 =
            // 0.06 seconds with the default scaleSmoothTime.
            entity.transform.DOScale(Vector3.one, scaleDuration * (distX + distY));
            entity.transform.DOMove(to, scaleSmoothTime + scaleSmoothTime * (distY + distX), false);

            return entity;
        }

        private void OnDrawGizmos()
        {
            Gizmos.DrawWireCube(innerBounds.center, innerBounds.size);
            Gizmos.DrawWireCube(outerBounds.center, outerBounds.size);
        }
    }
}
