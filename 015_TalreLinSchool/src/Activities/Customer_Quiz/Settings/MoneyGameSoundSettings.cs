/*
 * Asset that bundles the money game's audio clips: the cash register's open, right, wrong, flag,
 * blink and key sounds, money flying and dropping, and the seller taking money.
 */
using TalreLin.School.Utilities;
using UnityEngine;

namespace TalreLin.School.Activities.Customer_Quiz.Settings
{
    [CreateAssetMenu(fileName = "SoundSettings", menuName = "We Want To Create/MoneyGame/SoundSettings", order = 1)]
    public class MoneyGameSoundSettings : ScriptableObject
    {
        public AudioClip cashRegisterOpen, cashRegisterRight, cashRegisterWrong, cashRegisterHideFlag, cashRegisterBlink, cashRegisterKeyNumeric, cashRegisterKeyReturn;

        public AudioClip moneyFly, moneyDrop;

        public AudioClip sellerTakeMoney;
    }
}
