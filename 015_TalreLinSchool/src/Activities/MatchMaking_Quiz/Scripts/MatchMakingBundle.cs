/*
 * Asset holding a serialized list of matching cards. Cards returns that same list, so a change
 * made through it changes the asset's list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.School.Activities.MatchMaking_Quiz.Scripts
{
    [CreateAssetMenu(fileName = "MatchMakingBundle", menuName="We Want To Create/MatchMakingBundle")]
    public class MatchMakingBundle : ScriptableObject
    {
        [SerializeField] protected List<MatchMakingCard> cards;

        public List<MatchMakingCard> Cards => cards;
    }
}
