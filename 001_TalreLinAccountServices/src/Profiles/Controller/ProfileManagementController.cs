/*
 * Drives a Unity profile-management screen: it lists the profiles held by the injected sync
 * profile manager and lets the user create, edit, delete, synchronize and import them. Start wires
 * the button streams and the manager and view events, and OnDestroy removes those handlers and
 * cancels the per-profile status watchers. RefreshList orders the list items. For each online
 * profile it starts a watcher that streams synchronizer state into the item's status view, tracked
 * by profile id in a cancellation map. Edit, delete and synchronize run as async flows tied to the
 * component's destroy token, showing the spinner and dialogs while the item's action button is
 * disabled.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Cysharp.Threading.Tasks;
using Cysharp.Threading.Tasks.Linq;
using TalreLin.AccountServices.Localization;
using TalreLin.AccountServices.Profiles.Controller;
using TalreLin.AccountServices.Profiles.Synchronization.View;
using TalreLin.AccountServices.Profiles.Views;
using TalreLin.AccountServices.UserDialog;
using TalreLin.Analytics;
using TalreLin.Commands;
using VALROVIA.Glocalization;
using VALROVIA.LoginAccess;
using TalreLin.SceneFieldUtility;
using TalreLin.Transitions;
using TalreLin.Views.Spinners;
using Ralvania.CloudStorage.Models;
using Ralvania.Profiles;
using Ralvania.Profiles.Synchronization;
using Ralvania.Synchronization;
using static Ralvania.Synchronization.CloudStorageSynchronizer;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;
using UnityEngine.UI;
using VALROVIA.Backend;
using VALROVIA.Backend.UserBackend;
using Zenject;
using Debug = UnityEngine.Debug;

#nullable enable

namespace TalreLin.AccountServices.Profiles.Controller
{
	public class ProfileManagementController : MonoBehaviour
	{
		/// <summary>
		/// Minimum seconds the spinner stays up after a delete, so a fast removal does not just
		/// flash it; checked against a stopwatch in the delete flow's finally block.
		/// </summary>
		private const float MinSyncSpinTime = 0.5f;

		[SerializeField, InjectOptional]
		private Settings?                      settings;
		[Inject]
		private ILoginAccessController?        loginAccess;
		[Inject]
		private IUserDialogManager?            userDialog;
		[Inject]
		private LocaleManager?                 localeManager;
		[Inject]
		private ISyncProfileManager?           profileManager;
		[Inject]
		private ISynchronizerManager<IProfile> profileSynchronizerManager = null!;
		[Inject]
		private ProfileAvatarBundle?           profileAvatarBundle;
		[Inject]
		private IAnalytics?                    analytics;
		[Inject]
		private SpinnerView?                   spinner;
		[SerializeField, InjectOptional]
		private ScriptableSceneTransitioner?   transitioner;
		[SerializeField]
		private ProfileImportController?       importController;
		[SerializeField]
		private Button?                        backButton;
		[SerializeField]
		private Button?                        createProfileButton;
		[SerializeField]
		private ProfileListView?               profileList;
		[SerializeField]
		private ProfileEditorView?             creatorView;
		[SerializeField]
		private ProfileEditorView?             editorView;
		[SerializeField]
		private AudioClip?                     removeProfileAudioClip;

		/// <summary>
		/// Maps a profile id to the token source of its running status watcher. CancelRefreshStatus
		/// sets an entry to null rather than removing it, so ids stay as keys until
		/// CancelSynchronizations clears the whole map.
		/// </summary>
		private readonly Dictionary<string, CancellationTokenSource?> profileCancellationMap = new();

		/// <summary>
		/// Captured from the main camera in Start and used as the point where the removal sound
		/// plays.
		/// </summary>
		private Vector3 cameraPosition;

		#region Localization
		private static string Yes => Localize("TalreLin.Yes");
		private static string No => Localize("TalreLin.No");
		private static string DeleteWarn_Title => Localize("TalreLin.Profiles.Delete.Warn.Title");
		private static string SomethingWrong => Localize("TalreLin.Dialog.SomethingWrong.Message");
		private static string NoConnection => Localize("TalreLin.Dialog.NoConnexion.Message");
		private static string Edit => Localize("TalreLin.Profiles.Edit.Title");
		private static string Ok => Localize("TalreLin.Ok");


		/// <summary>
		/// Passes the profile name to the localization manager as a format argument of the warning
		/// text.
		/// </summary>
		private static string DeleteNonSyncWarning(string name) =>
			LegacyLocalizationManager.Get("TalreLin.Profiles.Delete.Warn.DeleteNonSync", name);

		private static string DeleteAnyways => Localize("TalreLin.Profiles.Delete.Warn.DeleteAnyways");

		private static string DeleteWarn_Message(string profileName) =>
			LegacyLocalizationManager.Get("TalreLin.Profiles.Delete.Warn.Message", profileName);

		private static string LocalGroup => Localize("TalreLin.Profiles.LocalClassLabel");

		private static string Localize(string key) => LegacyLocalizationManager.Get(key);
		#endregion

		private void Start() {
			// The create button is shown only when the serialized settings enable local profiles.
			createProfileButton!.gameObject.SetActive(settings!.localProfilesEnabled);
			RefreshList();

			// UniRx Throttle emits a click only after 250 ms pass with no further click, so a
			// burst of clicks triggers a single action.
			backButton!.OnClickAsObservable().Throttle(TimeSpan.FromMilliseconds(250)).Subscribe(_ => OnBackButtonClicked()).AddTo(this);
			createProfileButton!.OnClickAsObservable().Throttle(TimeSpan.FromMilliseconds(250)).Subscribe(_ => OnProfileCreationRequest()).AddTo(this);

			profileList!.onProfileAction += OnProfileAction;
			importController!.onProfileImport += OnProfileImport;
			loginAccess!.OnCurrentUserChanged += OnCurrentUserChanged;
			profileManager!.onUpdated += OnProfileRefreshed;

			// Camera.main must exist when Start runs; only its position at this moment is kept.
			cameraPosition = Camera.main!.transform.position;
		}

		private void OnDestroy() {
			profileList!.onProfileAction -= OnProfileAction;
			importController!.onProfileImport -= OnProfileImport;
			// Removing a handler that was never added has no effect, so this line also works when
			// no creation was ever opened.
			creatorView!.onValidate -= OnProfileCreationValidate;
			loginAccess!.OnCurrentUserChanged -= OnCurrentUserChanged;
			profileManager!.onUpdated -= OnProfileRefreshed;
			CancelSynchronizations();
		}

		/// <summary>
		/// Items are matched by their GameObject name against the profile id. The rebuilt view data
		/// keeps the item's current Interactable value.
		/// </summary>
		private void OnProfileRefreshed(IProfile profile) {
			var profileItems = profileList!.ProfileItems;
			foreach(var item in profileItems) {
				if(item.name == profile.Id) {
					item.Profile = profile.ToViewData(profileAvatarBundle!, item.Interactable);
				}
			}
		}

		/// <summary>
		/// Cancels and disposes every tracked watcher; null entries left by CancelRefreshStatus are
		/// skipped by the null-conditional calls.
		/// </summary>
		private void CancelSynchronizations() {
			foreach(var tokenPair in profileCancellationMap) {
				tokenPair.Value?.Cancel();
				tokenPair.Value?.Dispose();
			}

			profileCancellationMap.Clear();
		}

		private void Update() {
			if(Input.GetKeyDown(KeyCode.Escape)) {
				OnEscape();
			}
		}

		/// <summary>
		/// Escape closes the topmost layer. It does nothing while a dialog request is pending,
		/// otherwise it hides the creator, then the editor, and leaves the scene only when no
		/// import is running.
		/// </summary>
		private void OnEscape() {
			if(userDialog!.RequestCount > 0)
				return;

			if(creatorView!.Visible) {
				creatorView.SetVisible(false);
				return;
			}

			if(editorView!.Visible) {
				editorView.SetVisible(false);
				return;
			}

			if(!importController!.Importing) {
				OnBackButtonClicked();
			}
		}

		private void OnCurrentUserChanged(IUserInfo? currentUser) {
			RefreshList();
		}

		private void OnBackButtonClicked() {
			// The transition's cancellation token is not used; the callback only loads the
			// MainMenu scene.
			transitioner!.Transition(async token => {
				await SceneManager.LoadSceneAsync("MainMenu").ToUniTask();
			});
		}

		private void OnProfileImport() {
			analytics!.LogEvent("Import Profile");
			RefreshList();
		}

		private void OnProfileCreationRequest() {
			// Assigning default clears the creator's fields. Both handlers are added on every open
			// and removed by either cancel or validate, so they do not pile up across openings.
			creatorView!.Profile = default;
			creatorView.SetVisible(true);
			creatorView.onValidate += OnProfileCreationValidate;
			creatorView.onClose += OnProfileCreationCancel;
		}

		private void OnProfileCreationCancel(IProfileView view) {
			creatorView!.onValidate -= OnProfileCreationValidate;
			creatorView.onClose -= OnProfileCreationCancel;
		}

		private void OnProfileCreationValidate(IProfileView view) {
			creatorView!.onValidate -= OnProfileCreationValidate;
			creatorView.onClose -= OnProfileCreationCancel;
			creatorView.SetVisible(false);
			var profileData = view.Profile;

			// The new profile gets a fresh GUID as its id, the chosen avatar's name, the current
			// UI locale and the local group. The editor must supply a non-null avatar.
			var profile = new Profile {
				Id = Guid.NewGuid().ToString(),
				Nickname = profileData.name,
			};
			profile.SetAvatar(profileData.avatar!.name);
			profile.SetCulture(localeManager!.CurrentLocaleUI);
			profile.AddLocalGroup();

			profileManager!.Add(profile);
			RefreshList();
		}

		private void OnProfileAction(ProfileListItemView profileItemView, string action) {
			// Starts the async flow without awaiting it, so the event handler returns at once.
			PerformProfileAction(profileItemView, action);
		}

		/// <summary>
		/// The action string selects the flow, and any other string does nothing. The domain
		/// profile is looked up by the id stored in the item's view data.
		/// </summary>
		private async UniTask PerformProfileAction(ProfileListItemView profileItemView, string action) {
			var profileData          = profileItemView.Profile;
			var actionView           = profileItemView.GetAction(action);
			var profile              = profileManager!.Get(profileData.id);
			switch(action) {
				case "edit": {
					// The completion source is resolved by the editor's validate event and
					// cancelled by its close event or by destruction. The original nickname and
					// avatar are kept so a failure can roll them back.
					var cancelOnDestroyToken = this.GetCancellationTokenOnDestroy();
					var task                 = new UniTaskCompletionSource<ProfileViewData>();
					var nickname             = profile!.Nickname;
					var avatarName           = profile.GetAvatar();

					// The registration is disposed when the case scope ends, so a later
					// destruction no longer touches this completion source.
					using var registration = cancelOnDestroyToken.Register(() => task.TrySetCanceled(cancelOnDestroyToken));

					// Each local handler detaches both editor events, so whichever fires first
					// stops the other from completing the source again.
					void UnsubscribeEditor() {
						editorView!.onValidate -= OnEditValidate;
						editorView.onClose -= OnEditCancel;
					}

					void OnEditCancel(IProfileView profileView) {
						UnsubscribeEditor();
						task.TrySetCanceled();
					}

					void OnEditValidate(IProfileView profileView) {
						UnsubscribeEditor();
						task.TrySetResult(profileView.Profile);
					}

					try {
						actionView!.Enabled   = false;
						editorView!.Profile   = profileData;
						editorView.SetVisible(true);
						editorView.Waiting    = false;
						editorView.onValidate += OnEditValidate;
						editorView.onClose    += OnEditCancel;
						editorView.NameInputEnabled = true;
						// A cancelled source throws OperationCanceledException here, which sends
						// control into the catch block with no changes made.
						var editorData = await task.Task;
						editorView.Waiting = true;
						editorView.SetVisible(false);
						spinner!.SetVisible(true);
						profile.Nickname = editorData.name;
						profile.SetAvatar(editorData.avatar!.name);
						// Awaits the synchronized update; only when it succeeds does the list item
						// take the edited data.
						await profileManager!.SynchronizedUpdate(profile, cancelOnDestroyToken);
						profileList!.GetProfileItem(editorData.id)!.Profile = editorData;
					}
					catch(Exception exception) {
						editorView!.SetVisible(false);
						spinner!.SetVisible(false);
						if(exception is ProfileSynchronizationException) {
							var isInnerNetworkException = IsInnerNetwork(exception);
							// Display error
							await TalreLin.AccountServices.UserDialog.Choice.UserChoiceDialogExtension.
							       RequestChoice(userDialog!, Edit, isInnerNetworkException ? NoConnection : SomethingWrong, Ok)
							      .ToUniTask(false, cancelOnDestroyToken).SuppressCancellationThrow();
						}
						else if(exception is OperationCanceledException) {
							Debug.Log("Edit cancelled");
						}

						profile.SetAvatar(avatarName);
						profile.Nickname = nickname;
						profileManager!.Update(profile);
					} finally {
						actionView!.Enabled = true;
						editorView!.SetVisible(false);
						spinner!.SetVisible(false);
					}

					break;
				}

				case "delete": {
					// Delay holds back the dialog's emitted answer by 0.3 s before the flow
					// continues. If the component is destroyed first, canceled is true and nothing
					// is removed.
					var delayedChoice = TalreLin.AccountServices.UserDialog.Choice.UserChoiceDialogExtension.
					   RequestChoice(userDialog!, DeleteWarn_Title, DeleteWarn_Message(profileData.FullName), Yes, No)
					  .Delay(TimeSpan.FromSeconds(0.3f));
					var (canceled, choice) = await delayedChoice.ToUniTask(false, this.GetCancellationTokenOnDestroy()).SuppressCancellationThrow();
					if(!canceled && choice) {
						// Remove
						actionView!.Enabled = false;
						// Started before the removal so the finally block can hold the spinner for
						// at least MinSyncSpinTime.
						var stopwatch       = Stopwatch.StartNew();
						var profileToRemove = profileManager!.Get(profileData.id);
						try {
							spinner!.SetVisible(true);
							await profileManager.SynchronizedRemove(profileToRemove, this.GetCancellationTokenOnDestroy());
							CancelRefreshStatus(profileData.id);
							profileList!.RemoveProfileItem(profileData.id);
							AudioSource.PlayClipAtPoint(removeProfileAudioClip, cameraPosition);
							Debug.Log($"===> deleted profile {profileToRemove} from menu");
							// If no profile is current after the removal and others remain, the
							// first profile the manager enumerates becomes current.
							if(profileManager.Current == null && profileManager.Any()) {
								profileManager.Current = profileManager.ElementAt(0);
							}
						}
						catch(ProfileSynchronizationException) {
							spinner!.SetVisible(false);
							var (deleteCanceled, deleteAnyways) = await TalreLin.AccountServices.UserDialog.Choice.UserChoiceDialogExtension.
							       RequestChoice(userDialog!, DeleteWarn_Title, DeleteNonSyncWarning(profile!.Nickname), DeleteAnyways, No)
							      .ToUniTask(false, this.GetCancellationTokenOnDestroy()).SuppressCancellationThrow();
							if(!deleteCanceled && deleteAnyways) {
								profileManager!.Remove(profileManager.Get(profileData.id));
								profileList!.RemoveProfileItem(profileData.id);
								Debug.Log($"===> deleted profile {profileToRemove} from menu even if not synchronized");
								CancelRefreshStatus(profileData.id);
								AudioSource.PlayClipAtPoint(removeProfileAudioClip, cameraPosition);
								if(profileManager.Current == null && profileManager.Any()) {
									profileManager.Current = profileManager.ElementAt(0);
								}
							}
						} finally {
							if(actionView != null) {
								actionView.Enabled = true;
							}

							// Example: if the removal ends after 0.2 s, the spinner stays until
							// 0.5 s; if it took 0.8 s, it hides at once.
							await UniTask.WaitWhile(() => stopwatch.Elapsed.TotalSeconds < MinSyncSpinTime);
							spinner!.SetVisible(false);
							// The profile count may have dropped, so the create and import
							// controls are re-enabled when below capacity.
							RefreshCapacity();
						}
					}

					break;
				}

				case "synchronize": {
					try {
						actionView!.Enabled = false;
						var cancelOnDestroyToken = this.GetCancellationTokenOnDestroy();
						// Only ProfileSynchronizationException is caught here. On success the
						// profile is saved and its item rebuilt, keeping the item's previous
						// interactable flag.
						await profileManager!.Synchronize(profileManager.Get(profileData.id), cancelOnDestroyToken);
						profileManager.Update(profile!);
						profileItemView.Profile = profile!.ToViewData(profileAvatarBundle!, profileData.interactable);
					}
					catch(ProfileSynchronizationException exception) {
						Debug.Log("Problem while synchronizing a profile from menu: " + exception.Message);
					} finally {
						actionView!.Enabled = true;
					}

					break;
				}
			}
		}

		private void RefreshList() {
			var index   = 0;
			// OrderBy is stable, so the second sort ranks by each profile's alphabetically first
			// group name and ties keep nickname order; profiles with no group sort by an empty
			// string and come first. Example: Zed in group A, Amy in none and Bob in group A give
			// Amy, Bob, Zed.
			var profiles = profileManager!.OrderBy(p => p.Nickname).OrderBy(p => p.GetGroupViewDatas().Any() ? p.GetGroupViewDatas().OrderBy(g => g.name).First().name : string.Empty);

			foreach(var profile in profiles) {
				// Existing items are reused, so their state persists across refreshes, and only
				// new profiles get a created item.
				var profileItemView = profileList!.ContainsProfileItem(profile.Id)
					? profileList.GetProfileItem(profile.Id)
					: profileList.CreateProfileItem(profile.ToViewData(profileAvatarBundle!, true));

				if(profile.IsOnline()) {
					RefreshSynchronizationStatus(profile, profileItemView!);
				} else {
					profileItemView!.GetAction("synchronize")!.gameObject.SetActive(false);
				}
				// The sibling index sets the on-screen order to match the sorted sequence.
				profileItemView!.transform.SetSiblingIndex(index);
				index++;
			}

			RefreshCapacity();
		}

		private void RefreshCapacity() {
			// Example: a capacity of 5 holding 5 profiles disables both profile creation and
			// import.
			var profileLimitReached = profileManager!.Count >= profileManager.Capacity;
			createProfileButton!.interactable = !profileLimitReached;
			importController!.enabled         = !profileLimitReached;
		}

		/// <summary>
		/// Walks the inner-exception chain only; the outer exception's own type is never tested.
		/// </summary>
		private bool IsInnerNetwork(Exception e) {
			while(e.InnerException != null) {
				if(e.InnerException is BackendNetworkException or CloudStorageNetworkException)
					return true;
				e = e.InnerException;
			}
			return false;
		}
		
		/// <summary>
		/// Cancels and disposes the watcher for this id, then keeps the key with a null value.
		/// </summary>
		private void CancelRefreshStatus(string id) {
			if(profileCancellationMap.TryGetValue(id, out var current)) {
				current?.Cancel();
				current?.Dispose();
				profileCancellationMap[id] = null;
			}
		}
		
		/// <summary>
		/// Cancelling the previous watcher first means repeated refreshes never leave two watchers
		/// on one item. The new source is linked to the destroy token, so destruction also ends the
		/// stream.
		/// </summary>
		private async UniTask RefreshSynchronizationStatus(IProfile profile, ProfileListItemView itemView) {
			CancelRefreshStatus(profile.Id);
			var cancellation = profileCancellationMap[profile.Id] = CancellationTokenSource.CreateLinkedTokenSource(this.GetCancellationTokenOnDestroy());
			var syncStatusView = itemView.GetComponentInChildren<ISynchronizationStatusView>();
			var synchronizer = profileSynchronizerManager.Get(profile);
			// Shows the current state at once, before the stream reports any change.
			syncStatusView.State = synchronizer.State;
			await synchronizer.StateStream.ForEachAwaitAsync(async state => {
				// Drops states that arrive after cancellation so a stopped watcher cannot
				// overwrite the view.
				if(cancellation.IsCancellationRequested) {
					return;
				}

				syncStatusView.State = state;
			}, cancellation.Token);
		}

		/// <summary>
		/// Serialized per scene or injected; localProfilesEnabled decides in Start whether the
		/// create button is shown.
		/// </summary>
		[Serializable]
		public class Settings
		{
			public bool localProfilesEnabled;
		}
	}
}
