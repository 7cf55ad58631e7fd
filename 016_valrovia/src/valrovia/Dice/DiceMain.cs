/*
 * Keeps the list of dice on the table and the current mode, and decides what rolling and touching
 * do. In Roll mode, touching a die throws only that die and freezes the others. FixedUpdate then
 * polls the thrown die until it settles and unfreezes everything. In Edit mode, touching a die
 * removes it. Rolling all dice is refused while a single-die throw is running. AddDice enforces a
 * count cap and drops each new die at a random spot inside the wall space.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;
using System.Linq;
using DG.Tweening;

namespace VALROVIA.Dice
{
    public class DiceMain : MonoBehaviour
    {
        List<Dice> diceList = new List<Dice>();
        [SerializeField] private DiceUI diceUI;
        [SerializeField] private WallScaler scaler;
        [SerializeField] private int maxDiceCount = 8;

        /// <summary>
        /// Non-null while a single-die throw runs. It acts as a lock for RollDices and for touches
        /// on other dice.
        /// </summary>
        private Dice targetRollingDice = null;
        private DiceStatus diceStatus;

        private void Awake()
        {
            // This sets global scene gravity stronger than Unity's default of -9.81, so dice fall
            // and settle faster.
            Physics.gravity = new Vector3(0, -35, 0);
        }

        public void ChangeDiceMode(DiceStatus status)
        {
            // Returns early when the mode is unchanged, so the delete-circle triggers are not
            // fired again.
            if (diceStatus == status)
            {
                return;
            }

            diceStatus = status;

            foreach (Dice d in diceList)
            {
                d.SetDiceStatus(status);
            }
        }

        public void RollDices()
        {
            if (targetRollingDice != null)
            {
                return;
            }

            // Setting the toggle off passes through DiceUI's listener into ChangeDiceMode(Roll),
            // so rolling leaves Edit mode.
            if (diceStatus == DiceStatus.Edit)
                diceUI.CloseRemoveDiceToggle();

            foreach (Dice d in diceList)
            {
                d.Roll(true);
            }
        }

        public void TouchDice(Dice dice)
        {
            switch (diceStatus)
            {
                case DiceStatus.Roll:
                    RollADice(dice);
                    break;
                case DiceStatus.Edit:
                    RemoveADice(dice);
                    break;
            }
        }

        private void RollADice(Dice dice)
        {
            // While a throw runs, only the die already being thrown can be thrown again; touches
            // on other dice are ignored.
            if (targetRollingDice != null)
            {
                if (dice != targetRollingDice)
                {
                    return;
                }
            }

            targetRollingDice = dice;

            dice.Roll(false);

            foreach (var d in diceList.Where(d => d != dice))
            {
                d.Freeze(true);
            }
        }

        private void RemoveADice(Dice dice)
        {
            if (diceList.Count < 1)
            {
                return;
            }

            // Removing the die being thrown first unfreezes the rest and clears the lock.
            // Otherwise the lock would stay set and further rolls would be blocked.
            if (dice == targetRollingDice)
            {
                UnfreezeAllDices();
            }

            diceList.Remove(dice);
            dice.Destroy();
        }

        public void UnfreezeAllDices()
        {
            foreach (Dice d in diceList)
            {
                d.Freeze(false);
            }

            targetRollingDice = null;
        }

        private void FixedUpdate()
        {
            if (targetRollingDice == null)
            {
                return;
            }

            // Called once per fixed step, so the three-sample window covers three physics steps.
            if (targetRollingDice.CheckRollFinished())
            {
                UnfreezeAllDices();
            }
        }

        public void AddDice(Dice dicePrefab)
        {
            if (diceList.Count >= maxDiceCount)
            {
                return;
            }

            Dice dice = Instantiate(dicePrefab);
            // Subtracting the die's scale keeps it inside the walls. For example, a space x of 4
            // with scale 1 gives x in the range -3 to 3.
            Vector3 maxSize = scaler.spaceSize - dice.transform.localScale;
            dice.transform.position = new Vector3(
                Random.Range(-maxSize.x, maxSize.x),
                1,
                Random.Range(-maxSize.z, maxSize.z));

            // Switching the remove toggle off puts the table back in Roll mode before the new die
            // is dropped from y=1 with a straight throw.
            diceUI.CloseRemoveDiceToggle();
            dice.Roll(false);
            diceList.Add(dice);
        }
    }
}
