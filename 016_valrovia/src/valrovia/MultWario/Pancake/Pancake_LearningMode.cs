/*
 * Runs one learning session for a times table as a fixed series of rounds on Pancake. Each time
 * Pancake reports a finished sequence, PrepareForNextOperation starts a short coroutine that picks
 * the next round from turnCount. turnCount 0 and 1 sweep the multipliers from start to end in
 * order, 2 to 4 are quizzes on that range, 5 is one challenge, and 6 to 11 are quizzes on the
 * whole table from 1. At 12 the session ends, either through OnGameCompleteAction or through
 * Pancake.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace VALROVIA.MultWario.Pancake
{
    public class Pancake_LearningMode : MonoBehaviour
    {
        Pancake main;
        Pancake_UI pancakeUI;

        public event System.Action OnGameCompleteAction;

        //Game Information
        int tableNumber;
        int multiplier; //currentMutilplier
        int startMultiplier;
        int maxMultiplier;
        int turnCount;

        IEnumerator nextOperationCroroutine;

        [SerializeField] float challengeBasicTime;
        float baseChallengeTime;
        int lastQuizMultiplier;

        void Awake()
        {
            main = FindObjectOfType<Pancake>();
            pancakeUI = FindObjectOfType<Pancake_UI>();
            // Keeps the Inspector value, so each new game computes its challenge time from that
            // value and not from the last game's result.
            baseChallengeTime = challengeBasicTime;
        }

        public void StartNewGame(int num, int _startMultiplier, int _endMultiplier)
        {
            StopAllCoroutines();
            nextOperationCroroutine = null;
            main.Init();
            tableNumber = num;
            multiplier = startMultiplier = _startMultiplier;
            maxMultiplier = _endMultiplier;
            challengeBasicTime = baseChallengeTime;
            challengeBasicTime = GetChallengeTime();
            // Uses integer division: multipliers 1 to 10 give 115 / (10 * 2 + 8) = 115 / 28 = 4
            // gold per customer.
            int count = Mathf.RoundToInt(115 / ((maxMultiplier - startMultiplier + 1) * 2 + 8));
            main.SetupCustomerGoldCount(count);
            turnCount = 0;
            main.onSequenceFinishedAction += () =>
            {
                PrepareForNextOperation();
            };
            main.LaunchNormalMode(tableNumber, multiplier, turnCount, 0, true);
        }

        private void SkipATurn()
        {
            main.Init();
            // Only the two ordered sweeps can be skipped from here.
            if(turnCount < 2) turnCount++;
            main.onSequenceFinishedAction += () =>
            {
                PrepareForNextOperation();
            };
            PrepareForNextOperation();
        }

        float GetChallengeTime()
        {
            // maxMultiplier / 3 is integer division, so a max of 10 gives 3 and adds 5 * 2 = 10 s
            // to the Inspector time.
            return challengeBasicTime + 5 * (Mathf.RoundToInt(maxMultiplier / 3) - 1);
        }

        void PrepareForNextOperation()
        {
            // While a round is already being prepared, further finish callbacks are ignored, so
            // one finish cannot advance two rounds.
            if (nextOperationCroroutine != null) return;
            if (turnCount < 12)
            {
                nextOperationCroroutine = NextOperationCorou();
            }
            else
            {
                nextOperationCroroutine = NextSequenceCorou();
            }
            StartCoroutine(nextOperationCroroutine);
        }

        IEnumerator NextOperationCorou()
        {
            yield return new WaitForSeconds(0.6f);
            // During the sweeps the multiplier rises by one each round. Past the end it wraps to
            // the start and the sweep count rises, so the round right after the second sweep is
            // already a quiz.
            if (turnCount < 2)
            {
                if (multiplier < maxMultiplier)
                {
                    multiplier++;
                }
                else
                {
                    turnCount++;
                    multiplier = startMultiplier;
                }
            }
            
            switch(turnCount)
            {
                case 0:
                case 1:
                    // In the first sweep the pancake count equals the multiplier. In the second it
                    // is random, from the multiplier up to maxMultiplier + 2, and capped at 12.
                    int pancakeCount = (turnCount > 0) ? Random.Range(multiplier, maxMultiplier + 3) : multiplier;
                    if (pancakeCount > 12) pancakeCount = 12;
                    main.LaunchNormalMode(tableNumber, multiplier, turnCount * 2, pancakeCount, false);
                    break;
                case 2:
                case 3:
                case 4:
                    LaunchAQuiz(false);
                    break;
                case 5:
                    main.LaunchChallengeMode(tableNumber, multiplier, maxMultiplier, challengeBasicTime, 0);
                    // The challenge moves turnCount on itself, as the quizzes do in LaunchAQuiz.
                    turnCount++;
                    break;
                case 6:
                case 7:
                case 8:
                case 9:
                case 10:
                case 11:
                    LaunchAQuiz(true);
                    break;
            }

            nextOperationCroroutine = null;
        }

        void LaunchAQuiz(bool allTable)
        {
            int startQuizTable = (allTable) ? 1 : startMultiplier;
            multiplier = Random.Range(startQuizTable, maxMultiplier + 1);
            // Rolls again until the multiplier differs from the last quiz's. A range of one value
            // skips the loop.
            while(multiplier == lastQuizMultiplier && startQuizTable < maxMultiplier)
            {
                multiplier = Random.Range(startQuizTable, maxMultiplier + 1);
            }

            lastQuizMultiplier = multiplier;

            main.LaunchQuizMode(tableNumber, multiplier, 5, false);
            turnCount++;
        }

        IEnumerator NextSequenceCorou()
        {
            yield return new WaitForSeconds(1);
            // A subscriber to OnGameCompleteAction takes the place of Pancake's own GameComplete.
            if (OnGameCompleteAction != null) OnGameCompleteAction();
            else main.GameComplete();
            StopCoroutine(nextOperationCroroutine);
            nextOperationCroroutine = null;
        }
    }
}
