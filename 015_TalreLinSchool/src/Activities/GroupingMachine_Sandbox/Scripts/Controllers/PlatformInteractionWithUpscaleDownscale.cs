/*
 * Keeps platform membership correct while place-value cubes are regrouped. Before an upscale, it
 * records the platform of the group's first member and detaches every member that sits on a
 * platform. After the upscale, it puts the new cubes and the old members that are still active on
 * that platform. On a downscale, the new cubes inherit the old cube's platform, or an event is
 * raised when the old cube had none. BeforeGroupUpscaled must precede GroupUpscaled, because they
 * share upscalePlatform and upscaledCubes.
 */
using System;
using System.Collections.Generic;
using TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.Entity;
using TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.View;
using TalreLin.School.Core.Tools.PlaceValueCube.Controllers;
using TalreLin.School.Core.Tools.PlaceValueCube.Entity;
using UnityEngine;

namespace TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.Controllers
{
    public class PlatformInteractionWithUpscaleDownscale : MonoBehaviour, IPlaceValueEntityGroupDownscaleHandler,
        IPlaceValueEntityGroupUpscaleHandler, IPlaceValueEntityGroupUpscaleRemovalHandler, IPlaceValueEntityGroupUpscaleAdditionHandler
    {
        /// <summary>
        /// Only the first member's platform is recorded, so members on other platforms end up on
        /// this one after the upscale.
        /// </summary>
        GroupingPlatform upscalePlatform;

        List<GroupableEntity> upscaledCubes = new List<GroupableEntity>();

        /// <summary>
        /// Raised only when the downscaled cube had no platform.
        /// </summary>
        public event Action OnPlaceValueEntityGroupDownscaled;

        public void BeforeGroupUpscaled(PlaceValueEntityGroup cubesToUpscale)
        {
            // This requires members[0] to be non-null and to carry a GroupableEntity, even though
            // the loop below tolerates null members.
            GroupableEntity entity = cubesToUpscale.members[0].GetComponent<GroupableEntity>();
            upscalePlatform = entity.Platform;
            upscaledCubes.Clear();
            foreach (PlaceValueCube cube in cubesToUpscale.members)
            {
                if (cube != null)
                {
                    entity = cube.GetComponent<GroupableEntity>();
                    if (entity.Platform != null)
                    {
                        upscaledCubes.Add(entity);
                        entity.RemoveFromPlatform();
                    }
                }
            }
        }

        public void GroupUpscaled(List<PlaceValueCube> newCubesCreated)
        {
            if (upscalePlatform != null)
            {
                foreach (PlaceValueCube cube in newCubesCreated)
                {
                    var entity = cube.GetComponent<GroupableEntity>();
                    if (entity.Platform != upscalePlatform)
                    {
                        entity.AddToPlatform(upscalePlatform);
                    }
                }
                // Members deactivated by the upscale are skipped, so only cubes still shown return
                // to the platform.
                foreach (GroupableEntity entity in upscaledCubes)
                {
                    if (entity.gameObject.activeSelf &&
                        entity.Platform != upscalePlatform)
                    {
                        entity.AddToPlatform(upscalePlatform);
                    }
                }
            }
            // The state is cleared even when no platform was recorded, so stale entities never
            // carry over to the next upscale.
            upscaledCubes.Clear();
            upscalePlatform = null;
        }

        public void PlaceValueEntityGroupDownscaled(PlaceValueCube downscaledCube, PlaceValueCube[] newCubesCreated)
        {
            GroupableEntity downscaledEntity = downscaledCube.GetComponent<GroupableEntity>();
            GroupingPlatform platform = downscaledEntity.Platform;
            if (platform == null)
            {
                // Bail to gathering out of bounds cubes
                OnPlaceValueEntityGroupDownscaled?.Invoke();
            }
            // The old cube leaves the platform before the new cubes join.
            if (platform != null)
            {
                downscaledEntity.RemoveFromPlatform();

                foreach (PlaceValueCube cube in newCubesCreated)
                {
                    var entity = cube.gameObject.GetComponent<GroupableEntity>();
                    if (platform != entity.Platform)
                    {
                        entity.AddToPlatform(platform);
                        // The targetting flag is cleared only for cubes moved onto the platform
                        // here.
                        cube.animation.targetting = false;
                    }
                }
            }
        }
    }
}
