/*
 * Base MonoBehaviour for hub screens that show lists. Zenject fills the protected service fields.
 * A subclass stores its teacher-mode handler in addedOnProfModChange, and OnDestroy unsubscribes
 * that handler. After rebuilding a list, subclasses start UpdateResizingAtEndOfFrame to refresh
 * the list's layout and put back a saved scroll position.
 */
using System.Collections;
using System.Collections.Generic;
using TalreLin.AccountServices.TeacherAccess;
using TalreLin.School.Core.Curriculum;
using TalreLin.School.Core.Progression;
using TalreLin.School.Hub.Customizable;
using TalreLin.School.Hub.Navigation;
using TalreLin.School.Utilities;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

namespace TalreLin.School.Hub.ScreenCreation
{
    public class ScreenViewList : MonoBehaviour
    {
        #region  (Injections)
        [Inject] protected ICurriculum curriculum;
        [Inject] protected HubManager hubManager;
        [Inject] protected ActivityViewManager activityManager;
        [Inject] protected readonly TeacherMode teacherMode;
        [Inject] protected IInstantiator instantiator;
        [Inject] protected StatusManager status;
        [Inject] protected ProgressionStatusManager progressionStatusManager;
        [Inject] protected HubPresset settings;
        #endregion
        #region EditorFields
        [SerializeField] protected ScrollRect startedSessionListScrollRect;
        [SerializeField] protected NavigationManager navigator;
        #endregion
        /// <summary>
        /// Must hold the exact delegate instance that was subscribed to
        /// teacherMode.onTeacherModeChanged, because removing a different lambda instance would
        /// leave the handler attached.
        /// </summary>
        protected TeacherMode.TeacherModeEvent addedOnProfModChange;
        protected bool setBookDownloadable;
        void OnDestroy()
        {
            teacherMode.onTeacherModeChanged -= addedOnProfModChange;
        }
        /// <summary>
        /// _value is a vertical normalized position, where 0 is the bottom of the scroll content
        /// and 1 is the top.
        /// </summary>
        protected IEnumerator UpdateResizingAtEndOfFrame(GameObject _toReactivate, ScrollRect _scrollRect, float _value = 0f)
        {
            yield return new WaitForEndOfFrame();
            // Turning the object off and back on after the frame's content changes makes its
            // components re-run their enable logic, which refreshes the resized layout.
            _toReactivate.SetActive(false);
            _toReactivate.SetActive(true);

            // The position is set again after each of three end-of-frame waits, so it stays where
            // it was put even if the layout in those frames moves the content.
            if (_scrollRect != null)
            {
                yield return new WaitForEndOfFrame();
                _scrollRect.verticalNormalizedPosition = _value;
                yield return new WaitForEndOfFrame();
                _scrollRect.verticalNormalizedPosition = _value;
                yield return new WaitForEndOfFrame();
                _scrollRect.verticalNormalizedPosition = _value;
            }
        }

    }
}
