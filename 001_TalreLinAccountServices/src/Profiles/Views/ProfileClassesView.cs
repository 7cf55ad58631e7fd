/*
 * Builds a scrolling list with one GroupView for each entry in the profile's groups, sizes the
 * content to fit and sets the scrollbar's step count. A Profile assigned before Start is only
 * stored. Start marks the view ready and does the first build, and any later assignment rebuilds
 * the list at once.
 */
using System;
using valrovia.ViewSystem;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using TalreLin.AccountServices.StatusMenu.Views;

namespace TalreLin.AccountServices.Profiles.Views
{
    public class ProfileClassesView : View, IProfileView
    {
        [SerializeField, Inject(Optional = true)]
        private ProfileViewData profileViewData;

        [SerializeField]
        private RectTransform viewport;
        [SerializeField]
        private RectTransform content;
        [SerializeField]
        private GroupView prefab;

        [SerializeField]
        private Scrollbar scrollbar;

        private bool isAvailable = false;

        [SerializeField]
        private VerticalLayoutGroup layout;

        public ProfileViewData Profile
        {
            get => profileViewData;
            set
            {
                profileViewData = value;
                if (isAvailable)
                {
                    Refresh();
                }
            }
        }

        public override void Start()
        {
            base.Start();
            isAvailable = true;
            Refresh();
        }

        private void Refresh()
        {
            // Unity defers Destroy to the end of the frame, so the old children still exist while
            // the new ones are added.
            foreach (Transform t in content)
            {
                Destroy(t.gameObject);
            }

            float size = layout.padding.bottom + layout.padding.top;
            float itemSpacing = prefab.RectTransform.sizeDelta.y + layout.spacing;

            // The height is the padding plus count × (item height + spacing); for example, padding
            // 20, item 50, spacing 10 and five groups give 20 + 5 × 60 = 320.
            content.sizeDelta = new Vector2(content.sizeDelta.x, size + itemSpacing * profileViewData.groups.Count);
            // With a viewport 200 high and the same numbers, this gives round(5 − 180 / 70) =
            // round(2.43) = 2 steps.
            scrollbar.numberOfSteps = (int)Math.Round(profileViewData.groups.Count - ((viewport.sizeDelta.y - size) / (itemSpacing + layout.spacing)));

            foreach (ProfileViewData.Group groupData in profileViewData.groups)
            {
                GroupView group = Instantiate(prefab, content);
                group.gameObject.SetActive(true);
                group.Refresh(groupData);
            }
        }
    }
}
