/*
 * Turns a place-value number into cubes and keeps the number in step as cubes come and go. When
 * the model reports a new number, every cube is destroyed and each place's count of cubes is
 * scattered in its own column across the camera view. During that rebuild syncFromModel is set, so
 * the add and remove callbacks do not write changes back and Spawn skips its limit checks. Outside
 * a rebuild, each added or removed cube moves the model's count for its place by one, and the
 * spawn methods throw rather than exceed the value limit or the place's pool size. Each spawn uses
 * the shared depth Z and then steps it by the cube's depth.
 */
using TalreLin.CameraPerspective.Scripts;
using TalreLin.School.Core.Tools.EntitySystem;
using TalreLin.School.Core.Tools.EntitySystem.Spawner;
using TalreLin.School.Core.Tools.PlaceValueCube.Entity;
using TalreLin.School.Core.Tools.PlaceValueCube.Model;
using TalreLin.School.Core.Tools.PlaceValueCube.Utilities;
using System;
using System.Linq;
using UnityEngine;
using Zenject;

namespace TalreLin.School.Core.Tools.PlaceValueCube.Controllers
{
    public class PlaceValueEntitySpawner : EntitySpawnerBase<Entity.PlaceValueCube>,
        IEntityHandler<Entity.PlaceValueCube>,
        IEntityRemovalHandler<Entity.PlaceValueCube>,
        IEntityAdditionHandler<Entity.PlaceValueCube>

