/*
 * Sets up the sticker zone when the scene starts and records which desktop the player was on when
 * it is disabled. Start restores the saved desktop, then hands the pack manager the
 * completed-activity count and the stickers on screen. If that queues any packs, the packs are
 * launched with the worm setup passed along to run afterwards. With none queued, the worm becomes
 * the navigation bar's selector at once. Pressing Escape loads the hub scene in place of this one.
 */
using System;
using TalreLin.AccountServices.Utilities;
using TalreLin.School.Core;
using TalreLin.School.Core.Progression;
using TalreLin.School.Stickers.Packs;
using TalreLin.School.Stickers.Views.Sticker;
using TalreLin.School.Stickers.Views.StickerPack;
using TalreLin.Zenject.SceneContextHierarchy;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

namespace TalreLin.School.Stickers.Views
{
	public class StickerZoneLauncher : MonoBehaviour
	{
		[Header("Dependencies")]
		[Inject] private StickerPackManager stickerPackManager;
		[Inject] private StatusManager statusManager;
		[Inject] private ISceneContextLoader sceneManager;
		
		[SerializeField] private StickerWormManager stickerWormManager;
		[SerializeField] private StickerPackViewSystem stickerPackViewSystem;
		[SerializeField] private StickerViewManager stickerViewManager;
		
		[Header("Parameters")]
		[SerializeField] private int debugNbStarsAtLaunch;

		public void Start()
		{
			// A stored value of -1 leaves the desktop as it is.
			if( statusManager.Status.stickerZoneCurrentDesktop != -1 )
			{
				stickerViewManager.MultiDesktop.GoToDesktop(statusManager.Status.stickerZoneCurrentDesktop, false);
			}
			var nbStars = statusManager.Status.ActivityCompleteCount;
			
			stickerPackViewSystem.PushPacks(stickerPackManager.ObtainStickerPacksToRecollect(nbStars, stickerViewManager.Stickers));
			if( stickerPackViewSystem.GetRecollectionQueueCount() > 0)
			{
				stickerPackViewSystem.LaunchStickerPacks(InitializeWormAsNavigationBarSelector);
			}
			else
			{
				InitializeWormAsNavigationBarSelector();
			}
		}

		private void Update()
		{
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				// LoadSceneMode.Single replaces the scenes that are currently open.
				sceneManager.LoadSceneAsync("ScHubProgression", LoadSceneMode.Single, LoadSceneRelationship.Sibling, null, null);
			}
		}

		private void InitializeWormAsNavigationBarSelector()
		{
			stickerWormManager.StopFollowing(stickerViewManager.MultiDesktop.NavigationBar.GetSelectorTarget());
			stickerViewManager.MultiDesktop.NavigationBar.SetNavigationBarItemSelector(stickerWormManager.Worm);
		}

		private void OnDisable()
		{
			// Saving here is what lets Start return the player to the same desktop next time.
			statusManager.Status.stickerZoneCurrentDesktop = stickerViewManager.MultiDesktop.GetCurrentDesktopIndex();
			statusManager.SaveStatus();
		}
	}
}
