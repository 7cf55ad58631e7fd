/*
 * Keeps a menu of achievement views in step with an achievement manager. It builds one view per
 * achievement and applies the manager's add, remove, accomplish and refresh events to those views.
 * It also passes clicks from the views back out. Two dictionaries form a two-way map: manager
 * events carry an achievement and view callbacks carry a view, so each side can find its
 * counterpart. Conditioners run after every build or refresh, so they adjust the view last. While
 * the shared viewer is open, the zoomed view is remembered so the viewer's audio button can report
 * which achievement it shows.
 */
using System;
using System.Collections.Generic;
using Zenject;

namespace VALROVIA.Achievements
{
    public class AchievementMenuViewManager : IInitializable, IDisposable
    {
        [Inject]
        private List<IAchievementViewConditioner> conditioners = null;
        [Inject]
        private AchievementViewSettings settings = null;
        [Inject]
        private IAchievementManager achievementManager = null;
        [Inject]
        private AchievementMenuView achievementMenuView = null;
        [Inject]
        private AchievementViewer achievementViewer = null;

        /// <summary>
        /// The forward and reverse maps must change together; AddAchievementView and
        /// RemoveAchievementView are the only places that write them.
        /// </summary>
        private Dictionary<IAchievement, IAchievementView> achievementViewMap = new Dictionary<IAchievement, IAchievementView>();
        private Dictionary<IAchievementView, IAchievement> viewAchievementMap = new Dictionary<IAchievementView, IAchievement>();

        public AchievementMenuView AchievementMenuView { get => achievementMenuView; }
        public AchievementViewer AchievementViewer { get => achievementViewer; }

        /// <summary>
        /// Raised after every check-button press, whether or not the achievement became
        /// accomplished.
        /// </summary>
        public Action<IAchievement> onAchievementRequest;
        public Action<IAchievement> onAudioThumbnailRequest;

        public void Initialize()
        {
            // Views for achievements already present are built before subscribing, so later
            // additions arrive only through onAchievementAdded.
            foreach (IAchievement a in achievementManager.Achievements)
            {
                AddAchievementView(a);
            }
            achievementManager.onAchievementAdded += OnAchievementAdded;
            achievementManager.onAchievementRemoved += OnAchievementRemoved;
            achievementManager.onAchievementAccomplished += OnAchievementAccomplished;
            achievementManager.onAchievementRefreshed += OnAchievementRefreshed;
        }

        public void Dispose()
        {
            // Every achievement the manager still lists must have a view here; otherwise
            // RemoveAchievementView throws ArgumentException and the unsubscriptions below are
            // skipped.
            foreach (IAchievement a in achievementManager.Achievements)
            {
                RemoveAchievementView(a);
            }
            achievementManager.onAchievementAdded -= OnAchievementAdded;
            achievementManager.onAchievementRemoved -= OnAchievementRemoved;
            achievementManager.onAchievementAccomplished -= OnAchievementAccomplished;
            achievementManager.onAchievementRefreshed -= OnAchievementRefreshed;
        }

        private void OnAchievementRemoved(IAchievement a)
        {
            RemoveAchievementView(a);
        }
        private void OnAchievementAdded(IAchievement a)
        {
            AddAchievementView(a);
        }
        private void OnAchievementAccomplished(IAchievement a)
        {
            RefreshAchievementView(a);
        }
        private void OnAchievementRefreshed(IAchievement a)
        {
            RefreshAchievementView(a);
        }
        private void RefreshAchievementView(IAchievement a)
        {
            // The dictionary lookup throws KeyNotFoundException when the achievement has no view.
            var view = GetAchievementView(a);
            view.Label = a.Description;
            view.Image = a.Image;
            view.ThumbnailType = a.ThumbnailType;
            view.Accomplished = a.Accomplished;

            // Conditioners run after the plain fields are copied, so anything they set overrides
            // the values above.
            foreach (var conditioner in conditioners)
            {
                conditioner.Condition(a, view);
            }
            achievementMenuView.RefreshCounter();
        }

