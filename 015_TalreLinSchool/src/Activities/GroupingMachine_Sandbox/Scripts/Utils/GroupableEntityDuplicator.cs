/*
 * Duplicates groupable entities by spawning copies at a given position. Place value cubes are
 * copied by place and nums by value, while other valuables become one apple per unit of value. The
 * spawner controllers are fetched in Start from the injected manager, so Duplicate needs Start to
 * have run first. Before anything is spawned, the total place value is checked against the
 * spawner's capacity. If it does not fit, a dialog reports how many can still be spawned and a
 * GroupableEntityDuplicatorException is thrown, which callers have to handle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalreLin.AccountServices.Localization;
using TalreLin.AccountServices.UserDialog;
using TalreLin.AccountServices.UserDialog.Choice;
using TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.Entity;
using TalreLin.School.Core.Tools.EntitySystem.EntityType;
using TalreLin.School.Core.Tools.EntitySystem.Manager;
using TalreLin.School.Core.Tools.EntitySystem.ViewController;
using TalreLin.School.Core.Tools.Nums.Scripts;
using TalreLin.School.Core.Tools.PlaceValueCube.Controllers;
using TalreLin.School.Core.Tools.PlaceValueCube.Entity;
using TalreLin.School.Core.Valuables.Scripts;
using UniRx;
using UnityEngine;
using Zenject;

namespace TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.Utils
{
    public class GroupableEntityDuplicator : MonoBehaviour
    {
        [Inject] private IEntitySpawnerControllerManager spawnerControllerManager;
        [Inject] protected IUserDialogManager userDialog;

        [SerializeField] private PlaceValueEntitySpawner placeValueEntitySpawner;
        [SerializeField] private EntityType noomType;
        [SerializeField] private EntityType appleType;
        private IEntitySpawnerController<PlaceValueCube> placeValueSpawnerController;
        private IEntitySpawnerController<ValuableBase> noomsSpawnerController;
        private IEntitySpawnerController<ValuableBase> appleSpawnerController;

        /// <summary>
        /// Localized dialog texts, looked up each time they are read.
        /// </summary>
        private string PipeRemainingSingular => LegacyLocalizationManager.Get("School.PlaceValue.Builder.PipeRemainingSingular", 1);
        private string PipeRemainingPlural(int max) => LegacyLocalizationManager.Get("School.PlaceValue.Builder.PipeRemainingPlural", max.ToString());
        private string PipeLimitReached => LegacyLocalizationManager.Get("School.PlaceValue.Builder.PipeLimitReached");
        private string Ok => LegacyLocalizationManager.Get("TalreLin.Ok");

        private void Start()
        {
            placeValueSpawnerController = spawnerControllerManager.GetCurrentController<PlaceValueCube>();
            noomsSpawnerController = spawnerControllerManager.GetCurrentController<ValuableBase>(noomType);
            appleSpawnerController = spawnerControllerManager.GetCurrentController<ValuableBase>(appleType);
        }

        public IEnumerable<GroupableEntity> Duplicate(List<GroupableEntity> entities, Vector3 position)
        {
            var spawnedEntities = new List<GroupableEntity>();
            var placeValues = new List<int>();
            var nums = new List<int>();
            var valuables = new List<Valuable>();

            foreach (var entity in entities)
            {
                // Components are checked in order: cube first, then Nums, then Valuable. An entity
                // with none of them throws before anything has been spawned.
                if (entity.TryGetComponent(out PlaceValueCube placeValueCube))
                {
                    placeValues.Add(placeValueCube.Place);
                }
                else if (entity.TryGetComponent(out Nums num))
                {
                    nums.Add((int)num.Value);
                }
                else if (entity.TryGetComponent(out Valuable valuable))
                {
                    valuables.Add(valuable);
                }
                else
                {
                    throw new Exception("Unknown groupable entity");
                }
            }

            // Each cube counts as 10 to the power of its place, so places 0, 1 and 1 give 1 + 10 +
            // 10 = 21.
            var totalAmount = (int)placeValues.Sum(x => Math.Pow(10, x));
            // Only the place value total is checked against capacity; nums and apples are not
            // limited here.
            var totalAmountFeasible = placeValueEntitySpawner.GetSpawnableAmount(totalAmount);

            // Spawning is all or nothing: if the feasible amount falls short of the request, no
            // entity is spawned.
            if (totalAmountFeasible == totalAmount)
            {
                foreach (var placeValue in placeValues)
                {
                    spawnedEntities.Add(placeValueSpawnerController.SpawnAtPos(position, placeValue).GetComponent<GroupableEntity>());
                }
                foreach (var num in nums)
                {
                    spawnedEntities.Add(noomsSpawnerController.SpawnAtPos(position, num).GetComponent<GroupableEntity>());
                }
                foreach (var valuable in valuables)
                {
                    spawnedEntities.AddRange(Duplicate(valuable, position));
                }
                return spawnedEntities;
            }


            // Uses the singular text when exactly one more can be spawned and the plural text with
            // the count otherwise. The dialog's result is ignored, and the exception is thrown
            // right away.
            userDialog.RequestChoice(PipeLimitReached, totalAmountFeasible == 1 ? PipeRemainingSingular :
                    PipeRemainingPlural(totalAmountFeasible), Ok)
                .Subscribe();
            throw new GroupableEntityDuplicatorException("Cannot duplicate : max place values quantity has been reached");
        }

        private IEnumerable<GroupableEntity> Duplicate(Valuable valuable, Vector3 position)
        {
            var appleEntities = new List<GroupableEntity>();
            // Each apple spawns with value 1, so a valuable worth 4 becomes four apples, and a
            // value of 0 spawns none.
            for (var i = 0; i < valuable.Value; i++)
                appleEntities.Add(appleSpawnerController.SpawnAtPos(position, 1).GetComponent<GroupableEntity>());
            return appleEntities;
        }
    }

    /// <summary>
    /// Thrown by Duplicate when the place value capacity would be exceeded.
    /// </summary>
    public class GroupableEntityDuplicatorException : Exception
    {
        public GroupableEntityDuplicatorException(string message) : base(message)
        {
        }

        public GroupableEntityDuplicatorException(string message, Exception innerException) : base(message,
            innerException)
        {
        }
    }
}
