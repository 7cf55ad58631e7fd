/*
 * Drives one customer of the pancake game: it walks in to a queue slot, opens its mouth to a
 * height set by a multiplier, closes and chews, shows a speech bubble, and on a good or bad answer
 * spawns gold or vomit through Pancake before walking out and destroying itself. FixedUpdate calls
 * MouthMove and Walk on each physics step. OpenCloseMouth only sets targets and flags through a
 * coroutine. MouthMove then moves the mouth toward them and, once it arrives, starts the automatic
 * close or the chew, and the end of the chew runs the stored action. The Animator and the
 * code-driven mouth take turns: code turns the Animator off to move the mouth, and PlayAnimation
 * turns it back on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Zenject;

namespace VALROVIA.MultWario.Pancake
{
    public class Pancake_Customer : MonoBehaviour
    {
        Pancake main;

        public CustomerTypes customerType;
        /// <summary>
        /// Stays -1 until SetNumber assigns the number this customer shows in its speech bubble.
        /// </summary>
        [HideInInspector] public int answerNumber = -1;

        RectTransform myRect;

        [SerializeField] Transform root;
        [SerializeField] RectTransform mouthLenghtRect;
        [SerializeField] Animator animator;
        public Animator CurrentAnimator
        {
            get
            {
                return animator;
            }
        }
        [SerializeField] GameObject p_Mouth;

        /// <summary>
        /// eatZoneCol is the customer's own collider, switched from outside through
        /// EnableEatZoneCol. mouthCol sits on the mouth and is turned on only by a close. Both
        /// start disabled.
        /// </summary>
        Collider2D eatZoneCol;
        Collider2D mouthCol;

        IEnumerator openCloseMouthCoroutine;

        RectTransform mouthRect;
        /// <summary>
        /// Y position of the mouth after its last code-driven move. IsMouthOpened counts the mouth
        /// as open above 5, and the value holds while the mouth is still.
        /// </summary>
        float lastMouthYpos;
        Vector2 mouthTargePosition;
        float mouthSpeed;

        /// <summary>
        /// canMoveMouth means the mouth is still travelling, autoCloseMouth means it should close
        /// once fully open, and startChew means chewing should begin once it is closed.
        /// </summary>
        bool canMoveMouth;
        bool autoCloseMouth;
        bool startChew;

        public Transform eatPoint;
        Transform remindPancakePanel;
        RectTransform remindPancakePanelRect;
        [SerializeField] GameObject p_pancakeRemind;
        [SerializeField] Transform speechTransform;
        Text text_Speech;

        [HideInInspector] public int myMultiplier;
        int goldCount;

        void Awake()
        {
            main = FindObjectOfType<Pancake>();
            myRect = GetComponent<RectTransform>();

            mouthRect = p_Mouth.GetComponent<RectTransform>();

            // Only the boss gets the reminder-pancake panel, which is the first child of eatPoint.
            // For other customers it stays null, and every use checks for that.
            if(customerType == CustomerTypes.Boss)
            {
                remindPancakePanel = eatPoint.transform.GetChild(0);
                remindPancakePanelRect = remindPancakePanel.GetComponent<RectTransform>();
            }

            eatZoneCol = GetComponent<Collider2D>();
            eatZoneCol.enabled = false;
            mouthCol = p_Mouth.GetComponent<Collider2D>();
            mouthCol.enabled = false;

            // The speech bubble starts hidden at scale zero until SetSpeechText scales it up.
            text_Speech = speechTransform.transform.GetChild(0).GetComponent<Text>();
            speechTransform.localScale = Vector3.zero;
        }

        bool startMove;
        Vector2 targetPos;
        [SerializeField] float moveSpeed;
        /// <summary>
        /// Sends the customer to queue slot queueCount, whose x is 150 + 80 * queueCount, so slot 2
        /// gives 310. The boss ignores _goldCount and always pays 15 gold. customerInAction runs
        /// once the customer arrives.
        /// </summary>
        public void Init(int queueCount, int _goldCount, System.Action customerInAction = null)
        {
            goldCount = _goldCount;
            if (customerType == CustomerTypes.Boss) goldCount = 15;
            startMove = true;
            OnCustomerInAction = customerInAction;
            targetPos = new Vector2(150 + 80 * queueCount, myRect.anchoredPosition.y);
            PlayAnimation("walk");
        }

        void FixedUpdate()
        {
            MouthMove();
            Walk();
        }

        public void EnableEatZoneCol(bool b)
        {
            eatZoneCol.enabled = b;
        }

        public bool IsMouthOpened()
        {
            return lastMouthYpos > 5;
        }

        void MouthMove()
        {
            if(canMoveMouth)
            {
                // The Animator is switched off while code positions the mouth, and PlayAnimation
                // switches it back on.
                if(CurrentAnimator.enabled) CurrentAnimator.enabled = false;
                mouthRect.anchoredPosition = Vector2.MoveTowards(mouthRect.anchoredPosition, mouthTargePosition, mouthSpeed * Time.deltaTime);
                lastMouthYpos = mouthRect.anchoredPosition.y;

                // The mouth strip, and for the boss the reminder panel, are stretched to the
                // mouth's y plus 8, so they grow and shrink with the opening.
                float rectHeight = mouthRect.anchoredPosition.y + 8;
                mouthLenghtRect.sizeDelta = new Vector2(mouthLenghtRect.sizeDelta.x, rectHeight);
                if(remindPancakePanel != null) remindPancakePanelRect.sizeDelta = new Vector2(remindPancakePanelRect.sizeDelta.x, rectHeight);

                // Within 0.05 units the move counts as done, and the next step takes the else
                // branch.
                if(Vector2.Distance(mouthRect.anchoredPosition, mouthTargePosition) < 0.05f)
                {
                    canMoveMouth = false;
                    return;
                }
            }
            else
            {
                // After a full opening that was asked to close itself, start a close with chewing
                // on, and pass the stored finish action on to that close.
                if(autoCloseMouth)
                {
                    autoCloseMouth = false;
                    OpenCloseMouth(0, false, true, false, chewFinishedAction);
                    return;
                }

                // Runs after a close has finished. Only the active children of the reminder panel
                // are destroyed.
                if(startChew)
                {
                    if (remindPancakePanel != null)
                    {
                        foreach(Transform trans in remindPancakePanel)
                        {
                            if(trans.gameObject.active)
                            {
                                Destroy(trans.gameObject);
                            }
                        }
                    }
                    StartCoroutine(ChewingAnimeCorou());
                }
            }
        }

        void Walk()
        {
            if (!startMove) return;

            // Walking in ends as soon as x is at or below the target, which plays idle and calls
            // the arrival action. Walking out destroys the customer once x reaches the target or
            // more.
            if (!isOut)
            {
                if(myRect.anchoredPosition.x <= targetPos.x)
                {
                    startMove = false;
                    PlayAnimation("idle");
                    if (OnCustomerInAction != null) OnCustomerInAction();
                    return;
                }
            }
            else
            {
                if(myRect.anchoredPosition.x >= targetPos.x)
                {
                    Destroy(gameObject);
                }
            }

            myRect.anchoredPosition = Vector3.MoveTowards(myRect.anchoredPosition, targetPos, moveSpeed * Time.deltaTime);
        }

        public void OpenCloseMouth(int multiplier, bool closeMouth = false, bool chew = true, bool showRemind = false, System.Action action = null)
        {
            // Stops a previous call whose coroutine is still waiting, so two calls never set mouth
            // targets at once. The coroutine clears this field itself when it finishes.
            if (openCloseMouthCoroutine != null) StopCoroutine(openCloseMouthCoroutine);
            openCloseMouthCoroutine = null;
            openCloseMouthCoroutine = OpenCloseMouthCrorou(multiplier, closeMouth, chew, showRemind, action);
            StartCoroutine(openCloseMouthCoroutine);
        }

        IEnumerator OpenCloseMouthCrorou(int multiplier, bool closeMouth, bool chew, bool showRemind, System.Action action)
        {
            // The mouth opens 32 units per multiplier, so multiplier 3 aims for y 96. Multiplier 0
            // closes it.
            mouthTargePosition = new Vector2(0, 32 * multiplier);
            if (CurrentAnimator.enabled)
            {
                // If an animation is running, return to idle and give it 0.1 s before the Animator
                // is turned off.
                PlayAnimation("idle");
                yield return new WaitForSeconds(0.1f);
                CurrentAnimator.enabled = false;
            }
            if(multiplier > 0)
            {
                mouthCol.enabled = false;
                // Bigger openings move faster: multiplier 3 gives 250 + 420 / 2 = 460 units per
                // second. A close does not set mouthSpeed, so it keeps the speed of the last
                // opening.
                mouthSpeed = 250 + 140 * multiplier / 2f;
                autoCloseMouth = closeMouth;

                if(showRemind)
                {
                    CreateRemindPancakes(multiplier);
                }
            }
            else
            {
                // On a close, the mouth collider turns on and the eat zone turns off. Chewing
                // after the close is requested only when chew is true.
                mouthCol.enabled = true;
                eatZoneCol.enabled = false;
                startChew = chew;
            }
            // The action is stored on every call, whether opening or closing, and runs when
            // chewing ends.
            chewFinishedAction = action;
            canMoveMouth = true;
            openCloseMouthCoroutine = null;
        }

        void CreateRemindPancakes(int count)
        {
            if (remindPancakePanel == null) return;
            for(int i = 0; i < count; i++)
            {
                GameObject go = Instantiate(p_pancakeRemind);
                go.transform.SetParent(remindPancakePanel, false);
                // Reminders stack 32 units apart, the same step the mouth opens per multiplier.
                go.GetComponent<RectTransform>().localPosition = new Vector2(0, 32 * i);
                go.SetActive(true);
            }
        }

        System.Action chewFinishedAction;
        IEnumerator ChewingAnimeCorou()
        {
            // This flag is cleared before any wait, so MouthMove on the next physics step does not
            // start a second chew. After 0.05 s the mouth collider goes off, the chew plays for
            // 0.6 s, and then the stored action runs.
            startChew = false;
            yield return new WaitForSeconds(0.05f);
            mouthCol.enabled = false;
            PlayAnimation("chew");
            yield return new WaitForSeconds(0.6f);
            if (chewFinishedAction != null) chewFinishedAction();
        }

        public void EatRemind()
        {
            PlayAnimation("eat_remind");
        }

        public void EatPrepare()
        {
            PlayAnimation("eat_prepare");
        }

        /// <summary>
        /// Stores the expected answer and the multiplier that Vomit uses for its count, then shows
        /// the number in the bubble.
        /// </summary>
        public void SetNumber(int num, int _tableNumber, int _multiplier)
        {
            answerNumber = num;
            myMultiplier = _multiplier;
            SetSpeechText(num + "");
        }

        [SerializeField] ParticleSystem fx_Good;
        [SerializeField] Color goodAnswerTextColor;
        [SerializeField] Color badAnswerTextColor;

        [Inject] VALROVIA.Glocalization.LocaleManager localeManager;
        [Inject] VALROVIA.Glocalization.LocalizationManager localizationManager;
        public void GoodAnswer()
        {
            // GetObject's result is cast with as, so a missing or non-string entry becomes null
            // and falls back to the built-in word.
            string text = localizationManager.GetObject("multwario.pancake.good", localeManager.CurrentLocaleUI) as string;
            text = string.IsNullOrEmpty(text) ? "GOOD" : text;
            SetSpeechText(text, goodAnswerTextColor);
            StartCoroutine(goodAnswerCorou());
        }

        public void BadAnswer()
        {
            string text = localizationManager.GetObject("multwario.pancake.bad", localeManager.CurrentLocaleUI) as string;
            text = string.IsNullOrEmpty(text) ? "NOOO" : text;
            SetSpeechText(text, badAnswerTextColor);
            StartCoroutine(Vomit());
        }

        IEnumerator goodAnswerCorou()
        {
            PlayAnimation("good");
            yield return new WaitForSeconds(0.1f);
            fx_Good.Play();
            // Spawns one gold per loop, 0.01 s apart: goldCount from Init, or 15 for the boss.
            for(int i = 0; i < goldCount; i++)
            {
                main.CreateAGold(transform);
                yield return new WaitForSeconds(0.01f);
            }
        }

        IEnumerator Vomit()
        {
            PlayAnimation("vomit");
            CurrentAnimator.SetBool("wrong", true);
            yield return new WaitForSeconds(0.1f);
            // Mathf.RoundToInt rounds halves to the even number. Multiplier 5 gives 2.5 → 2, so 6
            // drops; multiplier 7 gives 3.5 → 4, so 8 drops. The boss always throws 10.
            int count = Mathf.RoundToInt(myMultiplier / 2f) + 4;
            if(customerType == CustomerTypes.Boss) count = 10;
            for (int i = 0; i < count; i++)
            {
                // Random.Range on ints excludes its top value, so each drop is thrown left with an
                // x from -20 to -199 and an upward 200, starting at the customer's x just above
                // eatPoint.
                int randX = Random.Range(20, 200);
                Vector2 dir = new Vector2(-randX, 200);
                main.CreateAVomit(new Vector2(transform.position.x, eatPoint.position.y + 0.4f), dir);
                yield return new WaitForSeconds(0.03f);
            }
        }

        public void SetSpeechText(string text, Color? color = null, bool show = true)
        {
            // DOKill stops any running scale tween, so the newest call wins. SetLink ties the 0.1
            // s tween to this object's lifetime. A null color shows as black.
            speechTransform.DOKill();
            speechTransform.DOScale((show) ? Vector3.one : Vector3.zero, 0.1f).SetLink(this.gameObject);
            text_Speech.text = text;
            text_Speech.color = color ?? Color.black;
        }

        bool isOut;

        public void WalkOut()
        {
            isOut = startMove = true;
            SetSpeechText("", null, false);
            PlayAnimation("walk");
            root.DORotate(new Vector3(0, 180), 0.1f, RotateMode.Fast).SetLink(this.gameObject);
            // The exit target is x 470, walked at double speed, and Walk destroys the customer
            // there.
            targetPos = new Vector2(470, myRect.anchoredPosition.y);
            moveSpeed *= 2;
        }

        System.Action OnCustomerInAction;
        
        void PlayAnimation(string trigger)
        {
            // Turning the Animator on here is what hands the mouth back to animation after
            // code-driven movement.
            if (!CurrentAnimator.enabled) CurrentAnimator.enabled = true;
            CurrentAnimator.SetTrigger(trigger);
        }
    }
}