        private void OnEvaluationRequest(IAchievementView view)
        {
            IAchievement a = GetAchievement(view);
            // Evaluate is only called for achievements not yet accomplished, and a true result
            // marks the achievement through the manager.
            if (!a.Accomplished && a.Evaluate())
            {
                achievementManager.Achieve(a);
            }
            // Listeners get the achievement even when it stays unaccomplished or was already
            // accomplished.
            onAchievementRequest?.Invoke(a);
        }

        private void OnAudioThumbnailRequest(IAchievementView view)
        {
            onAudioThumbnailRequest?.Invoke(viewAchievementMap[view]);
        }

        /// <summary>
        /// Holds the view whose achievement the viewer shows; it is cleared when the viewer reports
        /// it is no longer visible.
        /// </summary>
        IAchievementView zoomed = null;
        private void OnZoomRequested(IAchievementView view)
        {
            achievementViewer.SetVisible(true);
            var a = GetAchievement(view);
            // The viewer is shared by all views, so it is refilled from the zoomed achievement on
            // each request.
            achievementViewer.Image = a.Image;
            achievementViewer.Text = a.Description;
            achievementViewer.ThumbnailType = a.ThumbnailType;
            achievementViewer.OnVisibleChange += OnViewerVisibleChange;
            achievementViewer.OnAudioThumbnailRequest += OnViewerAudioThumbnailRequest;
            zoomed = view;
        }

        private void OnViewerAudioThumbnailRequest()
        {
            // Ignores audio clicks that arrive after the viewer was hidden and zoomed was cleared.
            if (zoomed != null)
            {
                onAudioThumbnailRequest?.Invoke(viewAchievementMap[zoomed]);
            }
        }

        private void OnViewerVisibleChange(valrovia.ViewSystem.IView viewer)
        {
            if (!viewer.Visible)
            {
                achievementViewer.OnAudioThumbnailRequest -= OnViewerAudioThumbnailRequest;
                zoomed = null;
            }
        }

        public IAchievementView AddAchievementView(IAchievement a)
        {
            // Each achievement may own at most one view, so a second add throws ArgumentException.
            if (ContainsAchievementView(a))
            {
                throw new ArgumentException("The achievement " + a.Guid + " is already added");
            }
            // The menu view creates the item keyed by the achievement's Guid, and
            // RemoveAchievementView later passes that Guid back to remove it.
            IAchievementView view = achievementMenuView.AddAchievement(a.Guid, a.Accomplished, a.ThumbnailType, a.Description, a.Image, a.Audio);
            viewAchievementMap[view] = a;
            achievementViewMap[a] = view;
            view.OnEvaluationRequest += OnEvaluationRequest;
            view.OnAudioThumbnailRequest += OnAudioThumbnailRequest;
            view.OnZoomRequest += OnZoomRequested;
            // Conditioners see the freshly built view, the same pass RefreshAchievementView
            // repeats on later updates.
            foreach (var conditioner in conditioners)
            {
                conditioner.Condition(a, view);
            }
            return view;
        }

        public bool ContainsAchievementView(IAchievement a)
        {
            return achievementViewMap.ContainsKey(a);
        }
        public void RemoveAchievementView(IAchievement a)
        {
            if (!ContainsAchievementView(a))
            {
                throw new ArgumentException("The achievement " + a.Guid + " is not contained");
            }
            // Unity objects compare as false once destroyed, so if the menu or its GameObject is
            // gone, the maps and subscriptions are left as they are.
            if (achievementMenuView && achievementMenuView.gameObject)
            {
                IAchievementView view = achievementViewMap[a];
                viewAchievementMap.Remove(view);
                achievementViewMap.Remove(a);
                view.OnEvaluationRequest -= OnEvaluationRequest;
                view.OnAudioThumbnailRequest -= OnAudioThumbnailRequest;
                view.OnZoomRequest -= OnZoomRequested;
                achievementMenuView.RemoveAchievement(a.Guid);
            }
        }
        protected IAchievementView GetAchievementView(IAchievement a)
        {
            return achievementViewMap[a];
        }
        protected IAchievement GetAchievement(IAchievementView view)
        {
            return viewAchievementMap[view];
        }
    }
}
