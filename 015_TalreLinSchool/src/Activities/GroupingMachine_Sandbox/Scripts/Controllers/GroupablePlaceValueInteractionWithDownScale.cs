/*
 * Holds one flag, shared by the whole process, that blocks the next magnetized-cube addition to a
 * platform after a place-value group is downscaled while auto mode is on. Other code reads the
 * flag through the static getter. It is cleared when the auto-mode status changes, when values are
 * equalized across platforms, or by a direct call to the static authorize method.
 */
using TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.Entity;
using TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.View;
using DG.Tweening;
using UnityEngine;

namespace TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.Controllers
{
    public class GroupablePlaceValueInteractionWithDownScale : MonoBehaviour
    {
        [SerializeField] PlatformInteractionWithUpscaleDownscale platformInteraction;
        [SerializeField] GroupingPlatformAutoModeStateViewController groupingPlatformAutoModeStateViewController;
        [SerializeField] GroupingPlatformAutoModeController groupingPlatformAutoModeController;
        /// <summary>
        /// Static, so every instance shares it and it keeps its value after this component is
        /// destroyed, until something authorizes again.
        /// </summary>
        static bool isMagnetizedCubesAdditionToPlatformPrevented = false;

        public static bool IsMagnetizedCubesAdditionToPlatformPrevented()
        {
            return isMagnetizedCubesAdditionToPlatformPrevented;
        }

        void Start()
        {
            // Subscribed in Start and removed in OnDestroy, so the referenced controllers must be
            // assigned in the inspector before Start runs.
            groupingPlatformAutoModeStateViewController.StatusChanged += AuthorizeNextMagnetizedCubesAdditionToPlatform;
            groupingPlatformAutoModeController.OnEqualizeValueAcrossPlatforms += AuthorizeNextMagnetizedCubesAdditionToPlatform;

            platformInteraction.OnPlaceValueEntityGroupDownscaled += PreventNextMagnetizedCubesAdditionToPlatform;
        }

        void OnDestroy()
        {
            groupingPlatformAutoModeStateViewController.StatusChanged -= AuthorizeNextMagnetizedCubesAdditionToPlatform;
            groupingPlatformAutoModeController.OnEqualizeValueAcrossPlatforms -= AuthorizeNextMagnetizedCubesAdditionToPlatform;

            platformInteraction.OnPlaceValueEntityGroupDownscaled -= PreventNextMagnetizedCubesAdditionToPlatform;
        }

        void PreventNextMagnetizedCubesAdditionToPlatform()
        {
            // A downscale outside auto mode leaves the flag unchanged.
            if (groupingPlatformAutoModeStateViewController.AutoModeEnabled)
            {
                isMagnetizedCubesAdditionToPlatformPrevented = true;
            }
        }

        public static void AuthorizeNextMagnetizedCubesAdditionToPlatform()
        {
            isMagnetizedCubesAdditionToPlatformPrevented = false;
        }
    }
}
