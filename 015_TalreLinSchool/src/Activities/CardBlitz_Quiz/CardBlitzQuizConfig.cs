/*
 * Holds per-round quiz settings, extending ActivityQuizConfig, that CartonEclairGame reads to
 * build the values row and bound the answer deck.
 */
using TalreLin.School.Core.Activities;

namespace TalreLin.School.Activities.CardBlitz_Quiz
{
    public class CardBlitzQuizConfig : ActivityQuizConfig
    {
        public int NbrV { get; set; }
        public int ValueMin { get; set; }
        public int ValueMax { get; set; }
        public int RodStyle { get; set; }
        public bool NumTransition { get; set; }
        public string LValues { get; set; }
        public string Rep { get; set; }
        public float TimeShown { get; set; }
        public int DeckMin { get; set; }
        public int DeckMax { get; set; }

        public CardBlitzQuizConfig()
        {
            // -1 marks a deck bound as unset; CartonEclairGame treats any bound at or below zero
            // as unset.
            DeckMin = -1;
            DeckMax = -1;
        }
    }
}
