using TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.View;
using System;
using System.Globalization;
using UnityEngine;

namespace TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.Controllers
{
    /// <summary>
    /// Sets the camera orthographic size, platform scale and root position, either from a fixed
    /// zoom level or from "ortho|scale" parameters.
    /// </summary>
    public class GroupingPlatformScaleController : MonoBehaviour
    {
        [SerializeField] private float margin = 1.1f;
        [SerializeField] private Camera[] allCameras;

        private int zoomLevel;
        private bool useZoomLevel;

        private float orthoSizeForIpadRatio;
        private float platformScaleRatio;

        /// <summary>
        /// Indexed by zoomLevel - 1; both arrays must keep the same length, because validation
        /// checks only the scale array.
        /// </summary>
        readonly int[] OrthoSizesForZoomLevel = new[] { 10, 17, 17, 22 };
        readonly float[] PlatformScaleForZoomLevel = new[] { 0.025f, 0.025f, 0.04f, 0.04f };

        /// <param name="zoomLevel">value from 1 to 4 (used to be sent via Unity editor before the Editor was disabled. Value is overriden by <paramref name="zoomParameters"/> if defined.</param>
        /// <param name="zoomParameters">string. Example: "1.485|0.03". Format [OrthoSizeForIpadRatio]|[PlatformsScaleRatio]|.</param>
        /// <param name="useZoomLevel">bool.</param>
        public void Initialize(int zoomLevel, string zoomParameters, bool useZoomLevel)
        {
            this.useZoomLevel = useZoomLevel;
            if (useZoomLevel)
            {
                this.zoomLevel = zoomLevel;
                if (!CheckZoomLevelIsValid(zoomLevel))
                {
                    throw new ArgumentException("invalid zoom level:" + zoomLevel + ". Valid zooms range: [1-" + OrthoSizesForZoomLevel.Length + "]");
                }
            }
            else
            {
                string[] values = zoomParameters.Split(new[] { '|' });
                string InvalidParametersExceptionMessage = "Invalid ZoomParameters : " + zoomParameters + ". Example of valid ZoomParameters : " + "\"1.234|0.025\"";
                if (values.Length < 2)
                {
                    throw new ArgumentException(InvalidParametersExceptionMessage);
                }
                // The first value's parse result is ignored. If it fails, orthoSizeForIpadRatio
                // becomes 0. Only the second value can raise an error. Parsing uses en-GB, so a
                // dot is always the decimal separator.
                float.TryParse(values[0], NumberStyles.Any, new CultureInfo("en-GB"), out orthoSizeForIpadRatio);
                if (!(float.TryParse(values[1], NumberStyles.Any, new CultureInfo("en-GB"), out platformScaleRatio)))
                {
                    throw new ArgumentException(InvalidParametersExceptionMessage);
                }
            }
        }

        /// <summary>
        /// Change the orthographic size of every camera registered to fit the platforms on view. Note that some platforms require a fixed aspect ratio.
        /// </summary>
        public void ConfigureCamera()
        {
            foreach (Camera cam in allCameras)
            {
                cam.orthographicSize = GetOrthoSizeToFitPlatformsOnCurrentScreenRatio();
            }
        }

        /// <summary>
        /// Get the corresponding orthographic size to display the platforms on the current screen ratio.
        /// </summary>
        public float GetOrthoSizeToFitPlatformsOnCurrentScreenRatio()
        {
            // The base size is scaled for a 4:3 reference ratio by height/width and the margin.
            // Example: level 1 on 16:9 landscape gives 10*4/3*0.5625*1.1 = 8.25.
            return (useZoomLevel ? OrthoSizesForZoomLevel[zoomLevel-1] : orthoSizeForIpadRatio) * 4f / 3f * ((float)Screen.height / (float)Screen.width) * margin;
        }

        public void ScalePlatform(GroupingPlatform platform)
        {
            if (useZoomLevel)
            {
                platform.transform.localScale = Vector3.one * PlatformScaleForZoomLevel[zoomLevel - 1];
            }
            else
            {
                platform.transform.localScale = Vector3.one * platformScaleRatio;
            }
        }

        /// <summary>
        /// Set the initial position of a platform depending on the zoom level.
        /// </summary>
        public void SetInitialPlatformPosition(GroupingPlatform root, int platformsCount)
        {
            // Reads the width from the main draggable's BoxCollider bounds, so it needs that
            // collider and depends on the current scale.
            float platformWidth =root.MainDragable.GetComponent<BoxCollider>().bounds.size.x;
            // Workaround, original error message from QA :'This level contains 3 platforms, the middle one is lying out of the view.
            // It should be exactly in the center, as it is in the protofab'
            float x = (platformsCount / 2f * platformWidth) - platformWidth / 2f;
            float orthographicSize = GetOrthoSizeToFitPlatformsOnCurrentScreenRatio();
            // The root is placed 60% of the ortho size below centre and shifted left by a tenth of
            // it, so these offsets follow the zoom.
            float y = -orthographicSize * 0.6f;
            x += orthographicSize / 10f;
            root.transform.position = new Vector3(-x, y, 0);
        }

        bool CheckZoomLevelIsValid(int zoomLevel)
        {
            return zoomLevel > 0 && zoomLevel <= PlatformScaleForZoomLevel.Length;
        }
    }
}
