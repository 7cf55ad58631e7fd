/*
 * Shows per-activity sandbox questions in a tab and a popup. SandboxQuestionInstaller binds one
 * SandboxQuestionViewController together with one tool view and one popup view, each created from
 * a Resources prefab under the Transform passed for it. On Initialize, the controller fills the
 * popup and shows the tab only in the right conditions. The activity must be in a session, must
 * not be a default configuration and must have questions, and teacher mode or the product setting
 * must allow them. The controller then alternates the tab and popup through their OnVisibleChange
 * events, and Dispose destroys both views.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using TalreLin.AccountServices.Localization;
using TalreLin.School.Core.Curriculum;
using TalreLin.School.Core.Progression;
using TalreLin.School.Products;
using TalreLin.TextToSpeech;
using UnityEngine;
using UnityEngine.UI;
using valrovia.ViewSystem;
using Zenject;

namespace TalreLin.School.Hub.SessionGuidelines.Sandbox.Scripts {
    [Serializable]
    public class SandboxQuestionBundle {
        public string key;
        public string Title;
        public List<string> Questions = new List<string>();
    }

    /// <summary>
    /// The two Transform arguments are the parents of the tool view and the popup view, in that
    /// order.
    /// </summary>
    public class SandboxQuestionInstaller : Installer<Transform, Transform, SandboxQuestionInstaller> {
        private readonly Transform questionToolParent;
        private readonly Transform questionPopupParent;

        public SandboxQuestionInstaller(Transform questionToolParent, Transform questionPopupParent) {
            this.questionToolParent = questionToolParent;
            this.questionPopupParent = questionPopupParent;
        }
    
        public override void InstallBindings() {
            // BindInterfacesAndSelfTo also registers the controller as IInitializable and
            // IDisposable, so Zenject calls Initialize and Dispose on it.
            Container.BindInterfacesAndSelfTo<SandboxQuestionViewController>().AsSingle();
            Container.Bind<SandboxQuestionToolView>().FromComponentInNewPrefabResource("SandboxQuestionToolView")
                .UnderTransform(questionToolParent).AsSingle();
            Container.Bind<SandboxQuestionPopupView>().FromComponentInNewPrefabResource("SandboxQuestionPopupView")
                .UnderTransform(questionPopupParent).AsSingle();
        }
    }

    public class SandboxQuestionPopupView : View {
        [Inject]
        private IInstantiator instantiator;
        [SerializeField]
        private Button close;
        [SerializeField]
        private Text title;
        [SerializeField]
        private ReadableText readableTextPrefab;
        [SerializeField]
        private Transform content;

        public override void Start() {
            base.Start();
            close.onClick.AddListener(OnClose);
        }

        private void OnDestroy() {
            close.onClick.RemoveListener(OnClose);
        }

        private void OnClose() {
            // Punches the close button's scale by 0.1 for 0.2 seconds, with vibrato 2 and
            // elasticity 0.2, while the popup is hidden.
            close.transform.DOPunchScale(Vector3.one * 0.1f, 0.2f, 2, 0.2f);
            SetVisible(false);
        }

        public void SetTitle(string title) {
            // A null or empty title leaves the current title text unchanged.
            if (string.IsNullOrEmpty(title))
                return;
            this.title.text = LegacyLocalizationManager.Get(title);
        }

        /// <summary>
        /// Appends one localized entry per question without removing earlier ones.
        /// </summary>
        public void SetQuestions(IEnumerable<string> questions) {
            foreach (var question in questions) {
                var view = instantiator.InstantiatePrefabForComponent<Text>(readableTextPrefab, content);
                view.text = LegacyLocalizationManager.Get(question);
            }
        }
    }

    public class SandboxQuestionToolView : View {
        [SerializeField]
        private View tab;
        [SerializeField]
        private Button tabButton;
        public View Tab => tab;
        
        public override void Start() {
            base.Start();
            tabButton.onClick.AddListener(OnClick);
        }

        private void OnClick() {
            // Clicking the tab button toggles the tab's visibility.
            tab.SetVisible(!tab.Visible);
        }

        /// <summary>
        /// Replaces the base visibility animation with a single one-frame yield.
        /// </summary>
        public override System.Collections.IEnumerator SetVisibleAnimation(bool visible) {
            yield return null;
        }
    }

    public class SandboxQuestionViewController : IInitializable, IDisposable {
        [Inject]
        private StatusManager status;
        [Inject]
        private SandboxQuestionToolView tool;
        [Inject]
        private SandboxQuestionPopupView popup;
        [Inject]
        private TalreLin.AccountServices.TeacherAccess.TeacherMode teacherMode;
        [Inject]
        private TeacherModeSettings teacherModeProductSettings;

        public void Initialize() {
            // The tab starts hidden and is only shown when all of the nested conditions hold.
            // ConfigurationName must not contain "Default", which is a case-sensitive match.
            var activityInfo = status.Status.CurrentActivity;
            
            tool.Tab.SetVisible(false);

            if (activityInfo != null) {
                if (teacherMode.Active || teacherModeProductSettings.AlwaysDisplaySandboxQuestions) {
                    if (!activityInfo.ConfigurationName.Contains("Default")) {
                        if (status.Status.InSession) {
                            var sandboxQuestions = status.Status.CurrentActivity.SandboxQuestions;
                            if (sandboxQuestions != null && sandboxQuestions.Content != null && sandboxQuestions.Content.Length != 0) {
                                popup.SetTitle(sandboxQuestions.Title);
                                popup.SetQuestions(sandboxQuestions.Content);
                                tool.Tab.SetVisible(true);
                            }
                        }
                    }
                }
            }

            // Subscribed in every case, after the initial SetVisible calls, so those calls don't
            // reach the handler.
            tool.Tab.OnVisibleChange += OnTabVisibleChange;
        }

        /// <summary>
        /// Any visibility change of the tab hands control to the popup: it stops listening to the
        /// tab, shows the popup and listens for the popup's next change.
        /// </summary>
        private void OnTabVisibleChange(IView tab) {
            this.tool.Tab.OnVisibleChange -= OnTabVisibleChange;
            popup.SetVisible(true);
            // Subscribed only after the popup has been told to show.
            popup.OnVisibleChange += OnPopupVisibleChange;
        }

        /// <summary>
        /// Any visibility change of the popup, such as closing it, shows the tab again and resumes
        /// listening to it.
        /// </summary>
        private void OnPopupVisibleChange(IView obj) {
            popup.OnVisibleChange -= OnPopupVisibleChange;
            tool.Tab.SetVisible(true);
            tool.Tab.OnVisibleChange += OnTabVisibleChange;
        }

        /// <summary>
        /// Views instantiated by ProductManager need to be destroyed manually.
        /// Otherwise, they will linger in the scene and prevent a new one from
        /// being installed.
        /// </summary>
        public void Dispose() {
            // Unity's overloaded bool check skips views that have already been destroyed.
            if (tool) {
                tool.Tab.OnVisibleChange -= OnTabVisibleChange;
                UnityEngine.Object.Destroy(tool.gameObject);
            }

            if (popup) {
                popup.OnVisibleChange -= OnPopupVisibleChange;
                UnityEngine.Object.Destroy(popup.gameObject);
            }
        }
    }

    public class SandboxQuestionViewInitializer : MonoBehaviour, IViewInitializer {
        /// <summary>
        /// Maps Enabled directly onto the MonoBehaviour's enabled flag.
        /// </summary>
        public bool Enabled { get => enabled; set => enabled = value; }

        public void Initialize(bool visible) {

        }
    }
}
