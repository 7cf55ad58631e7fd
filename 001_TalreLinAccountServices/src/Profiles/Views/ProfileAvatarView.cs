/*
 * Shows a profile's avatar sprite. When a launch button is assigned, clicks play a short punch
 * animation and pass the profile to onLaunched listeners.
 */
using UnityEngine;
using Zenject;
using UniRx;
using UnityEngine.UI;
using DG.Tweening;
using valrovia.ViewSystem;
using System;

namespace TalreLin.AccountServices.Profiles.Views
{
    public class ProfileAvatarView : View, IProfileView
    {
        [SerializeField]
        private Image image;
        [SerializeField]
        private Button launch;
        [SerializeField, Inject(Optional = true)]
        private ProfileViewData profile;
        public ProfileViewData Profile
        {
            get
            {
                return profile;
            }
            set
            {
                profile = value;
                Refresh();
            }
        }
        public event Action<ProfileViewData> onLaunched;
        private void Refresh()
        {
            image.sprite = profile.avatar;
        }
        public override void Start()
        {
            base.Start();
            // The launch button is optional; without it, the view only displays the avatar.
            if (launch)
            {
                // AddTo ends the subscription when this component is destroyed.
                this.launch.OnClickAsObservable().Subscribe(_ => OnLaunch()).AddTo(this);
            }
            Refresh();
        }
        private void OnLaunch()
        {
            // With no listener, a click does nothing, not even the animation.
            if (onLaunched != null)
            {
                // Punches the scale by 0.4 on each axis over half a second with a vibrato of 2.
                image.transform.DOPunchScale(Vector3.one * 0.4f, 0.5f, 2);
                this.onLaunched.Invoke(profile);
            }
        }
    }
}
