/*
 * Runs a profile import flow: a throttled button click opens the import view, fetches group
 * listings from the backend and shows one entry per distinct profile. The user's selection then
 * becomes synchronized profile adds. One cancellation source is shared by the fetch and the
 * import. It is cancelled when a new fetch starts, when the view is hidden and when the component
 * is destroyed. Importing stays true from launch until SetDown finishes a frame after teardown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using TalreLin.AccountServices.Localization;
using TalreLin.AccountServices.Profiles.Views;
using UnityEngine;
using Zenject;
using UnityEngine.UI;
using UnityEngine.Events;
using TalreLin.Analytics;
using TalreLin.AccountServices.Profiles;
using Ralvania.Profiles.Synchronization;
using TalreLin.AccountServices.Analytics;
using Ralvania.CloudStorage.Models;
using valrovia.ViewSystem;
using Cysharp.Threading.Tasks;
using VALROVIA.Glocalization;
using VALROVIA.Backend;
using VALROVIA.Backend.UserBackend;
using TalreLin.AccountServices.UserDialog;
using TalreLin.AccountServices.UserDialog.Choice;
using TalreLin.Views.Spinners;
using UniRx;
using Cysharp.Threading.Tasks.Linq;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

namespace TalreLin.AccountServices.Profiles.Controller
{
	public class ProfileImportController : MonoBehaviour
	{
		[Inject]
		private IGroupService groupService;

		[Inject]
		private IUserDialogManager userDialog;

		[Inject]
		private ISyncProfileManager profileManager;

		[Inject]
		private LocaleManager localeManager;

		[Inject]
		private SpinnerView spinnerView;

		/// <summary>
		/// Optional injection falls back to the serialized reference, and Import calls
		/// GetRandomAvatar on it for each new profile, so it must be set before importing.
		/// </summary>
		[Inject(Optional = true), SerializeField]
		private ProfileAvatarBundle profileAvatarBundle;

		[SerializeField]
		private Button importLaunchButton;

		[SerializeField]
		private ProfileImportView importView;

		/// <summary>
		/// Set in the Inspector while the view is visible, this triggers one refresh on the next
		/// Update, which then clears it.
		/// </summary>
		[SerializeField, Header("Debug")]
		private bool refresh;

		/// <summary>
		/// GetGroups and Import each replace this source, and it becomes null after the view is
		/// hidden.
		/// </summary>
		private CancellationTokenSource cancellation;

		/// <summary>
		/// Raised at the end of every Import, whether or not each add succeeded.
		/// </summary>
		public event Action onProfileImport;

		private string Localize(string key) => LegacyLocalizationManager.Get(key);
		private string Ok => Localize("TalreLin.Ok");
		private string Cancel => Localize("TalreLin.Cancel");
		private string ImportButton => Localize("TalreLin.Profiles.ImportButton");
		private string NoConnexion_Message => Localize("TalreLin.Dialog.NoConnexion.Message");
		private string SomethingWrong_Message => Localize("TalreLin.Dialog.SomethingWrong.Message");
		/// <summary>
		/// OnEscape closes the view only while this is true.
		/// </summary>
		public bool Importing { get; private set; }

		public void Start()
		{
			// Get all import launch button click then launch Import View.
			importLaunchButton.OnClickAsObservable()
				.Throttle(System.TimeSpan.FromMilliseconds(100))
				.Subscribe(_ => OnProfileImportLaunchClicked())
				.AddTo(this);
		}

		private void OnDestroy()
		{
			cancellation?.Cancel();
			cancellation?.Dispose();
			// Removing handlers that were never attached, when no launch happened, has no effect.
			importView.onProfileImport -= OnProfileImport;
			importView.OnVisibleChange -= OnImportViewVisibleChange;

			importLaunchButton.onClick.RemoveAllListeners();
		}

		private void OnEnable()
		{
			importLaunchButton.interactable = true;
		}

		private void OnDisable()
		{
			// Unity's null check covers a button already destroyed during teardown.
			if (importLaunchButton)
			{
				importLaunchButton.interactable = false;
			}
		}

		private void Update()
		{
			// OnApplicationPause sets refresh when the app resumes; it can also be set by hand.
			if (refresh && importView.Visible)
			{
				refresh = false;
				RefreshGroups();
			}

			if (Input.GetKeyDown(KeyCode.Escape))
			{
				OnEscape();
			}
		}

		private void OnEscape()
		{
			// An open dialog takes the Escape press, so the import view stays open.
			if (userDialog.RequestCount > 0)
			{
				return;
			}

			if (Importing)
			{
				SetDown();
			}
		}

		private void OnApplicationPause(bool pauseStatus)
		{
			// Resuming while the view is open schedules a refetch, which Update performs, so the
			// listing is current.
			if (!pauseStatus && importView.Visible)
			{
				refresh = true;
			}
		}

		private void RefreshGroups()
		{
			importView.Clear();
			importView.ViewState = ProfileImportView.State.Waiting;
			GetGroups();
		}

		private void OnProfileImportLaunchClicked()
		{
			// Fire-and-forget; GetGroups catches its own exceptions.
			LaunchImportView().Forget();
		}

		private async UniTask LaunchImportView()
		{
			Importing = true;
			importView.SetVisible(true);
			// SetDown removes these handlers; launching again without it would attach them twice.
			importView.OnVisibleChange += OnImportViewVisibleChange;
			importView.onProfileImport += OnProfileImport;
			GetGroups();
		}

		/// <summary>
		/// Every call replaces the cancellation source, so a refresh cancels any earlier fetch
		/// still in flight; that cancelled fetch leaves the view open. Any other failure closes the
		/// view before the user is warned.
		/// </summary>
		private async UniTask GetGroups()
		{
			cancellation?.Cancel();
			cancellation?.Dispose();
			cancellation = new CancellationTokenSource();

			try
			{
				importView.ViewState = ProfileImportView.State.Waiting;
				IEnumerable<GroupInfo> groups =
					await groupService.GetGroupsInfo(cancellation.Token);
				importView.ViewState = ProfileImportView.State.Ready;
				Dictionary<string, ProfileViewData> profileById = new Dictionary<string, ProfileViewData>();

				foreach (GroupInfo group in groups)
				{
					foreach (var profile in group.Profiles)
					{
						// Profiles in several groups collapse into one entry whose groups list
						// grows, e.g. profile "a" in groups X and Y gives one entry with two
						// groups.
						if (!profileById.TryGetValue(profile.Id, out ProfileViewData profileViewData))
						{
							// Profiles that profileManager already holds appear pre-selected and
							// locked.
							profileById.Add(profile.Id, new ProfileViewData
							{
								id = profile.Id,
								name = profile.UserName,
								selected = profileManager.Get(profile.Id) != null,
								interactable = profileManager.Get(profile.Id) == null,
								groups = new List<ProfileViewData.Group>
								{
									new ProfileViewData.Group
									{
										id = group.Name,
										code = group.Code,
										name = group.Name
									}
								}
							});
							continue;
						}

						profileViewData.groups.Add(new ProfileViewData.Group
						{
							id = group.Name,
							code = group.Code,
							name = group.Name
						});
					}
				}

				// Entries are sorted by user name before display.
				importView.Populate(profileById.Values.OrderBy(p => p.name));
			}
			catch (Exception exception)
			{
				if (!(exception is OperationCanceledException))
				{
					SetDown();
				}
				if (exception is BackendNetworkException)
				{
					userDialog.RequestChoice(
						title: ImportButton,
						message: NoConnexion_Message,
						choicesA: Ok
					)
					.Subscribe().AddTo(this);
				}
				else if(exception is BackendException)
				{
					userDialog.RequestChoice(
						title: ImportButton,
						message: SomethingWrong_Message,
						choicesA: Ok
					)
					.Subscribe().AddTo(this);
				}
				else if (exception is OperationCanceledException)
				{
					Debug.Log("The import operation was cancelled");
				}
				else
				{
					Debug.LogException(new Exception("Unexpected exception", exception));
				}
			}
			finally
			{
				// Runs even after cancellation or failure, leaving the view in the Ready state.
				importView.ViewState = ProfileImportView.State.Ready;
			}
		}


		/// <summary>
		/// Importing is cleared only after the end of the frame, so it stays true for the rest of
		/// the current frame.
		/// </summary>
		private async UniTask SetDown(bool setVisible = true)
		{
			importView.onProfileImport -= OnProfileImport;
			importView.OnVisibleChange -= OnImportViewVisibleChange;
			importView.Clear();

			// OnImportViewVisibleChange passes false because the view is already hidden.
			if (setVisible)
			{
				importView.SetVisible(false);
			}

			await UniTask.WaitForEndOfFrame();
			Importing = false;
		}
	
		private void OnImportViewVisibleChange(IView view)
		{
			// Only a hide matters; it cancels pending work and tears down without hiding the view
			// again.
			if (view.Visible) return;

			cancellation?.Cancel();
			cancellation?.Dispose();
			cancellation = null;

			SetDown(false);
		}

		private void OnProfileImport(IEnumerable<ProfileViewData> profiles)
		{
			Import(profiles);
		}

		private async UniTask Import(IEnumerable<ProfileViewData> profiles)
		{
			// A fresh source for the adds; SetDown removes the hide handler before hiding the
			// view, so closing the view here does not cancel this source.
			cancellation?.Cancel();
			cancellation = new CancellationTokenSource();

			SetDown();

			Stopwatch watch = Stopwatch.StartNew();
			try
			{
				spinnerView.SetVisible(true, this);
				foreach (ProfileViewData profile in profiles)
				{
					// Profiles already present are skipped, including the locked pre-selected
					// ones.
					if (!profileManager.ContainsProfile(profile.id))
					{
						Ralvania.Profiles.Profile p = new Ralvania.Profiles.Profile()
						{
							Id = profile.id,
							Nickname = profile.name
						};
						// Each new profile gets a random avatar and the current UI culture.
						p.SetAvatar(profileAvatarBundle.GetRandomAvatar().name);
						p.SetCulture(localeManager.CurrentLocaleUI);

						try
						{
							importView.ViewState = ProfileImportView.State.Waiting;
							await profileManager.SynchronizedAdd(p, cancellation.Token);
						}
						catch (Exception exception)
						{
							// Cloud storage network failures aren't logged, but every failure
							// shows the no-connection dialog before the loop moves on to the next
							// profile.
							if(!(exception.InnerException is CloudStorageNetworkException))
							{
								Debug.LogException(exception);
							}
							spinnerView.SetVisible(false, this);
							// Waits until the dialog is answered or the component is destroyed;
							// the cancellation is swallowed rather than thrown.
							await userDialog.RequestChoice(
								title: ImportButton,
								message: NoConnexion_Message,
								choicesA: Ok
							).ToUniTask(false, this.GetCancellationTokenOnDestroy()).SuppressCancellationThrow();
						}
					}
				}
			}
			finally
			{

				// Keeps the spinner up at least 0.75 seconds from the start, so a quick import
				// doesn't just flash it.
				await UniTask.WaitUntil(() => watch.Elapsed.TotalSeconds > .75f);
				spinnerView.SetVisible(false, this);
				importView.ViewState = ProfileImportView.State.Ready;
				onProfileImport?.Invoke();
			}
		}
	}
}
