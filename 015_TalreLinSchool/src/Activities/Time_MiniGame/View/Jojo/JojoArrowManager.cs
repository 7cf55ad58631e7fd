/*
 * Shows a left or right arrow button when Jojo's horizontal extent lies wholly off one side of the
 * main camera's view, and pans the camera toward Jojo when either arrow is clicked. Each frame,
 * Update recomputes visibility and the jump target from JojoAnimationManager's min and max x. If
 * configured, it hides the arrows while the photo album or photo camera view is open. A click
 * slides the camera's x to the stored target with an eased coroutine.
 */
using TalreLin.School.Activities.Time_MiniGame.View.Photo;
using TalreLin.School.Activities.Time_MiniGame.View;
using VALROVIA.Core.Math;
using UnityEngine;
using UnityEngine.UI;
using TalreLin.School.Activities.Time_MiniGame.StageSet.Jojo;
using TalreLin.School.Utilities;

namespace TalreLin.School.Activities.Time_MiniGame.View.Jojo
{
    public class JojoArrowManager : MonoBehaviour
    {
        [Header("Dependencies")]
        [SerializeField]
        private PhotoCameraViewManager photoCameraViewManager;

        [SerializeField]
        private PhotoMemoryAlbumViewManager photoMemoryAlbumViewManager;

        [SerializeField]
        private JojoAnimationManager jojoAnimationManager;

        [SerializeField]
        private Button leftArrow;

        [SerializeField]
        private Button rightArrow;

        [Header("Parameters")]
        [SerializeField]
        private bool hideArrowsWhenAlbumOpen = true;

        [SerializeField]
        private bool hideArrowsWhenPhotoCameraOpen = true;

        [SerializeField]
        private bool arrowJumpEnabled = true;

        [SerializeField]
        private float arrowJumpDuration = 0.5f;

        [SerializeField]
        private Ease arrowJumpEase = Ease.SineOut;

        /// <summary>
        /// Target camera x for the next click, recomputed every Update; it is 0 when neither arrow
        /// applies.
        /// </summary>
        private float jumpTargetX = 0.0f;

        public void Start()
        {
            leftArrow.onClick.AddListener(OnArrowClicked);
            rightArrow.onClick.AddListener(OnArrowClicked);
        }

        public void Update()
        {
            float min = jojoAnimationManager.GetJojoXMin();
            float max = jojoAnimationManager.GetJojoXMax();

            // float.MaxValue and float.MinValue from the getters mean no extent is available, so
            // no arrow shows. Example: camera x 0, size 5 and aspect 2 put the view edges at -10
            // and 10; a min of 12 shows the right arrow and targets max.
            bool showRight = min != float.MaxValue && min > Camera.main.transform.position.x + Camera.main.orthographicSize * Camera.main.aspect;
            bool showLeft = max != float.MinValue && max < Camera.main.transform.position.x - Camera.main.orthographicSize * Camera.main.aspect;
            if (showRight)
            {
                jumpTargetX = max;
            }
            else if (showLeft)
            {
                jumpTargetX = min;
            }
            else
            {
                jumpTargetX = 0.0f;
            }

            bool hideOnOpenAlbum = hideArrowsWhenAlbumOpen && photoMemoryAlbumViewManager.GetAlbumViewOpen();
            bool hideOnOpenCamera = hideArrowsWhenPhotoCameraOpen && photoCameraViewManager.GetPhotoCameraOpen();
            bool hideOnOpenView = hideOnOpenAlbum || hideOnOpenCamera;

            showRight = showRight && !hideOnOpenView;
            showLeft = showLeft && !hideOnOpenView;

            leftArrow.gameObject.SetActive(showLeft);
            rightArrow.gameObject.SetActive(showRight);

            // When jumping is disabled, the arrows stay visible but cannot be clicked.
            leftArrow.interactable = arrowJumpEnabled;
            rightArrow.interactable = arrowJumpEnabled;
        }

        private void OnArrowClicked()
        {
            // Restarting from the camera's current position lets a second click interrupt a pan
            // that is already running.
            StopAllCoroutines();

            Vector3 fromPosition = Camera.main.transform.position;
            Vector3 toPosition = fromPosition;
            toPosition.x = jumpTargetX;

            StartCoroutine(AnimationUtils.Move(Camera.main.transform, fromPosition, toPosition, arrowJumpDuration, arrowJumpEase, arrowJumpEase, true));
        }
    }
}
