/*
 * Displays one achievement as a menu entry. A check button's sprite and a border show whether it
 * is accomplished. A thumbnail shows text, an image or an audio button depending on the thumbnail
 * type, and two buttons request a zoom. It holds no achievement logic: button clicks only become
 * callbacks carrying this view, which the owner assigns through the request properties. Setters
 * update the UI at once, and Start reapplies the serialized accomplished flag after wiring the
 * listeners.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using valrovia.ViewSystem;

namespace VALROVIA.Achievements
{
    public class AchievementView : View, IAchievementView
    {

        //Events
        private Action<IAchievementView> onAchievementRequest;
        private Action<IAchievementView> onZoomRequest;
        private Action<IAchievementView> onAudioThumbnailRequest;


        [Header("Parameters")]
        [SerializeField]
        private bool accomplished = false;
        [SerializeField]
        private AchievementThumbnailType thumbnailType = default(AchievementThumbnailType);
        [SerializeField]
        private Sprite checkButton_AccomplishedSprite = null;
        /// <summary>
        /// Not serialized: Awake fills it with the sprite the check button starts with, which then
        /// serves as the not-accomplished look.
        /// </summary>
        private Sprite checkButton_NotAccomplishedSprite = null;

        [Header("Look&Feel")]
        [SerializeField]
        private Image accomplishedBorder = null;
        
        [Header("Thumbnail")]
        [SerializeField]
        private Transform thumbnailContainer = null;
        [SerializeField]
        private Image imageThumbnail = null;
        [SerializeField]
        private Text textThumbnail = null;
        [SerializeField]
        private Button audioThumbnail = null;

        [Header("Interaction")]
        [SerializeField]
        private Button checkButton = null;
        [SerializeField]
        private Button zoomButton = null;
        [SerializeField]
        private Button zoomThumbnailButton = null;

        /// <summary>
        /// Any assignment, even of the same value, swaps the check button's sprite and toggles the
        /// border, so it also reapplies the look.
        /// </summary>
        public bool Accomplished
        {
            get => accomplished;
            set
            {
                accomplished = value;
                if (accomplished)
                {
                    // GetComponentInChildren returns the first Image on the button's own
                    // GameObject or below it, so the button's own Image is changed if it has one.
                    checkButton.GetComponentInChildren<Image>().sprite = checkButton_AccomplishedSprite;
                }
                else
                {
                    checkButton.GetComponentInChildren<Image>().sprite = checkButton_NotAccomplishedSprite;
                }
                
                accomplishedBorder.enabled = accomplished;   
            }
        }

        /// <summary>
        /// Each assignment calls RefreshThumbnail, so thumbnail visibility follows every change.
        /// </summary>
        public AchievementThumbnailType ThumbnailType
        {
            get => thumbnailType;
            set
            {
                thumbnailType = value;
                RefreshThumbnail();
            }
        }

        /// <summary>
        /// Label writes to the text thumbnail even while another thumbnail type hides it.
        /// </summary>
        public string Label
        {
            get => textThumbnail.text;
            set => textThumbnail.text = value;
        }

        public Sprite Image
        {
            get => imageThumbnail.sprite;
            set => imageThumbnail.sprite = value;
        }

        /// <summary>
        /// These are settable delegate properties rather than events, so the owner's += reads,
        /// combines and writes back the delegate, and a plain assignment replaces all handlers.
        /// </summary>
        public Action<IAchievementView> OnEvaluationRequest
        {
            get => onAchievementRequest;
            set => onAchievementRequest = value;
        }
        public Action<IAchievementView> OnZoomRequest
        {
            get => onZoomRequest;
            set => onZoomRequest = value;
        }

        public Action<IAchievementView> OnAudioThumbnailRequest { get => onAudioThumbnailRequest; set => onAudioThumbnailRequest = value; }

        private void Awake()
        {
            // Captured before any Accomplished assignment can replace the button's sprite.
            checkButton_NotAccomplishedSprite = checkButton.GetComponentInChildren<Image>().sprite;
        }

        public override void Start()
        {
            base.Start();
            checkButton.onClick.AddListener(OnAchievementRequested);
            zoomButton.onClick.AddListener(OnZoomRequested);
            // Both zoom buttons raise the same zoom callback.
            zoomThumbnailButton.onClick.AddListener(OnZoomRequested);
            audioThumbnail.onClick.AddListener(OnAudioThumbnailRequested);

            // Reapplies the serialized flag so the sprite and border match it; thumbnail
            // visibility is not set here and follows ThumbnailType assignments or a
            // RefreshThumbnail call.
            RefreshAccomplished();
        }
        public void RefreshThumbnail()
        {
            switch (thumbnailType)
            {
                case AchievementThumbnailType.Text:
                    textThumbnail.gameObject.SetActive(true);
                    imageThumbnail.gameObject.SetActive(false);
                    audioThumbnail.gameObject.SetActive(false);
                    break;
                case AchievementThumbnailType.Image:
                    textThumbnail.gameObject.SetActive(false);
                    imageThumbnail.gameObject.SetActive(true);
                    audioThumbnail.gameObject.SetActive(false);
                    break;
                case AchievementThumbnailType.Audio:
                    textThumbnail.gameObject.SetActive(false);
                    imageThumbnail.gameObject.SetActive(false);
                    audioThumbnail.gameObject.SetActive(true);
                    break;
                // An unlisted value leaves the current visibility unchanged.
                default:
                    break;
            }
        }

        private void RefreshAccomplished()
        {
            Accomplished = accomplished;
        }
        private void OnZoomRequested()
        {
            onZoomRequest?.Invoke(this);
        }

        private void OnAchievementRequested()
        {
            onAchievementRequest?.Invoke(this);
        }
        private void OnAudioThumbnailRequested()
        {
            onAudioThumbnailRequest?.Invoke(this);
        }
    }
}
