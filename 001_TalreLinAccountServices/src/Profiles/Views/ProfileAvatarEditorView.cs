/*
 * Lets the user step forwards and backwards through a ProfileAvatarBundle, shows the current
 * avatar and writes it into the edited profile. Assigning Profile finds the profile's avatar by
 * name to set the starting index. The next and previous buttons wrap around and play a sound. Each
 * change goes through SetAvatarIndex, which raises onAvatarChange so a parent view can copy the
 * choice.
 */
using System.Linq;
using valrovia.ViewSystem;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace TalreLin.AccountServices.Profiles.Views
{
    public class ProfileAvatarEditorView : View, IProfileView
    {
        [SerializeField, Header("Dependencies")]
        private Button next;
        [SerializeField]
        private Button previous;
        [SerializeField]
        private Image avatar;

        [SerializeField]
        private ProfileViewData profile;
        [SerializeField, Inject(Optional = true)]
        private ProfileAvatarBundle avatarBundle;

        [SerializeField]
        private AudioClip switchAvatarAudioClip;

        private int avatarIndex;
        private Vector3 cameraPos;

        public ProfileViewData Profile
        {
            get => profile;
            set
            {
                profile = value;
                Refresh();
            }
        }

        public override void Start()
        {
            base.Start();
            // The position is read once here, and the switch sound is played at it even if the
            // camera moves later.
            cameraPos = Camera.main.transform.position;

            next.onClick.AddListener(OnNext);
            previous.onClick.AddListener(OnPrevious);
        }

        private void OnDestroy()
        {
            next.onClick.RemoveListener(OnNext);
            previous.onClick.RemoveListener(OnPrevious);
        }

        private void Refresh()
        {
            // This is Unity's null check on the sprite; without an avatar, the index and the image
            // stay as they were.
            if (profile.avatar)
            {
                SetAvatarIndex(avatarBundle.GetAvatarIndex(profile.avatar.name));
            }
        }

        private void OnPrevious()
        {
            int index = avatarIndex - 1;
            // Stepping back from index 0 wraps to the last avatar, for example 0 with five avatars
            // becomes 4.
            index = index < 0 ? avatarBundle.Avatars.Count() - 1 : index;
            SetAvatarIndex(index);

            AudioSource.PlayClipAtPoint(switchAvatarAudioClip, cameraPos);
        }

        public void SetAvatarIndex(int index)
        {
            avatarIndex = index;
            // Clamping keeps outside calls in range, for example 7 with five avatars becomes 4.
            avatarIndex = Mathf.Clamp(avatarIndex, 0, avatarBundle.Avatars.Count() - 1);
            avatar.sprite = avatarBundle.GetAvatarAt(avatarIndex);
            // The profile is written before listeners run, so handlers of onAvatarChange see the
            // new sprite.
            profile.avatar = avatar.sprite;
            onAvatarChange?.Invoke(this);
        }

        private void OnNext()
        {
            int index = avatarIndex + 1;
            // Stepping past the last avatar wraps to index 0.
            index = index >= avatarBundle.Avatars.Count() ? 0 : index;
            SetAvatarIndex(index);

            AudioSource.PlayClipAtPoint(switchAvatarAudioClip, cameraPos);
        }

        public event ProfileViewDelegate onAvatarChange;
    }
}
