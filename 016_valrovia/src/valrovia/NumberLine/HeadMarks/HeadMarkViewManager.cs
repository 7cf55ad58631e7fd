/*
 * Keeps one instantiated mark view per number-line point and shows only those on screen.
 * headMarkList and headMarkViewPool grow and shrink together in AddView, RemoveView and
 * ClearViews. After each change the last view in the pool becomes the current point, the on-screen
 * subset is recomputed into headMarksInScreen, and views are repositioned or hidden before
 * onViewRefreshed fires. Number-line updates arrive through NumberLineUpdated and recompute the
 * on-screen subset. Selection is tracked so that the previously selected view is deselected when
 * another reports a selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;

namespace VALROVIA.NumberLine.HeadMarks
{
	public class HeadMarkViewManager : MonoBehaviour, INumberLineUpdatedRequester
	{
		/// <summary>
		/// Rebuilt on each refresh: cleared, then passed by ref to
		/// NumberLineUtils.GetGraduationsInScreen along with headMarkList.
		/// </summary>
		[SerializeField]
        private List <NumberLinePoint> headMarksInScreen = new  List<NumberLinePoint>();

        private List <HeadMarkView> headMarkViewPool = new List<HeadMarkView>();
        /// <summary>
        /// Holds the same points as headMarkViewPool. It is used for the duplicate check in AddView
        /// and as input to the on-screen filter.
        /// </summary>
        private List<NumberLinePoint> headMarkList = new List<NumberLinePoint>();

        // Inner
        [Inject]
        private INumberLine numberLine;
        [Inject]
        private IInstantiator instantiator;

        [SerializeField]
        private Transform headMarkViewsContainer;

        [SerializeField]
        private HeadMarkView headMarkViewPefab;

        /// <summary>
        /// The view drawn with the current-point outline, kept by SetCurrentPointView.
        /// </summary>
        private HeadMarkView currentPointHeadMarkView;
        private HeadMarkView lastSelectedHeadMarkView;

        public event Action<HeadMarkViewManager> onViewRefreshed;


        private INumberLineUpdatedRequesterController numberLineUpdatedRequesterController;

        [Inject]
        private void InjectNumberLineUpdatedRequester(INumberLineUpdatedRequesterController _numberLineUpdatedRequesterController)
        {
            numberLineUpdatedRequesterController = _numberLineUpdatedRequesterController;

            // Registers this requester with the controller; NumberLineUpdated below is the
            // interface callback.
            numberLineUpdatedRequesterController.RegisterNumberLineUpdatedRequester(this);
        }


        private void DisplayHeadMarks(List<NumberLinePoint> _points)
        {
            foreach (HeadMarkView view in headMarkViewPool)
            {
                // A view whose point is off screen is hidden rather than destroyed, so a later
                // refresh can show it again.
                if (_points.Contains(view.NumberLinePoint))
                {
                    NumberLinePoint graduationInfo = view.NumberLinePoint;
                    // Position is recomputed on every refresh because the number line's mapping
                    // may have changed since the view was placed.
                    view.SetPosition(numberLine.GetPointPosition(graduationInfo));
                    view.SetVisible(true);
                }
                else
                {
                    view.SetVisible(false);
                }
            }

            if (onViewRefreshed != null){	onViewRefreshed (this); }
		}


		public void AddView(NumberLinePoint _point)
        {
            // A point already present is ignored, so adding the same point twice yields one view.
            if (headMarkList.Contains(_point))
            {
                return;
            }

            // Create new HeadMarkView
            HeadMarkView view = instantiator.InstantiatePrefab(headMarkViewPefab.gameObject).GetComponent<HeadMarkView>();
            headMarkList.Add(_point);
            headMarkViewPool.Add(view);

            // Initialize new HeadMarkView
            view.NumberLinePoint = _point;
            view.transform.SetParent(headMarkViewsContainer, false);
            view.SetPosition(numberLine.GetPointPosition(_point));
            view.SetVisible(true);
            // Subscribing lets the manager deselect the previous view when this one reports a
            // selection.
            view.onSelected += ChangeSelectedHeadMarkView;

            view.DisplayValue();

            // The newest view becomes the current point: after adding A then B, B gets the outline
            // and A loses it.
            SetCurrentPointView();

            RefreshHeadMarksInScreen();

            if (onViewRefreshed != null) {	onViewRefreshed (this);}
		}

        public void RemoveView(NumberLinePoint _point)
        {
            // Find the corresponding HeadMark
            HeadMarkView view = headMarkViewPool.Where(h => h.NumberLinePoint == _point).FirstOrDefault();
            if (view == null)
            {
                return;
            }

            headMarkList.Remove(_point);
            // Dropping the reference keeps ChangeSelectedHeadMarkView from calling SetSelected on
            // this destroyed view later.
            if (lastSelectedHeadMarkView == view)
            {
                lastSelectedHeadMarkView = null;
            }

            // Remove the selection
            view.onSelected -= ChangeSelectedHeadMarkView;

            // Remove the point
            headMarkViewPool.Remove(view);
            view.Destroy();

            // If the removed view was last, the new last view takes the outline: removing B from
            // views A, B makes A current.
            SetCurrentPointView();
            RefreshHeadMarksInScreen();

            if (onViewRefreshed != null) {	onViewRefreshed (this);}
        }

        public void ClearViews(Strategy.StrategyData data = null)
        {
            lastSelectedHeadMarkView = null;

            // No data or an empty point list removes every view; otherwise only views whose point
            // is missing from data.Points are removed.
            if (data == null || data.Points.Count < 1)
            {
                headMarkList.Clear();
                foreach (HeadMarkView view in headMarkViewPool)
                {
                    view.onSelected -= ChangeSelectedHeadMarkView;
                    view.Destroy();
                }

                headMarkViewPool.Clear();
            }
            else
            {
                // ToList iterates a copy, because removing from headMarkViewPool while enumerating
                // it would throw.
                foreach (HeadMarkView view in headMarkViewPool.ToList())
                {
                    NumberLinePoint tempPoint = view.NumberLinePoint;
                    if (!data.Points.Contains(tempPoint))
                    {
                    	view.onSelected -= ChangeSelectedHeadMarkView;
                        view.Destroy();
                        headMarkViewPool.Remove(view);
						headMarkList.Remove(tempPoint);
					}
                }
            }

            RefreshHeadMarksInScreen();

            if (onViewRefreshed != null) {	onViewRefreshed (this);}
		}

        private void SetCurrentPointView()
        {
            // If there is no point
            if (headMarkViewPool.Count < 1)
            {
                // Set the current point to be unselected if it exist
                // otherwise do nothing
                if (currentPointHeadMarkView != null)
                {
                    currentPointHeadMarkView.SetAsCurrentPoint(false);
                }

                return;
            }

            // Select the last point in the lit
            HeadMarkView latestPointView = headMarkViewPool[headMarkViewPool.Count - 1];

            // Nothing changes when the last view is already current, so repeated calls leave the
            // outline alone.
            if (latestPointView != currentPointHeadMarkView)
            {
                // Unselected the previous current point if it exists
                if (currentPointHeadMarkView != null)
                {
                    currentPointHeadMarkView.SetAsCurrentPoint(false);
                }

                // Set the point as current
                latestPointView.SetAsCurrentPoint(true);
                currentPointHeadMarkView = latestPointView;
            }
        }

        private void ChangeSelectedHeadMarkView(HeadMarkView selected)
        {
            // Reselecting the same view keeps it selected instead of deselecting it.
            if (lastSelectedHeadMarkView == selected)
            {
                return;
            }

            if (lastSelectedHeadMarkView != null)
            {
                lastSelectedHeadMarkView.SetSelected(false);
            }

            lastSelectedHeadMarkView = selected;
        }

        public HeadMarkView GetHeadMarkView(NumberLinePoint _graduationInfo)
        {
            // A null point returns null without scanning the pool.
            if (_graduationInfo == null) { return null; }

            return headMarkViewPool.Where(h => h.NumberLinePoint == _graduationInfo).FirstOrDefault();
        }

        private void RefreshHeadMarksInScreen()
        {
            headMarksInScreen.Clear();

            NumberLineUtils.GetGraduationsInScreen(numberLine, headMarkList, ref headMarksInScreen);

            DisplayHeadMarks(headMarksInScreen);
        }

        public void NumberLineUpdated(INumberLine _numberline)
        {
            RefreshHeadMarksInScreen();
        }
    }
}