    {
        [SerializeField] private PlaceValueEntityManager entityManager;
        [SerializeField] private PlaceValueNumberModel model;
        private bool syncFromModel;

        protected override void Awake()
        {
            base.Awake();
            model.onPlaceValueNumberSet += OnModelSet;
        }

        private void OnDestroy()
        {
            model.onPlaceValueNumberSet -= OnModelSet;
        }

        /// <summary>
        /// The finally block resets the flag even if destroying or spawning throws, so later
        /// changes still reach the model.
        /// </summary>
        private void OnModelSet(PlaceValueNumber placeValueNumber)
        {
            // Reset.
            syncFromModel = true;
            try
            {
                entityManager.DestroyAll();
                Spawn(placeValueNumber);
            }
            finally
            {
                syncFromModel = false;
            }
        }

        private void Spawn(PlaceValueNumber placeValueNumber)
        {
            var placeValuesCount = placeValueNumber.PlaceValues.Count();
            var cam = cameraPerspective.GetComponent<Camera>();
            float padding = 0.85f;
            // Bounds take 85 percent of the view. The first axis uses orthographicSize times
            // aspect and the second uses orthographicSize.
            var bounds = new Bounds(cam.transform.position,
                new Vector3(cam.orthographicSize * cam.aspect * padding * 2.0f,
                    cam.orthographicSize * 2.0f * padding));

            // Get extents.
            var extents = bounds.extents;
            // With orthographicSize 5, aspect 2 and three places, the bounds are 17 by 8.5 with
            // extents 8.5 and 4.25. Each place gets placeWidthX 8.5 / 3 ≈ 2.83, half of its column
            // width.
            float extentsY = extents.y;
            float placeWidthX = extents.x / placeValuesCount;

            // cellCenter moves right from the centre by two half-columns, then by the padding step
            // once per extra place. In the example, x becomes centre + 5.67 + 0.425 * 2 ≈ centre +
            // 6.52, and y becomes centre - 0.85.
            var cellCenter = new Vector3(bounds.center.x + (placeValuesCount - 1) * placeWidthX, bounds.center.y);
            var scatterPadding = new Vector3(bounds.extents.x * 0.05f, -bounds.extents.y * 0.1f);
            cellCenter += scatterPadding * (placeValuesCount - 1);

            // PlaceValues are walked backwards. The last one gets the highest index and the
            // leftmost column, and the first one lands at cellCenter.x, the rightmost.
            int placeIndex = placeValuesCount - 1;
            foreach (Model.PlaceValue placeValue in placeValueNumber.PlaceValues.Reverse())
            {
                // Subtracting cellCenter.y leaves every column's y at 0, so the vertical scatter
                // is around world y 0, not the camera. Columns are 2 * placeWidthX apart, about
                // 5.67 in the example.
                var placePosition = cellCenter - new Vector3(placeIndex * placeWidthX * 2.0f, cellCenter.y);
                // Cubes land up to 0.65 of a half-column from the column centre in x and up to a
                // quarter of the vertical extent in y: ±1.84 and ±1.06 in the example.
                Vector2 scatter = new Vector2(placeWidthX * 0.65f, extentsY * 0.25f);

                for(int v = 0; v < placeValue.value; ++v)
                {
                    Vector3 p = new Vector3(UnityEngine.Random.Range(placePosition.x - scatter.x, placePosition.x + scatter.x),
                                            UnityEngine.Random.Range(placePosition.y - scatter.y, placePosition.y + scatter.y),
                                            0.0f);
                    // Runs while syncFromModel is set, so neither limit is checked and
                    // OnEntityAdded leaves the model alone.
                    Spawn(placeValue.place, p);
                }

                placeIndex--;
            }
        }

        public void OnEntityRemoved(Entity.PlaceValueCube entity)
        {
            // Keeps the model's per-place count equal to the cubes that exist, but only outside a
            // rebuild.
            if (!syncFromModel) { model.AddValue(entity.Place, -1); }
        }

        public void OnEntityAdded(Entity.PlaceValueCube entity)
        {
            if (!syncFromModel) { model.AddValue(entity.Place,1); }
        }

        /// <summary>
        /// Each spawn sits one cube depth nearer zero than the last, and once Z reaches 0 or below
        /// it wraps to zOriginal. With Z 3 and cubes of depth 1, three spawns use 3, 2 and 1, and
        /// the fourth uses zOriginal.
        /// </summary>
        public void RefreshSpawnZ(Entity.PlaceValueCube entity)
        {
            Z -= entity.size.z;
            Z = Z <= 0 ? zOriginal : Z;
        }

        public override int GetSpawnableAmount(int amount)
        {
            // Counts against place 0.
            return GetSpawnableAmount(amount, 0);
        }

        /// <summary>
        /// Divides the value still free under settings.max by PlaceValueUtility.GetPow10(Place) and
        /// caps the result at amount. If the remainder divides to 3, a request of 5 gives 3. At or
        /// above max the result is 0. The model value is truncated to int before the subtraction.
        /// </summary>
        public int GetSpawnableAmount(int amount, int Place)
        {
            int returnValue = 0;
            if (model.GetValue() < settings.max)
            {
                int numberOfSpawnableCubes = (settings.max - (int)model.GetValue()) / PlaceValueUtility.GetPow10(Place);

                returnValue = numberOfSpawnableCubes > 0 ? Mathf.Min(numberOfSpawnableCubes, amount) : numberOfSpawnableCubes;
            }
            return returnValue;
        }

        public override Entity.PlaceValueCube Spawn(Entity.PlaceValueCube prefab, int amount = 1,
            Vector3 position = default(Vector3))
        {
            // amount is ignored and only the prefab's place is used, so each call makes one cube.
            return Spawn(prefab.Place, position);
        }

        public override Entity.PlaceValueCube SpawnIntoBounds(Entity.PlaceValueCube prefab, Vector3 from, Bounds intoBounds,
            int amount = 1)
        {
            // amount is ignored here as well; one cube per call.
            return SpawnIntoBounds(prefab.Place, from, intoBounds);
        }

        /// <summary>
        /// Throws if one more cube of this place would push the value past max or the place count
        /// would reach the pool size; not while the cubes are rebuilt from the model, which
        /// already counts them.
        /// </summary>
        public Entity.PlaceValueCube Spawn(int place, Vector3 position)
        {
            if (!syncFromModel && model.GetValue() + PlaceValueUtility.GetPow10(place) > settings.max)
            {
                throw new ArgumentException("You reached the maximum value");
            }

            if (!syncFromModel && model.GetValue(place) >= poolSettings.GetPoolSetting(place).poolSize)
            {
                throw new ArgumentException("You reached the maximum number of entities");
            }

            // The incoming z is discarded; depth comes only from Z.
            position.z = 0f; // Make sure it's added at Z 0.
            Entity.PlaceValueCube entity = entityManager.CreateEntity(place);
            entity.TransformPerspective.Position = position;
            entity.TransformPerspective.TranslateZ(Z);
            RefreshSpawnZ(entity);
            entity.animation.StartScale(scaleAnimationCurve,0,0.45f);
            return entity;
        }

        public Entity.PlaceValueCube SpawnIntoBounds(int place, Vector3 from, Bounds intoBounds)
        {
            // Unlike Spawn, both limits are checked even during a model rebuild.
            if (model.GetValue() + PlaceValueUtility.GetPow10(place) > settings.max)
            {
                throw new ArgumentException("You reached the maximum value");
            }

            if (model.GetValue(place) >= poolSettings.GetPoolSetting(place).poolSize)
            {
                throw new ArgumentException("You reached the maximum number of entities");
            }

            // outerBounds and innerBounds are what OnDrawGizmos draws.
            this.outerBounds = intoBounds;

            PlaceValueEntityManager.Settings.Cube cubeSetting = cubeSettings.GetSetting(place);
            var s = intoBounds.size;
            // Shrinking the size by the cube's scale keeps a random target at least half a cube
            // inside each edge. A bounds 10 wide and a cube 1 wide leave targets within centre ±
            // 4.5.
            s.x -= cubeSetting.scale.x; // width
            s.y -= cubeSetting.scale.y; // height
            intoBounds.size = s;

            Vector3 min = intoBounds.min;
            Vector3 max = intoBounds.max;
            from.z = 0; // Spawn at Z 0.
            var cam = cameraPerspective.GetComponent<Camera>();
            // The start point is shifted back by the camera's z times the lens shift.
            var p = new Vector3(cam.transform.position.z * cameraPerspective.lensShift.x,
                cam.transform.position.z * cameraPerspective.lensShift.y);

            from -= p;

            innerBounds = intoBounds;


            // Spawn.
            Entity.PlaceValueCube entity = entityManager.CreateEntity(place);
            entity.TransformPerspective.Position = from;
            entity.TransformPerspective.TranslateZ(Z);
            
            var target = from;
            target.x = UnityEngine.Random.Range(min.x, max.x);
            target.y = UnityEngine.Random.Range(min.y, max.y);
            target.z = intoBounds.center.z;


            // Travel is measured as x distance plus y distance, before the target is moved to
            // depth Z, and both animation times grow with it. A 2 by 1 move gives a scale time of
            // scaleDuration * 3 and a smooth time of scaleSmoothTime * 4; a zero move gives a
            // scale time of zero.
            float magnitudeX = Mathf.Abs(target.x - from.x);
            float magnitudeY = Mathf.Abs(target.y - from.y);
            target = CameraPerspectiveUtils.TranslateZ(cameraPerspective.lensShift, target, Z);

            entity.animation.StartScale(scaleAnimationCurve, 0,
                         scaleDuration * (magnitudeX + magnitudeY));

            entity.animation.StartTarget(target, delay:0,
                         scaleSmoothTime + scaleSmoothTime * (magnitudeY + magnitudeX), true);

            // Stepped last, so the entity and its target both use the unstepped depth.
            RefreshSpawnZ(entity);

            return entity;
        }

        private void OnDrawGizmos()
        {
            // Draws the last bounds passed to SpawnIntoBounds together with their shrunk inner
            // copy.
            Gizmos.DrawWireCube(innerBounds.center,innerBounds.size);
            Gizmos.DrawWireCube(outerBounds.center, outerBounds.size);
        }
    }
}
