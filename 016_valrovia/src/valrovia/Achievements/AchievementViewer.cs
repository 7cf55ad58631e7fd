/*
 * Shows a single enlarged achievement as an image, a text or an audio button, chosen by the
 * thumbnail type. Its owner fills Image, Text and ThumbnailType and listens to
 * OnAudioThumbnailRequest. The viewer itself only switches which element is visible and reports
 * audio button clicks.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using valrovia.ViewSystem;

namespace VALROVIA.Achievements
{
    public class AchievementViewer : View
    {
        [Header("Dependencies")]
        [SerializeField]
        private Image image = null;
        [SerializeField]
        private Text text = null;

        [SerializeField]
        private Button audioButton = null;

        [SerializeField]
        private AchievementThumbnailType thumbnailType = default(AchievementThumbnailType);

        /// <summary>
        /// A plain settable delegate: owners add and remove handlers with += and -=, and while it
        /// is null, clicks do nothing.
        /// </summary>
        public System.Action OnAudioThumbnailRequest { get; set; }

        public override void Start()
        {
            base.Start();
            // Runs the setter on the serialized value so the visible element matches the inspector
            // setting from the start.
            ThumbnailType = thumbnailType;
            audioButton.onClick.AddListener(OnAudioButtonClicked);
        }

        private void OnAudioButtonClicked()
        {
            OnAudioThumbnailRequest?.Invoke();
        }

        public AchievementThumbnailType ThumbnailType
        {
            get => thumbnailType;
            set
            {
                thumbnailType = value;
                // Exactly one of the three elements is active after a known type, and an unlisted
                // value leaves the current visibility untouched.
                switch (thumbnailType)
                {
                    case AchievementThumbnailType.Image:
                        image.gameObject.SetActive(true);
                        text.gameObject.SetActive(false);
                        audioButton.gameObject.SetActive(false);
                        break;
                    case AchievementThumbnailType.Text:
                        image.gameObject.SetActive(false);
                        text.gameObject.SetActive(true);
                        audioButton.gameObject.SetActive(false);
                        break;
                    case AchievementThumbnailType.Audio:
                        image.gameObject.SetActive(false);
                        text.gameObject.SetActive(false);
                        audioButton.gameObject.SetActive(true);
                        break;
                    default:
                        break;
                }
            }
        }
        public Sprite Image
        {
            get => image.sprite;
            set => image.sprite = value;
        }

        public string Text
        {
            set => text.text = value;
            get => text.text;
        }

    }
}
