/*
 * Runs the digipad: it turns pressed keys into a decimal number, shows one cell per digit, and
 * checks the number either as a session code or as a teacher code. Init must run first, because it
 * creates the skin prefab, links its keys to AddToCode through DigipadLinker and sizes the cell
 * array. AddToCode, DeleteLastAdded and Clear keep enteredCode, currentDigitIdx and cells in step.
 * VerifyCode opens the matching session screen or turns on teacher mode; on failure it fires the
 * Error trigger and CallbackOnError. SetProfCode switches between the two modes, which differ in
 * digit count, auto verification and hiding.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TalreLin.AccountServices.Localization;
using TalreLin.AccountServices.TeacherAccess;
using TalreLin.School.Core.Curriculum;
using TalreLin.School.Core.Progression;
using TalreLin.School.Hub.Customizable;
using TalreLin.School.Hub.Extensions;
using TalreLin.School.Hub.Navigation;
using TalreLin.School.Hub.ScreenCreation;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;
using TalreLin.Analytics;
using TalreLin.School.Hub.StateMachineBehaviour;

namespace TalreLin.School.Hub.Digipad
{
    public class DigicodeManager : MonoBehaviour
    {
        public delegate void DigicodeEventType();

        /// <summary>
        /// Raised after a teacher code is accepted; Init subscribes navigator.HideDigipad to it.
        /// </summary>
        public event DigicodeEventType CallbackOnValidateProfCode;

        public event DigicodeEventType CallbackOnError;

        [Inject]
        private HubConfig config;

        [Inject]
        private StatusManager status;

        [Inject]
        private SessionCodeManager sessionCodeManager;

        [Inject]
        private IInstantiator instantiator;

        [Inject]
        private TeacherMode teacherMode;

        [Inject]
        private IAnalytics analytics;

        private GameObject[] cells;
        /// <summary>
        /// Digits build up in base ten. Keys 4, 0, 7 give 4, then 40, then 407. Leading zeros
        /// vanish, so keys 0, 0, 7 give 7.
        /// </summary>
        private int enteredCode;
        private bool found;
        private ISceneryLinker sceneryLinker;

        [SerializeField]
        private NavigationManager navigator;

        [SerializeField]
        private uint nbDigitSession;

        [SerializeField]
        private uint nbDigitProf;

        /// <summary>
        /// Count of filled cells, which is also the index of the next free slot in cells.
        /// </summary>
        private uint currentDigitIdx = 0;

        private bool isTeacherCode;

        [SerializeField]
        private Transform codeDisplayer;

        [SerializeField]
        private bool autoVerifySession;

        [SerializeField]
        private bool autoVerifyProf;

        [SerializeField]
        private bool hideCodeSession;

        [SerializeField]
        private bool hideCodeProf;

        [Header("Skinning of search bar")]
        [SerializeField]
        private Image validateContour;

        [SerializeField]
        private Image validate;

        [SerializeField]
        private Animator digipadAnimator;

        [SerializeField]
        private Sprite validateContourProf;

        [SerializeField]
        private Sprite validateContourNormal;

        [SerializeField]
        private Sprite validateProf;

        [SerializeField]
        private Sprite validateNormal;

        [SerializeField]
        private Animator digipadAnim;

        [SerializeField]
        private Text explanation;

        [SerializeField]
        private RectTransform digipadContainer;

        [SerializeField]
        private SessionHubManager m_sessionHubManager;

        [SerializeField]
        private EventTrigger magnifierMainScreenTrigger;

        private DigipadSkinner skinner;

        private TeacherMode.TeacherModeEvent callbackProfMode;

        private uint NbDigit
        {
            get
            {
                return isTeacherCode ? nbDigitProf : nbDigitSession;
            }
        }

        private bool AutoVerif
        {
            get
            {
                return isTeacherCode ? autoVerifyProf : autoVerifySession;
            }
        }

        private bool HideCode
        {
            get
            {
                return isTeacherCode ? hideCodeProf : hideCodeSession;
            }
        }

        public bool DigipadVisible
        {
            get
            {
                return digipadAnimator.GetBool("Displayed");
            }
        }

        private void Start()
        {
            // Each time the digipadAnim state machine enters the state that carries
            // StateMachineEventTrigger, the keys are reskinned for normal code entry.
            digipadAnim.GetBehaviour<StateMachineEventTrigger>().StateEnter.AddListener(
                () =>
                {
                    SkinnKeys(false);
                });
            // Turning teacher mode off puts the keys back to the Kid aspect, while turning it on
            // does nothing here. skinner is only set by Init, so this needs Init to have run.
            callbackProfMode = (activated) =>
            {
                if (!activated)
                {
                    skinner.ReSkinnAll(DigipadSkinner.Aspect.Kid);
                }
            };
            teacherMode.onTeacherModeChanged += callbackProfMode;
        }

        private void OnDestroy()
        {
            // Unsubscribing works because the same delegate instance kept in callbackProfMode is
            // removed; a new lambda would not match.
            teacherMode.onTeacherModeChanged -= callbackProfMode;
        }

        public void Init(ISceneryLinker _sceneryLinker)
        {
            sceneryLinker = _sceneryLinker;

            // The prefab is created through the Zenject instantiator so that its injections are
            // filled, then stretched inside digipadContainer.
            var skinnObject = instantiator.InstantiatePrefab(config.digipadSkinn);
            skinnObject.AddRectransform(digipadContainer).Stretch().name = "DigiPad";
            skinner = skinnObject.GetComponent<DigipadSkinner>();

            // SetProfCode(false) starts a reskin one second later, and SkinnKeys(false) below also
            // reskins at once.
            SetProfCode(false);
            enteredCode = 0;
            currentDigitIdx = 0;
            // The array gets the larger of the two digit counts so it can hold a code in either
            // mode; for example, 4 and 5 give 5 slots.
            cells = new GameObject[nbDigitSession > nbDigitProf ? nbDigitSession : nbDigitProf];
            SkinnKeys(false);
            digipadAnim.Rebind();
            // Every Init call adds another subscription here and another click entry below.
            CallbackOnValidateProfCode += navigator.HideDigipad;
            magnifierMainScreenTrigger.gameObject.SetActive(config.displayMagnifier);

            skinnObject.GetComponent<DigipadLinker>().Link(AddToCode);

            // Clicking the magnifier on the main screen opens the digipad.
            EventTrigger.Entry entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.PointerClick;
            entry.callback.AddListener((data) =>
                                       {
                                           navigator.ShowDigipad();
                                       });
            magnifierMainScreenTrigger.triggers.Add(entry);
        }

        public void SetProfCode(bool _isProf)
        {
            isTeacherCode = _isProf;

            // Entering teacher-code entry reskins at once, while leaving it waits for the
            // coroutine.
            if (_isProf)
                SkinnKeys(_isProf);
            else
                StartCoroutine(ResetSkinnKeys_Coroutine());
        }

        private void SkinnKeys(bool _isProfAsked)
        {
            validateContour.sprite = _isProfAsked ? validateContourProf : validateContourNormal;
            validate.sprite = _isProfAsked ? validateProf : validateNormal;

            // ProfCode while a teacher code is asked; otherwise Prof if teacher mode is already
            // active, else Kid.
            skinner.ReSkinnAll(_isProfAsked ? DigipadSkinner.Aspect.ProfCode : teacherMode.Active ? DigipadSkinner.Aspect.Prof : DigipadSkinner.Aspect.Kid);

            if (_isProfAsked)
            {
                explanation.enabled = true;
                // This branch runs only when _isProfAsked is true, so the teacher-mode explanation
                // is the one shown.
                explanation.text = _isProfAsked ? LegacyLocalizationManager.Get("TalreLin.Hub.ExplainEnterTeacherMode") : LegacyLocalizationManager.Get("Gym.Hub.ExplainEnterCodeForSession");
            }
            else
            {
                explanation.enabled = false;
            }
        }

        private IEnumerator ResetSkinnKeys_Coroutine()
        {
            var timer = Time.time;
            // Waits about one second of Time.time, checking at the end of each frame, so the wait
            // follows Time.timeScale.
            while (Time.time - timer < 1f)
            {
                yield return new WaitForEndOfFrame();
            }

            SkinnKeys(false);
        }

        public void AddToCode(DigicodeKey _key)
        {
            // Once the code is full, further keys are ignored until a digit is deleted or the code
            // is cleared.
            if (currentDigitIdx >= NbDigit)
            {
                return;
            }

            if (currentDigitIdx > 0)
            {
                // Resets the previous newest cell to the plain aspect so that only the newest one
                // can carry the last-key colour.
                skinner.ReSkinnOneKey(cells[currentDigitIdx - 1].transform, teacherMode.Active ? DigipadSkinner.Aspect.Prof : DigipadSkinner.Aspect.Kid);
            }

            // When hiding, the cell is a copy of the hidden template; otherwise it is a copy of
            // the pressed key itself, showing the same digit.
            var cell = instantiator.InstantiatePrefab(HideCode ? skinner.HiddenCodeTemplate : _key.gameObject);
            skinner.ReSkinnOneKey(cell.transform, teacherMode.Active ? DigipadSkinner.Aspect.Prof : DigipadSkinner.Aspect.Kid);

            if (!isTeacherCode)
            {
                skinner.ApplyLastKeySkinn(cell);
            }

            LayoutElement layout = cell.AddComponent<LayoutElement>();
            layout.preferredWidth = 70;
            layout.minWidth = 50;
            // With worldPositionStays set to true, the cell keeps its world transform, which is
            // why its scale and z position are reset just after.
            cell.transform.SetParent(codeDisplayer, true);
            cell.GetComponent<RectTransform>().sizeDelta = new Vector2(70, 70);
            // The cell is stored at the current index, and then the index moves on.
            cells[currentDigitIdx++] = cell;

            cell.transform.localScale = Vector3.one;
            var cpos = (cell.transform as RectTransform).localPosition;
            cpos.z = 0;
            (cell.transform as RectTransform).localPosition = cpos;

            enteredCode *= 10;
            enteredCode += (int)_key.keyValue;
            // Turns on from the second digit and is updated again by DeleteLastAdded.
            digipadAnimator.SetBool("2DigitOrMore", currentDigitIdx >= 2);

            // Auto verification runs exactly when the last digit of the current mode is entered.
            if (AutoVerif && currentDigitIdx == NbDigit)
            {
                VerifyCode();
            }
        }

        public void DeleteLastAdded()
        {
            if (currentDigitIdx > 0)
            {
                // Integer division drops the last digit, so 407 becomes 40.
                enteredCode /= 10;
                // The index is lowered first, so the cell destroyed is the last filled one.
                Destroy(cells[--currentDigitIdx]);
                cells[currentDigitIdx] = null;

                // In session mode, the cell that is now newest gets the last-key colour back.
                if (!isTeacherCode && currentDigitIdx > 0)
                {
                    skinner.ApplyLastKeySkinn(cells[currentDigitIdx - 1]);
                }

                if (found)
                {
                    found = false;
                }
            }
            digipadAnimator.SetBool("2DigitOrMore", currentDigitIdx >= 2);
        }

        public void Clear()
        {
            enteredCode = 0;
            found = false;

            if (currentDigitIdx != 0)
            {
                // Destroys the filled cells from the last one down; slots beyond currentDigitIdx
                // are already null.
                for (int i = (int)currentDigitIdx - 1; i >= 0; --i)
                {
                    Destroy(cells[i]);
                    cells[i] = null;
                }
            }
            currentDigitIdx = 0;
        }

        public void VerifyCode()
        {
            // Stays true unless the branch for the current mode accepts the code.
            bool error = true;

            if (!isTeacherCode)
            {
                var session = sessionCodeManager.GetSessionFromCode(enteredCode);
                if (session != null)
                {
                    error = false;
                    found = true;
                    // Captured before ChangeScreen so the Load callback knows where the code was
                    // entered. StartedSessions maps to StartedSessionList, and every other screen
                    // maps to Main.
                    var validateFromScreen = navigator.CurrentScreen;
                    // The Load callback hides and clears the digipad, unlocks and builds the
                    // session, records its chapter, theme and session indices and the scroll
                    // position, and then refreshes the scenery.
                    navigator.ChangeScreen(ScreenType.SessionBasic,
                        Load: () =>
                        {
                            QuickHide();
                            Clear();
                            status.Status.UnlockSessionWithDigicode(session);

                            m_sessionHubManager.ConstructSession(session,
                                validateFromScreen == ScreenType.StartedSessions ?
                                StatusInfo.FromPath.StartedSessionList :
                                StatusInfo.FromPath.Main);
                            m_sessionHubManager.CheckIntermediateAccess(status.Status, session);

                            status.LastOpenedChapterID = session.Theme.Chapter.Index;
                            status.LastOpenedThemeInChapterID = session.Theme.Index;
                            status.LastOpenedSessionInThemeID = session.Index;
                            status.MainScroll = sceneryLinker.SavablePosition;
                            sceneryLinker.Refresh();
                        });
                }
            }
            else
            {
                if (teacherMode.TryToActivate(enteredCode))
                {
                    error = false;
                    found = true;
                    // The delayed reskin only starts when the event has a subscriber, which Init
                    // always adds. SetProfCode(false) below then starts a second delayed reskin.
                    if (CallbackOnValidateProfCode != null)
                    {
                        CallbackOnValidateProfCode();
                        StartCoroutine(ResetSkinnKeys_Coroutine());
                    }
                    Clear();
                    SetProfCode(false);
                }
            }

            if (error)
            {
                digipadAnimator.SetTrigger("Error");

                if (CallbackOnError != null)
                {
                    CallbackOnError();
                }
            }

            // Logged on every verification, with whether the code matched and which mode was used.
            analytics.LogEvent("Verify Banana Code", new Dictionary<string, object>
            {
                { "right_code", !error },
                { "teacher_code", isTeacherCode }
            });
        }

        /// <summary>
        /// Speeds up the disappearing animation by the multiplier, then restores the speed to 1
        /// after the wait.
        /// </summary>
        public void Hide(float speedMultiplicator = 1f)
        {
            StartCoroutine(Hide_Coroutine(speedMultiplicator));
        }

        public void QuickHide()
        {
            digipadAnimator.SetTrigger("QuickHide");
            digipadAnimator.SetBool("Displayed", false);
        }

        private IEnumerator Hide_Coroutine(float speedMultiplicator)
        {
            digipadAnimator.SetFloat("DisappearingSpeed", speedMultiplicator);
            digipadAnimator.SetBool("Displayed", false);
            // The wait is (1 / animator speed) × multiplier; with a speed of 1 and a multiplier of
            // 2, that is 2 seconds.
            yield return new WaitForSeconds(1.0f / digipadAnimator.speed * speedMultiplicator);
            digipadAnimator.SetFloat("DisappearingSpeed", 1f);
        }
    }
}
