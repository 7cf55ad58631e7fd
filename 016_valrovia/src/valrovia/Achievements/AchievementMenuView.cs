/*
 * Menu view that lists achievement entries as child objects of a container transform. A toggle
 * button shows an accomplished/total counter and one of two star images. Awake clears any children
 * already in the container and wires the toggle to show or hide the view. Entries are created from
 * a settings prefab through AddAchievement and destroyed by name through RemoveAchievement. Update
 * polls the container's child count every frame and recounts when it changes, so the counter
 * follows additions and removals without explicit notification.
 */
using Zenject;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace VALROVIA.Achievements
{
    public class AchievementMenuView : valrovia.ViewSystem.View
    {
        [Inject]
        private DiContainer injector;
        [Header("Dependencies")]
        [SerializeField]
        private Transform container;
        [SerializeField]
        private Button toggle;
        [SerializeField]
        private Text toggleText;
        [SerializeField]
        private Image star;
        [SerializeField]
        private Image starComplete;
        [InjectOptional]
        [SerializeField]
        AchievementViewSettings settings;

        /// <summary>
        /// Last child count seen by Update; Start refreshes the counter once regardless of this
        /// value.
        /// </summary>
        int childCount = 0;

        public void Awake()
        {
            InitializeAchievementViews();
            InitializeAchievementMenuToggle();
        }

        public override void Start()
        {
            base.Start();
            RefreshCounter();
        }

        public void Update()
        {
            // Only a change in the number of children triggers a refresh; an entry whose
            // Accomplished flag changes needs an explicit RefreshCounter call.
            if(childCount != container.childCount)
            {
                RefreshCounter();
                childCount = container.childCount;
            }
        }

        private void InitializeAchievementMenuToggle()
        {
            toggle.onClick.AddListener(OnLaunch);
        }

        private void OnLaunch()
        {
            SetVisible(!visible);
        }

        private void InitializeAchievementViews()
        {
            RemoveAll();
        }

        private void RemoveAll()
        {
            foreach(Object child in container)
            {
                Destroy(((Transform)child).gameObject);
            }
        }

        public void RefreshCounter()
        {
            int accomplished = 0;
            foreach(Transform child in container)
            {
                // Every child must carry an IAchievementView component, otherwise this line
                // throws.
                accomplished += child.GetComponent<IAchievementView>().Accomplished ? 1 : 0;
            }

            // With 3 of 5 accomplished this shows "3/5", shows star and hides starComplete; at 5
            // of 5 the images swap. An empty container gives "0/0" and shows starComplete.
            toggleText.text = accomplished.ToString() + "/" + container.childCount.ToString();
            star.gameObject.SetActive(accomplished < container.childCount);
            starComplete.gameObject.SetActive(accomplished == container.childCount);
        }

        public IAchievementView AddAchievement(string name, bool accomplished, AchievementThumbnailType thumbnailType, string text = "", Sprite image = null, AudioClip audio = null)
        {
            // Needs settings to be injected or assigned in the inspector. Instantiating through
            // the container fills the prefab's injected fields.
            var view = injector.InstantiatePrefabForComponent<AchievementView>(settings.AchievementViewPrefab, container);
            view.Accomplished = accomplished;
            view.Label = text;
            view.Image = image;
            // The object name is the key RemoveAchievement later looks up with Transform.Find;
            // with duplicate names only the first match is removed.
            view.name = name;
            view.ThumbnailType = thumbnailType;
            return view;
        }

        public bool RemoveAchievement(string name)
        {
            Transform view = container.Find(name);
            if(view && view.gameObject)
            {
                Destroy(view.gameObject);
                return true;
            }
            return false;
        }
    }
}
