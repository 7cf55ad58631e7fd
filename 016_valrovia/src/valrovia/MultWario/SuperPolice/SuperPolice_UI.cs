/*
 * Drives the SuperPolice HUD: score, a row of remaining police-car icons, the day/night and
 * reminder animators, and the number line for one multiplication table. CreateNumberLineNumbers
 * builds hidden entries for a table, SetupNumberLine then reveals a range of them, optionally
 * after a centred preview, and the miss and correct feedbacks find entries by value. InitUI resets
 * score, icons and running coroutines between rounds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using System.Linq;

namespace VALROVIA.MultWario.SuperPolice
{
    public class SuperPolice_UI : MonoBehaviour
    {
        #region Variables 

        [Inject]
        private DiContainer injector;

        [SerializeField]
        Animator myAnimator;

        [SerializeField]
        Animator remindAnimator;
        bool isNight;

        [SerializeField]
        private GameObject p_GameComplete;

        [SerializeField]
        Text text_TableNumber;

        [SerializeField]
        GameObject playerUI;

        [SerializeField]
        GameObject p_carCountCar;

        [SerializeField]
        Transform carCountGroup;

        [SerializeField]
        private Transform numberLineGroup;

        [SerializeField]
        private Transform wantedNumbersGroup;

        [SerializeField]
        private GameObject p_numberLineNumber;

        private GameObject[] numberLineList;

        List<GameObject> carCountCarList = new List<GameObject>();

        int myScore;

        [SerializeField]
        Text textScore;

        [SerializeField]
        private AudioClip auNewsFlashSwoosh;

        int oldTableNumber;

        float numberLineWidth;

        #endregion
        #region Mains

        public void InitUI()
        {
            // Stops any number-line reveal or game-complete colour loop still running.
            StopAllCoroutines();
            PlayDayNightAnimation("day");
            PlayRemindAnimation("idle");
            myScore = 0;
            // Score is shown with an x suffix, starting at 0x.
            textScore.text = myScore.ToString() + "x";

            if (carCountCarList != null)
            {
                foreach (var c in carCountCarList)
                {
                    Destroy(c);
                }

            }
            carCountCarList.Clear();
        }
        public void SetTableNumber(int num)
        {
            text_TableNumber.text = num.ToString();
        }

        public void ShowHideUI(bool b)
        {
            playerUI.gameObject.SetActive(b);
        }

        public void SetCarCount(int count)
        {
            if(carCountCarList.Count > 0)
            {
                foreach (var v in carCountCarList)
                {
                    Destroy(v);
                }
                carCountCarList.Clear();
            }
            // Icons sit 35 units apart from x 0, and at night their images and particles get a
            // light grey tint.
            for (int i = 0; i < count; i++)
            {
                var car = Instantiate(p_carCountCar);
                car.transform.SetParent(carCountGroup, false);
                car.GetComponent<RectTransform>().anchoredPosition = new Vector2(35 * i, 0);
                // isNight holds the last PlayDayNightAnimation call, so that call must come first
                // for the tint to apply.
                if (isNight)
                {
                    foreach (var im in car.GetComponentsInChildren<Image>())
                    {
                        im.color = new Color(0.9f,0.9f,0.9f);
                    }

                    var ps = car.GetComponentInChildren<ParticleSystem>().main;
                    ps.startColor = new Color(0.9f, 0.9f, 0.9f);
                }
                carCountCarList.Add(car);
            }
        }

        public bool ReducePoliceCarCount()
        {
            // Returns false when no icon is left; otherwise the last icon hides its images, plays
            // its particles and is destroyed 0.3 seconds later.
            if(carCountCarList.Count <= 0)
            {
                return false;
            }
            var car = carCountCarList[carCountCarList.Count-1];
            foreach (var im in car.GetComponentsInChildren<Image>())
            {
                im.enabled = false;
            }

            car.GetComponentInChildren<ParticleSystem>().Play();
            Destroy(car, .3f);
            carCountCarList.RemoveAt(carCountCarList.Count -1);

            return true;
        }
        public void CreateNumberLineNumbers(int num)
        {
            // The same table is not rebuilt; oldTableNumber starts at 0, so a first call with 0
            // builds nothing.
            if (oldTableNumber == num)
            {
                return;
            }


            oldTableNumber = num;

            if (numberLineList != null)
            {
                foreach (var v in numberLineList)
                {
                    Destroy(v);
                }
            }

            numberLineList = new GameObject[MultWario_Manager.MaxMultiplier];

            for (int i = 0; i < MultWario_Manager.MaxMultiplier; i++)
            {
                // Created through the Zenject container so the prefab receives injection; entry i
                // holds num * (i + 1), so table 3 gives 3, 6, 9 and so on.
                var number = injector.InstantiatePrefab(p_numberLineNumber);
                number.transform.SetParent(numberLineGroup, false);
                number.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
                number.GetComponent<SuperPolice_NumberLineNum>().SetNumberTextNumber(oldTableNumber * (i + 1));
                numberLineList[i] = number;
            }

            // Every entry stays hidden until SetupNumberLine reveals a range.
            for (int i = 0; i < MultWario_Manager.MaxMultiplier; i++)
            {
                numberLineList[i].SetActive(false);
            }
        }

        public void SetupNumberLine(int _startMult, int _endMult, bool hideNum = false, bool ShowInCenter = false)
        {
            StartCoroutine(SetupNumberLineCoroutine(_startMult, _endMult, hideNum, ShowInCenter));
        }

        private IEnumerator SetupNumberLineCoroutine(int _startMult, int _endMult, bool hideNum, bool ShowInCenter)
        {
            // _startMult becomes a zero-based index while _endMult stays an exclusive bound, so
            // multipliers _startMult through _endMult are shown; CreateNumberLineNumbers must have
            // run first.
            _startMult--;
            foreach (var n in numberLineList)
            {
                n.SetActive(false);
            }

            if (ShowInCenter)
            {
                yield return StartCoroutine(ShowNumberInCenterCoroutine(_startMult, _endMult));
            }

            // Centres the row at a 65-unit pitch; for multipliers 2 to 5 the integer start is
            // -65*4/2+32 = -98, giving x -98, -33, 32 and 97.
            var numberLineStartPos = -65 * (_endMult - _startMult) / 2 + 32;

            for (int i = _startMult; i < _endMult; i++)
            {
                var number = numberLineList[i];

                number.SetActive(true);

                if (ShowInCenter)
                {
                    MultWario_SoundManager.PlaySoundInTarget(number, MultWario_SoundManager.Sources.Au_Swoosh2);
                }

                // Reparents back to numberLineGroup, since the centred preview moves entries under
                // wantedNumbersGroup.
                number.transform.SetParent(numberLineGroup);

                number.GetComponent<SuperPolice_NumberLineNum>().SetNewPosition(numberLineStartPos + 65 * (i - _startMult), 0, 1300);
                number.GetComponent<SuperPolice_NumberLineNum>().SetNewScale(.45f, 4);
                number.transform.eulerAngles = new Vector3(0, 0, 5);

                // Entries appear 0.1 seconds apart.
                yield return new WaitForSeconds(0.1f);

                if (hideNum)
                {
                    number.GetComponent<SuperPolice_NumberLineNum>().SetNumberTextNumber();
                }
            }

        }

        private IEnumerator ShowNumberInCenterCoroutine(int _startMult, int _endMult)
        {
            for (int i = _startMult; i < _endMult; i++)
            {
                var n = numberLineList[i];
                n.SetActive(true);
                n.transform.SetParent(wantedNumbersGroup);
                // Spreads entries evenly from x -220 to 220; four entries are about 146.7 apart,
                // at -220, -73.3, 73.3 and 220.
                var width = 440f / (_endMult - _startMult - 1);
                n.GetComponent<SuperPolice_NumberLineNum>().InitPosition(new Vector2(-220 + width * (i - _startMult), 0));
                n.transform.localScale = new Vector2(1, 1);
                n.transform.eulerAngles = Vector3.zero;
            }

            PlayRemindAnimation("new_sequence");
            MultWario_SoundManager.PlayASound(0, auNewsFlashSwoosh);
            // The reveal that started this coroutine waits out this 3-second hold before moving
            // the entries.
            yield return new WaitForSeconds(3);
        }
        public void PlayMissNumberFeedback(int num)
        {
            // Matches by the entry's stored value, not its index; a value missing from the table
            // does nothing.
            var o = numberLineList.Where(n => n.GetComponent<SuperPolice_NumberLineNum>().GetNumber() == num).FirstOrDefault();

            if (o == null)
            {
                return;
            }

            o.GetComponent<SuperPolice_NumberLineNum>().PlayAnimation("miss");

        }

        public void PlayCorrectNumberFeedback(int num)
        {
            // Uses the same lookup as the miss feedback but plays complete.
            var o = numberLineList.Where(n => n.GetComponent<SuperPolice_NumberLineNum>().GetNumber() == num).FirstOrDefault();

            if (o == null)
            {
                return;
            }

            o.GetComponent<SuperPolice_NumberLineNum>().PlayAnimation("complete");

        }

        public void AddScore(int score)
        {
            myScore += score;
            textScore.text = myScore.ToString() + "x";
        }
        public void PlayDayNightAnimation(string trigger)
        {
            myAnimator.SetTrigger(trigger);
            // Any trigger other than day counts as night.
            isNight = trigger != "day";
        }

        public void PlayRemindAnimation(string trigger)
        {
            remindAnimator.SetTrigger(trigger);
        }

        public void GameComplete()
        {
            PlayRemindAnimation("win");
            StartCoroutine(GameCompleteColorCrorou(p_GameComplete.GetComponentInChildren<Text>()));
        }

        IEnumerator GameCompleteColorCrorou(Text text)
        {
            // Recolours the text every 0.15 seconds with random hue and saturation at full
            // brightness, until the panel is deactivated or InitUI stops all coroutines.
            while (p_GameComplete.active)
            {
                yield return new WaitForSeconds(.15f);
                text.color = UnityEngine.Random.ColorHSV(0, 1f, 0, 1, 1, 1f);
            }
        }

        #endregion
    }
}
