/*
 * Spawns place-value cubes from pipe buttons. A typed number is split into a count for each place,
 * and one cube per unit of each place is spawned from the matching button. Cube prefabs come from
 * injected pool settings keyed by place. Each spawn from a button lands within the bounds prepared
 * for that button.
 */
using System.Linq;
using TalreLin.School.Core.Tools.EntitySystem.ViewController;
using TalreLin.School.Core.Tools.PlaceValueCube.Entity;
using TalreLin.School.Core.Tools.PlaceValueCube.Model;
using TalreLin.School.Core.Tools.PlaceValueCube.Utilities;
using TalreLin.School.Core.Tools.Pipes2D;
using UnityEngine;
using Zenject;

namespace TalreLin.School.Core.Tools.PlaceValueCube.View
{
    public class PlaceValueEntitySpawnerController : EntitySpawnerControllerBase<TalreLin.School.Core.Tools.PlaceValueCube.Entity.PlaceValueCube>
    {
        [Inject] private PlaceValueEntityPoolManager.Settings poolSettings;

        [SerializeField] private PlaceValueNumberModel model;

        protected override void SpawnMultiple(int value, IPipeButton currentBtn)
        {
            int place = currentBtn.Place;
            for (int i = place; i >= 0; i--)
            {
                // For the starting place, count is the whole quotient; for lower places it is that
                // place's digit. For example, 352 from place 2 gives 352/100 = 3, then (352 %
                // 100)/10 = 5, then (352 % 10)/1 = 2. Higher digits fold into the starting place,
                // so 1352 from place 2 spawns 13 hundreds.
                int count = i == place ? value / PlaceValueUtility.GetPow10(i) : (value % PlaceValueUtility.GetPow10(i+1)) / PlaceValueUtility.GetPow10(i);
                // Expects a button for every place from the starting place down to 0.
                IPipeButton pipeButton = pipeButtons.FirstOrDefault(b => b.Place == i);
                for (int j = 0; j < count; j++)
                {
                    SpawnFromButton(pipeButton);
                }
            }
        }

        /// <summary>
        /// The typed value is already in units: SpawnMultiple splits it into places.
        /// </summary>
        protected override int SpawnUnit(IPipeButton button) => 1;

        protected override void SpawnFromButton(IPipeButton button)
        {
            Vector3 pos = button.Transform.position;
            SetBounds(button);
            // Spawns a single entity at the button's x and y on the z = 0 plane, inside the bounds
            // that SetBounds just prepared.
            currentSpawner.SpawnIntoBounds (poolSettings.GetPoolSetting(button.Place).prefab, new Vector3(pos.x, pos.y, 0), bounds, 1);
        }

        public override PlaceValueCube.Entity.PlaceValueCube SpawnAtPos(Vector3 position, int amount = 1)
        {
            // amount goes to GetPoolSetting, the same lookup that SpawnFromButton keys by place.
            // The literal 1 is the value passed to Spawn.
            PlaceValueCube.Entity.PlaceValueCube f = currentSpawner.Spawn(poolSettings.GetPoolSetting(amount).prefab, 1);
            f.transform.position = position;
            return f;
        }
    }
}
