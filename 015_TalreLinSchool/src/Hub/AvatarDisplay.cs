/*
 * Places the configured avatar prefab in the hub scenery and keeps it in step with navigation.
 * Init instantiates the prefab inside avatarContainer, moves it under the scenery's avatar root at
 * a fixed resting position, and subscribes to NavigationManager.ScreenChanged.
 */
using UnityEngine;

using Zenject;

using TalreLin.School.Hub.Navigation;
using TalreLin.School.Core.Progression;

using TalreLin.School.Hub.Customizable;

namespace TalreLin.School.Hub
{
    public class AvatarDisplay : MonoBehaviour
    {
        [Inject] private HubConfig hubConfig;
        [Inject] private IInstantiator instantiator;
        [Inject] private StatusManager m_status;
        [SerializeField] RectTransform avatarContainer;
        [SerializeField] NavigationManager m_navigator;
        /// <summary>
        /// Stops after instantiation when HubConfig has no avatar prefab or the prefab lacks a
        /// FlutteringAvatarLinker. Each call adds another ScreenChanged handler, and nothing here
        /// removes one.
        /// </summary>
        public void Init(ISceneryLinker sceneryLinker)
        {

            RectTransform avatar = (null == hubConfig.avatar ? null : instantiator.InstantiatePrefab(hubConfig.avatar).AddRectransform(avatarContainer, RectTransformAnchorPosition.MiddleLeft));
            FlutteringAvatarLinker avatarLinker = (null == avatar ? null : avatar.GetComponent<FlutteringAvatarLinker>());

            Flutterer2D flutter = (null == avatar ? null : avatar.GetComponent<Flutterer2D>());

            if (avatarLinker == null)
            {
                return;
            }

            avatarLinker.Link();
            avatar.SetParent(sceneryLinker.AvatarRoot);
            // (-10, 10) is the resting position the screen-change handler below restores too;
            // change both together.
            avatarLinker.SetAvatarPosition(new Vector2(-10, 10), false);
            
            // On the main screen (the partial view of the progression line) the avatar moves toward the last opened chapter; on any other
            // screen it snaps back to the fixed resting position.
            m_navigator.ScreenChanged += ( newScreen)=>
            {
                if(newScreen == ScreenType.Main)
                {
                    avatarLinker.MoveAvatarToward(sceneryLinker.GetElement(m_status.LastOpenedChapterID));    
                }
                else
                {
                    avatarLinker.SetAvatarPosition(new Vector2(-10, 10), false);
                }
            };
        }
    }
}
