/*
 * Binds the chapter items on a scrolling progression line to the curriculum, then works out their
 * progress and lock state. Link must run first: it keeps as many scene items as there are
 * chapters, localizes their texts, sends clicks to one of two callbacks, destroys surplus items
 * and draws a spline through the kept ones. Refresh uses the itemList that Link builds and the
 * hubConfig passed in through SetConfig to fill sliders and unlock chapters. GetElement and
 * SetupIcons also read itemList.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalreLin.School.Core.Curriculum;
using TalreLin.School.Core.Progression;
using TalreLin.School.Localization.Bridge;
using TalreLin.School.Hub.Navigation;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Ralvania.Synchronization;

namespace TalreLin.School.Hub.Customizable {
    
    public class ProgressionLineLinker : MonoBehaviour, ISceneryLinker {

        #region Injected Fields
        [Inject]
        private IInstantiator instantiator;

        [Inject]
        private ICurriculum curriculum;
        
        [Inject]
        private TalreLin.School.Core.Progression.StatusManager statusManager;

        [Inject]
        private ProgressionStatusManager progressionStatusManager;

        #endregion

        #region Unity Fields
        [SerializeField]
        private SplineDotDrawer m_splineDrawer;
        #endregion
            
        #region Soft References
        /// <summary>
        /// Fixed child paths into the prefab hierarchy; reordering those children changes which
        /// transforms these properties return.
        /// </summary>
        private Transform LineTransform { get { return this.transform.GetChild(0).GetChild(0).GetChild(1).GetChild(1); } }
 
        private Transform TestsTransform { get { return this.transform.GetChild(0).GetChild(0).GetChild(1).GetChild(2); } }
        #endregion

        private HubConfig hubConfig;

        #region Private fields
        private List<ProgressionLineItem> itemList;
        private List<uint> sessionsCodes;
        #endregion
        
        /// <summary>
        /// The scroll position is kept on the ScrollRect of this same object, so it can be saved
        /// and restored.
        /// </summary>
        float ISceneryLinker.SavablePosition {
            get { return this.GetComponent<ScrollRect>().verticalNormalizedPosition; }
            set { this.GetComponent<ScrollRect>().verticalNormalizedPosition = value; }
        }
        
        Transform ISceneryLinker.AvatarRoot {
            get { return this.transform.GetChild(0).GetChild(0); }
        }
        
        /// <summary>
        /// Clamps the index: with 3 items, 5 returns item 2 and -1 returns item 0.
        /// </summary>
        RectTransform ISceneryLinker.GetElement(int index) {
            if (index >= itemList.Count)
                return itemList.Last().transform as RectTransform;
            if (index >= 0)
                return itemList[index].transform as RectTransform;
            return itemList[0].transform as RectTransform;
        }

        void ISceneryLinker.Link(Action<int> FunctionToLink1, Action<int> FunctionToLink2) {
            // With no first callback, Link does nothing and itemList is never created.
            if (FunctionToLink1 == null)
                return;
            itemList = new List<ProgressionLineItem>();
            var chapterItems = this.LineTransform.GetComponentsInChildren<ProgressionLineItem>();
            var chapterItemTransforms = new List<Transform>();

            // 6 chapters and 8 items keep 6 items and destroy items 6 and 7; 8 chapters and 6
            // items link only 6.
            int chapterCount = Mathf.Min(curriculum.Chapters.Count, chapterItems.Length);
            for (uint chapterIndex = 0; chapterIndex < chapterCount; chapterIndex++)
            {
                // A per-iteration copy, so each click listener captures its own chapter index.
                int chapterIndexLocal = (int)chapterIndex;
                var item = chapterItems[chapterIndex];

                var localizedKey = HubLocalizationUtility.GetChapterKey(chapterIndexLocal);
                LocalizerPatcherUtility.InstantiateLocalizer(instantiator, item.SmallParcoursText.gameObject,
                    (item.SmallParcoursText, "text", localizedKey)
                );
                LocalizerPatcherUtility.InstantiateLocalizer(instantiator, item.BigParcoursText.gameObject,
                    (item.BigParcoursText, "text", localizedKey)
                );

                var uapElem = item.GetComponent<UAP_BaseElement>();
                if (uapElem != null) {
                    // Accessibility reading order follows the chapter index.
                    uapElem.m_ManualPositionOrder = (int)chapterIndex;
                }

                item.ButtonComp.onClick.AddListener(() =>
                {
                    // Checked at click time, so it follows the latest Refresh: a visible slider
                    // means unlocked and calls FunctionToLink2; a locked item calls
                    // FunctionToLink1.
                    if (item.IsCurrentSliderActive) {
                        FunctionToLink2(chapterIndexLocal);
                    } else {
                        FunctionToLink1(chapterIndexLocal);
                    }
                });

                itemList.Add(item);
                chapterItemTransforms.Add(item.transform);
            }

            for (int i = chapterCount; i < chapterItems.Length; i++)
            {
                GameObject.Destroy(chapterItems[i].gameObject);
            }

            // The spline passes only through the items that were kept.
            m_splineDrawer.Draw(chapterItemTransforms);
        }
        
        void ISceneryLinker.Refresh() {
            // Every item starts locked; the loop below unlocks chapters one by one.
            foreach (var item in itemList) {
                item.Locked = true;
            }

            /// <sumary>
            /// Balaye tous les chapitres, si le chapitre est fini,
            /// dévérouille le suivant avec le checkage du digicode
            /// activé.
            /// Cela signifie qu’on passera au chapitre suivant
            /// si tous les chapitres du précédent sont complétés
            /// </sumary>
            bool previousChapterComplete = false;
            int lastChapterIndex = this.curriculum.Chapters.Count() - 1;

            // Hidden chapters at the end are skipped, so with 10 chapters and 2 hidden, indices 0
            // to 7 are refreshed. hubConfig must be set through SetConfig before this runs.
            lastChapterIndex -= hubConfig.numberOfHiddenChapters;
            // Also limited by itemList, which can be shorter than the chapter list.
            lastChapterIndex = Mathf.Min(lastChapterIndex, itemList.Count - 1);
            for (int chapterIndex = 0; chapterIndex <= lastChapterIndex; chapterIndex++) {
                
                uint totalActivityInChapter = 0;
                uint totalActivityCompletedInChapter = 0;
                
                
                foreach (var theme in curriculum.Chapters[chapterIndex].Themes) {
                    foreach (var session in theme.Sessions) {
                        foreach (var activity in session.Activities) {

                            // Only trackable activities with the Basic advancement type that are
                            // neither MiniGame nor ExternGame are counted.
                            if (!activity.IsTrackable() ||
                                activity.ToolType == ActivityToolType.MiniGame ||
                                activity.ToolType == ActivityToolType.ExternGame ||
                                activity.AdvancementType != ActivityAdvancementType.Basic) 
                            {
                                // Car l’activité elle‐même n’est pas comptabilisée dans la progression
                                continue;
                            }

                            totalActivityInChapter++;
                            bool complete = statusManager.Status.GetActivityComplete(activity);
                            totalActivityCompletedInChapter += complete ? 1u : 0;
                        }
                    }
                }

                ProgressionLineItem item = itemList[chapterIndex];
                
                if (totalActivityInChapter > 0) {
                    // 3 completed out of 4 counted gives 0.75; a chapter with nothing counted
                    // shows 0.
                    item.SlidersValue = (float)totalActivityCompletedInChapter / (float)totalActivityInChapter;
                } else {
                    item.SlidersValue = 0;
                }
                
                // Chapter 0 never stays locked. Any other chapter stays locked only if nothing
                // counted in it is completed and the previous chapter was not fully completed. For
                // example, a previous chapter at 5/5 unlocks this one even at 0 done.
                bool staysLocked = totalActivityCompletedInChapter == 0 && chapterIndex > 0 && !previousChapterComplete;
                
                if (staysLocked) {
                    foreach (var theme in curriculum.Chapters[chapterIndex].Themes) {
                        foreach (var session in theme.Sessions) {
                            // A locked chapter is still unlocked if any of its sessions was
                            // unlocked with the digicode, or if any activity in it has recorded
                            // progression. The scan stops at the first match.
                            if (statusManager.Status.WasSessionUnlockedWithDigicode(session)) {
                                staysLocked = false;
                                break;
                            }
                            
                            if (session.Activities
                                .Any(activity => {
                                    return progressionStatusManager.HasProgression(activity.FullyQualifiedName());
                                })
                            ) {
                                staysLocked = false;
                            }

                            if (!staysLocked) {
                                break;
                            }
                        }
                    }
                }
                if (!staysLocked) {
                        item.Locked = false;
                }
                
                // A chapter with no counted activities leaves the flag unchanged. If chapter 1 is
                // complete and chapter 2 counts nothing, chapter 3 still sees true.
                if (totalActivityInChapter > 0) {
                    previousChapterComplete = totalActivityCompletedInChapter == totalActivityInChapter;
                }
            }
        }

        void ISceneryLinker.SetupIcons(List<Sprite> icons, bool _scaleLastLevel, float scaleOfTheLastLevelSprite) {
            // Needs at least one icon per item. With 5 items and 4 icons the first 4 are set, then
            // item 4 throws.
            for (int i = 0; i < itemList.Count; i++) {

                if (i > icons.Count - 1) {
                    throw new ArgumentException("No icon found in hub config for progression line chapter " + i);
                }
                
                itemList[i].Icon.sprite = icons[i];
                // The last item is enlarged only when the icon count exactly equals the item
                // count.
                if (_scaleLastLevel && icons.Count == itemList.Count && i == itemList.Count - 1) {
                    itemList[i].SetAsLast(icons[i], scaleOfTheLastLevelSprite);
                }
            }
        }

        /// <summary>
        /// Must be called before Refresh, which reads numberOfHiddenChapters from it.
        /// </summary>
        public void SetConfig(HubConfig _config) {
            hubConfig = _config;
        }
    }
}
