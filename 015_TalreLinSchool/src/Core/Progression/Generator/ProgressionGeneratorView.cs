/*
 * Builds a selectable tree of curriculum chapters, their sessions and those sessions' Sandbox and
 * Quiz activities, keeps the list of checked activities, and passes it to the progression
 * generator when LaunchGeneration is called. The tree is created once in a coroutine. After a
 * frame all its selections are cleared, its layout is rebuilt and it is positioned, and the
 * progress panel is hidden. Generator events then drive that panel: shown at start, updated with a
 * percentage, and set to full with a punch animation at the end.
 */
using TalreLin.AccountServices.Localization;
using TalreLin.School.Core.Activities;
using TalreLin.School.Core.Curriculum;
using TalreLin.School.Hub;
using TalreLin.School.Utilities.UITree;
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace TalreLin.School.Core.Progression.Generator
{
    public class ProgressionGeneratorView : valrovia.ViewSystem.View
	{
		[Inject]
		private ICurriculum curriculum;

		[SerializeField]
		private CanvasTreeView canvasTreeViewPrefab;

		[SerializeField]
		private Slider progressBar;

		[SerializeField]
		private Text stateText;

		[SerializeField]
		private ProgressionGenerator progressionGenerator;

		[SerializeField]
		private RectTransform rootTrees;

		[SerializeField]
		private GameObject rootProgression;

		/// <summary>
		/// Mirrors the checked leaves; SelectActivity keeps it in sync without duplicates.
		/// </summary>
		private readonly List<IActivityInfo> selectedActivities = new List<IActivityInfo>();

		private ITreeElement currentTree;
		private CanvasTreeView currentTreeView;
		private bool treesComputed;
		/// <summary>
		/// Kept so a repeated ComputeTrees stops the pending run before starting another.
		/// </summary>
		private Coroutine computeTrees = null;

		public override void Start()
		{
			base.Start();
			
			selectedActivities.Clear();

			ComputeTrees();

			// Subscribed here and removed in OnDestroy.
			progressionGenerator.onGenerationStart += OnGenerationStart;
			progressionGenerator.onGenerationEnd += OnGenerationEnd;
			progressionGenerator.onGenerationProgress += OnGenerationProgress;
		}

		private void OnDestroy()
		{
			progressionGenerator.onGenerationStart -= OnGenerationStart;
			progressionGenerator.onGenerationEnd -= OnGenerationEnd;
			progressionGenerator.onGenerationProgress -= OnGenerationProgress;
		}

		private void ComputeTrees()
		{
			if (computeTrees != null)
			{
				StopCoroutine(computeTrees);
			}
			computeTrees = StartCoroutine(ComputeTreesAsync());
		}

		private IEnumerator ComputeTreesAsync()
		{
			// treesComputed keeps later runs from rebuilding the tree.
			if (!treesComputed)
			{
				InstantiateTrees();
			}
			// Waits until the end of the frame before selections are cleared and the layout is
			// measured.
			yield return new WaitForEndOfFrame();
			ToggleAllTrees(false);
			
			// Forcing the layout first makes sizeDelta reflect the content; x is then set to half
			// the width, so a width of 800 gives 400.
			LayoutRebuilder.ForceRebuildLayoutImmediate(rootTrees);
			var anchored = rootTrees.anchoredPosition;
			anchored.x = rootTrees.sizeDelta.x * 0.5f;
			rootTrees.anchoredPosition = anchored;

			rootProgression.SetActive(false);
			computeTrees = null;
		}

		private void InstantiateTrees()
		{
			// Old children are removed so repeated builds don't pile up.
			rootTrees.gameObject.ClearAllChild();
			currentTree = CreateProgressionTree();
			// The container is inactive while the views are created and reactivated afterwards.
			rootTrees.gameObject.SetActive(false);
			currentTreeView = TreeViewBuilder.CreateTreeView<CanvasTreeView>(currentTree, canvasTreeViewPrefab, rootTrees);
			rootTrees.gameObject.SetActive(true);
			currentTreeView.Deploy(true);
			treesComputed = true;
		}

		private ITreeElement CreateProgressionTree()
		{
			var root = new TreeElement();

			root.SetName(LegacyLocalizationManager.Get("Gym.Report.Chapters"));

			foreach (var chapter in curriculum.Chapters)
			{
				var chapterElement = new TreeElement();
				// Chapter label is the human index, " : ", then the localized title with line
				// breaks removed.
				chapterElement.SetName(String.Format("{0} : {1}", chapter.GetHumanIndex(), HubLocalizationUtility.GetChapter(chapter.Index).Replace("\n", ""))); 
				root.AddChild(chapterElement);
				foreach (var theme in chapter.Themes)
				{
					foreach (var session in theme.Sessions)
					{
						// Every session gets a node, even one with no Sandbox or Quiz activity.
						var sessionElement = new TreeElement();
						sessionElement.SetName(HubLocalizationUtility.GetSessionTitle(session.Name));
						chapterElement.AddChild(sessionElement);

						foreach (var activity in session.Activities)
						{
							// Only activities whose name contains "Sandbox" or "Quiz" become
							// selectable leaves.
							if (!activity.Name.Contains("Sandbox") && !activity.Name.Contains("Quiz")) continue;

							var activityElement = new TreeElement<IActivityInfo>();

							activityElement.SetName(HubLocalizationUtility.GetDefaultActivity(activity.Name) + " : " + HubLocalizationUtility.GetActivity(activity.Name, activity.ConfigurationName));
							
							activityElement.SetContent(activity);
							// Each leaf reports selection changes to SelectActivity, which updates
							// selectedActivities.
							activityElement.onContentSelected += SelectActivity;
							sessionElement.AddChild(activityElement);
						}
					}
				}
			}
			return root;
		}

		private void OnGenerationProgress(ProgressionGenerator _progressionGenerator, List<TalreLin.School.Core.Activities.ActivityProgression> _gameAppConfigs, List<IActivityInfo> _activities)
		{
			// Completed configurations over total activities; 3 of 12 gives 0.25, shown as a
			// percentage with no decimals.
			var progress = _gameAppConfigs.Count / (float)_activities.Count;
			progressBar.value = progress;
			stateText.text = progress.ToString("P0");
		}

		private void OnGenerationStart(ProgressionGenerator _progressionGenerator)
		{
			progressBar.value = 0;
			stateText.text = "";
			rootProgression.SetActive(true);
		}

		private void OnGenerationEnd(ProgressionGenerator generator, List<TalreLin.School.Core.Activities.ActivityProgression> activityStates, List<IActivityInfo> activities)
		{
			stateText.text = 1f.ToString("P0");
			// Rewinding first keeps punches from stacking when generations end in quick
			// succession.
			stateText.transform.DORewind();
			stateText.transform.DOPunchScale(Vector3.one * 0.4f, 0.25f, 2,1f);
			progressBar.value = 1f;
			// All selections are cleared once generation completes.
			ToggleAllTrees(false);
		}

		private void ToggleAllTrees(bool value)
		{
			// Does nothing before the tree has been built.
			currentTree?.Select(value);
		}

		public void LaunchGeneration()
		{
			// Passes the live list of currently checked activities.
			progressionGenerator.GenerateAdditiveProgression(selectedActivities);
		}

		private void SelectActivity(ITreeElement element, IActivityInfo activity)
		{
			// Adds only when selected and absent, removes only when deselected and present, so
			// repeated events leave the list unchanged.
			if (element.IsSelected && !selectedActivities.Contains(activity))
			{
				selectedActivities.Add(activity);
			}
			else if (!element.IsSelected && selectedActivities.Contains(activity))
			{
				selectedActivities.Remove(activity);
			}
		}
	}
}
