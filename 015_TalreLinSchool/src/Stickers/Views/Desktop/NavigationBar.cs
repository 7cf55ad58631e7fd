/*
 * Builds a row of navigation buttons under a container and keeps an optional movable selector over
 * the current one. The index changes three ways: a button click, a selector drop (the nearest
 * button wins), or a direct call or field edit picked up in Update. Clicks and drops also raise
 * Selection. Rebuilding the row destroys and recreates every button, then re-applies the index at
 * the end of the frame, once the destroyed buttons are gone.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TalreLin.School.Stickers.Views.Movable;

namespace TalreLin.School.Stickers.Views.Desktop
{
	public class NavigationBar : MonoBehaviour
    {
        [SerializeField]
        private float selectedNavigationDuration = 0.5f;

        [SerializeField]
        private VALROVIA.Core.Math.Ease selectedNavigationEase = VALROVIA.Core.Math.Ease.CubicInOut;

        /// <summary>
        /// When true, out-of-range indices are clamped onto the row instead of hiding the selector.
        /// </summary>
        [SerializeField]
        private bool selectedNavigationIndexAuto = true;

        /// <summary>
        /// Raised with the new index after a click or a selector drop, not after
        /// SetNavigationItemIndex alone.
        /// </summary>
        public Action<int> Selection;

		[Header("Dependencies")]
        [SerializeField]
        private Transform navigationBarItemContainer = null;

        public Transform NavigationBarItemContainer
        {
            get
            {
                return navigationBarItemContainer;
            }
        }

        [SerializeField]
        private Button navigationBarItemPrefab = null;

		[Header("Parameters")]
        [SerializeField]
        private Movable.Movable navigationBarItemSelector = null;

        [SerializeField]
        private int navigationItemCount = 3;

        [SerializeField]
        private int navigationItemIndex = 0;

        [SerializeField]
        private float navigationBarItemRotationVariance = 0f;

        /// <summary>
        /// These old copies let Update notice values changed from outside, such as in the
        /// inspector, and re-apply them.
        /// </summary>
        private int navigationItemCountOld = 0;

        private int navigationItemIndexOld = 0;

        private Coroutine autoIndexRoutine = null;

        public void Start()
        {
            if (navigationBarItemSelector)
            {
                navigationBarItemSelector.transform.position = navigationBarItemContainer.transform.position;
            }
            
            SetNavigationItemCount(navigationItemCount);
            SetNavigationItemIndex(navigationItemIndex);
            SetUpNavigationBarItemSelector();
        }

        public void SetNavigationBarItemSelector(Movable.Movable selector)
        {
            if (navigationBarItemSelector)
            {
                navigationBarItemSelector.MoveEnd -= OnNavigationBarItemSelectorMoveEnd;
            }
            navigationBarItemSelector = selector;
            SetUpNavigationBarItemSelector();
            SetSelectorTarget();
        }

        private void SetUpNavigationBarItemSelector()
        {
            if (navigationBarItemSelector)
            {
                // Removing before adding keeps the handler attached once, even if this runs
                // repeatedly.
                navigationBarItemSelector.MoveEnd -= OnNavigationBarItemSelectorMoveEnd;
                navigationBarItemSelector.MoveEnd += OnNavigationBarItemSelectorMoveEnd;
            }
        }

        private void OnNavigationBarItemSelectorMoveEnd(Movable.Movable m, Vector3 p)
        {
            Transform closest = null;
            Vector3 selectorPosition = navigationBarItemSelector.transform.position;
            float minDistance = Single.MaxValue;

            // Compares positions with z zeroed, so only the screen plane matters. Ties keep the
            // earlier child because the test is strict.
            foreach (Transform child in navigationBarItemContainer.transform)
            {
                Vector3 childPosition = child.transform.position;
                childPosition.z = 0;
                selectorPosition.z = 0;

                float distance = Vector3.Distance(childPosition, selectorPosition);
                if (distance < minDistance)
                {
                    minDistance = distance;
                    closest = child;
                }
            }

            if (closest)
            {
                SetNavigationItemIndex(closest.GetSiblingIndex());
                Selection?.Invoke(navigationItemIndex);
            }
        }

		public void Update()
		{
			if(navigationItemCount != navigationItemCountOld)
			{
				SetNavigationItemCount(navigationItemCount);
			}

			if(navigationItemIndex != navigationItemIndexOld)
			{
				SetNavigationItemIndex(navigationItemIndex);
			}
		}

        public void SetNavigationItemIndex(int index)
        {
            navigationItemIndex = index;
            
            // In range, or in auto mode with items, the selector is shown on the clamped index;
            // otherwise it is hidden and the raw index kept. For example, with 3 children, index 5
            // becomes 2 in auto mode but stays 5, with the selector hidden, when auto is off.
            if(navigationItemIndex == Mathf.Clamp(navigationItemIndex, 0, navigationBarItemContainer.childCount - 1) || (selectedNavigationIndexAuto && navigationItemCount > 0))
            {
                navigationItemIndex = Mathf.Clamp(navigationItemIndex, 0, navigationBarItemContainer.childCount - 1);
                if (navigationBarItemSelector)
                {
                    if (!navigationBarItemSelector.gameObject.activeInHierarchy)
                    {
                        navigationBarItemSelector.gameObject.SetActive(true);
                    }
                    SetSelectorTarget();
                }
            }
            else
            {
                if (navigationBarItemSelector && navigationBarItemSelector.gameObject.activeInHierarchy)
                {
                    navigationBarItemSelector.gameObject.SetActive(false);
                }
            }
            
            // Syncing the old copy stops Update from re-applying the same index next frame.
            navigationItemIndexOld = navigationItemIndex;
        }

        public int GetNavigationItemIndex()
        {
            return navigationItemIndex;
        }

        public void SetSelectorTarget()
        {
            // Needs a selector and a child at navigationItemIndex: a null selector throws here,
            // and an out-of-range index throws on the next line.
            var navigationBarItemSelectorPosition = navigationBarItemSelector.transform.position;
            var navigationBarItemContainerChildPosition = navigationBarItemContainer.transform.GetChild(navigationItemIndex).position;
            navigationBarItemSelector.SetTarget(navigationBarItemContainerChildPosition, false, 1f);
        }
        
        public Vector3 GetSelectorTarget()
        {
            return navigationBarItemContainer.transform.GetChild(navigationItemIndex).position;
        }

        public void SetNavigationItemCount(int count)
		{
			navigationItemCount = count;

            //Destroy all items in the navigation bar item container
            foreach (Transform child in navigationBarItemContainer)
            {
                // Destroy is deferred to the end of the frame, so the old buttons still count in
                // childCount until then.
                Destroy(child.gameObject);
            }

            //Instantiate new items for the navigation bar
            for (int i = 0; i < count; ++i)
            {
                Button navigationBarItem = Instantiate(navigationBarItemPrefab);
                navigationBarItem.transform.SetParent(navigationBarItemContainer.transform);
                navigationBarItem.transform.localScale = Vector3.one;
                navigationBarItem.onClick.AddListener(OnToggleClick);

                // Random.Range with float bounds includes both ends, giving a tilt of up to plus
                // or minus the variance in degrees.
                navigationBarItem.transform.Rotate(0, 0, UnityEngine.Random.Range(-navigationBarItemRotationVariance, navigationBarItemRotationVariance));
            }

            // Clamps against the new count rather than childCount, which still includes buttons
            // pending destruction; for example, count 2 and index 4 give index 1.
            if(navigationItemCount > 0 && navigationItemIndex != Mathf.Clamp(navigationItemIndex, 0, navigationItemCount - 1))
            {
                navigationItemIndex =  Mathf.Clamp(navigationItemIndex, 0, navigationItemCount - 1);
                navigationItemIndexOld = navigationItemIndex;
                if(autoIndexRoutine != null)
                {
                    StopCoroutine(autoIndexRoutine);
                }
            }

            autoIndexRoutine = StartCoroutine(AutoIndex());

            navigationItemCountOld = count;
        }

        private void OnToggleClick()
        {
            // The clicked button is the event system's current selection, so its sibling index is
            // its position in the row.
            SetNavigationItemIndex(EventSystem.current.currentSelectedGameObject.transform.GetSiblingIndex());
            Selection?.Invoke(navigationItemIndex);
        }

        private System.Collections.IEnumerator AutoIndex()
        {
            // Waits for the end of the frame so that the destroyed buttons are gone and childCount
            // matches the new count before the index and selector are re-applied.
            yield return new WaitForEndOfFrame();

            //Refresh the current index
            SetNavigationItemIndex(navigationItemIndex);
            autoIndexRoutine = null;
        }
    }
}
