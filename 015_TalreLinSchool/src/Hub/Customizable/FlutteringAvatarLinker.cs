/*
 * Acts as a profile view that passes its profile on to every child profile view and switches from
 * a default avatar to the profile's avatar, while a Flutterer2D moves that avatar around. Start
 * caches the child views and registers with the injected ProfileViewRefresher, and OnDestroy
 * unregisters, so profiles can be pushed through the Profile setter in between. Link makes each
 * Flutterer2DTarget under the root object retarget the flutterer when it activates.
 * MoveAvatarToward only enables the given element's Flutterer2DTarget, and logs an error and does
 * nothing if there is none.
 */
using TalreLin.AccountServices.Profiles.Controller;
using TalreLin.AccountServices.Profiles.Views;
using TalreLin.School.Hub.Navigation;
using System.Linq;
using UnityEngine;
using Zenject;

namespace TalreLin.School.Hub.Customizable
{
    public class FlutteringAvatarLinker : valrovia.ViewSystem.View, IProfileView
    {
        [Inject]
        private ProfileViewRefresher refresher;

        [SerializeField]
        private Flutterer2D flutterer;
        [SerializeField]
        private GameObject profileAvatar;
        [SerializeField]
        private GameObject defaultAvatar;
        [SerializeField]
        private bool useProfileAvatar;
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
                // subViews stays null until Start fills it, so setting Profile before Start throws
                // here. After Start, every child view gets the same value before this view
                // refreshes.
                foreach (var view in subViews)
                {
                    view.Profile = value;
                }

                Refresh();
            }
        }

        private IProfileView[] subViews;

        public override void Start()
        {
            base.Start();

            // GetComponentsInChildren also returns this component and, with true, inactive
            // children. Filtering out this keeps the setter from assigning to itself again in an
            // endless loop.
            subViews = this.GetComponentsInChildren<IProfileView>(true)
                .Where(v => v != this)
                .ToArray();

            refresher.Add(this);
        }

        private void OnDestroy()
        {
            refresher.Remove(this);
        }

        private void Refresh()
        {
            // The profile avatar is shown only when the option is on and the profile has an
            // avatar. Otherwise the active states of both avatars are left unchanged.
            if (useProfileAvatar && profile.avatar != null)
            {
                profileAvatar.SetActive(true);
                defaultAvatar.SetActive(false);
            }
        }

        public void SetAvatarPosition(Vector2 position, bool flutter)
        {
            flutterer.SetPosition(position, flutter);
        }

        public void Link()
        {
            // Each call adds one more handler to every target, so calling Link twice makes each
            // activation set Target twice.
            var targets = transform.root.GetComponentsInChildren<Flutterer2DTarget>();
            foreach (var target in targets)
            {
                target.OnActivate += (arg) =>
                {
                    flutterer.Target = arg;
                };
            }
        }

        public void MoveAvatarToward(RectTransform anchoredRectTransform)
        {
            if (anchoredRectTransform.GetComponent<Flutterer2DTarget>() == null)
            {
               Debug.LogError("There is no Flutterer2DTarget on this element: " + anchoredRectTransform.name);
               return;
            }

            anchoredRectTransform.GetComponent<Flutterer2DTarget>().enabled = true;
        }
    }
}
