using DG.Tweening;
using TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.Entity;
using TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.View;
using TalreLin.School.Core.Valuables.Scripts;
using UnityEngine;

namespace TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.Controllers
{
    public class GroupablePlaceValueOnPlatformScaler : MonoBehaviour, IGroupingPlatformEntityRemovalHandler, IGroupingPlatformEntityAdditionHandler, GroupableEntityEventSystem.IEndDragHandler
    {
        public void OnEntityRemovedFromPlatform(GroupableEntity entity)
        {
            var placeValueCube = entity as GroupableEntityPlaceValueCube;
            if (placeValueCube != null)
            {
                // Scaling on removal is skipped mid-drag because OnEndDragEntity will apply the
                // scale anyway and the order of the two events is not fixed.
                if (!entity.IsDragged) RestoreScaleOutsidePlatform(placeValueCube); //no need to do that if the object is dragged since OnEndDrag event will happen and order execution is not sure
            }
        }

        public void OnEntityAddedToPlatform(GroupableEntity entity)
        {
            var placeValueCube = entity as GroupableEntityPlaceValueCube;
            if (placeValueCube != null)
                if (!entity.IsDragged) ChangeScaleInsidePlatform(placeValueCube); //no need to do that if the object is dragged since OnEndDrag event will happen and order execution is not sure
        }

        public void OnEndDragEntity(GroupableEntity entity)
        {
            var groupablePlaceValue = entity as GroupableEntityPlaceValueCube;
            if (groupablePlaceValue != null) //only for place value for now
            {
                if (entity.Platform == null)
                {
                    RestoreScaleOutsidePlatform(groupablePlaceValue);
                }
                else
                {
                    ChangeScaleInsidePlatform(groupablePlaceValue);
                }
            }
        }

        public void RestoreScaleOutsidePlatform(GroupableEntityPlaceValueCube entity)
        {
            //scale back to normal
            entity.PlacevalueCube.animation.StopScale();
            // Cube scale equals its size outside a platform, so size is both the unit scale and
            // the target.
            entity.PlacevalueCube.transform.DOScale(entity.PlacevalueCube.size, 0.25f);

            //pivot 
            entity.BottomAnchorOffset = new Vector3(0, -entity.PlacevalueCube.size.y / 2f, 0);
            // Same half-extra-depth rule as at spawn: size.z 3 on ZOriginal 0 puts it at z 1.
            entity.transform.SetZ(entity.ZOriginal + (entity.PlacevalueCube.size.z - 1) / 2f);
        }

        public void ChangeScaleInsidePlatform(GroupableEntityPlaceValueCube entity)
        {
            entity.PlacevalueCube.animation.StopScale();

            //scale the cube depending on the size of the platform
            var scale = entity.Platform.BaseRect.size.x / 5f / entity.PlacevalueCube.size.x;

            // Cubes whose width and height differ are never enlarged; square-faced ones may grow
            // past their normal size.
            if (entity.PlacevalueCube.size.x != entity.PlacevalueCube.size.y) scale = Mathf.Min(scale, 1f); // looks better for tiny cubes

            Vector3 finalScale = entity.PlacevalueCube.size * scale;

            entity.PlacevalueCube.transform.DOScale(finalScale, 0.25f);

            // Offset uses the target scale, not the current one, since the tween is still running.
            entity.BottomAnchorOffset = new Vector3(0f, -finalScale.y / 2f, -finalScale.z);
        }
    }
}
