/*
 * Keeps a best score. UpdateScore accepts only strictly higher values, records the old one in
 * ValuePrevious and returns true. The Value setter overwrites the score without touching
 * ValuePrevious.
 */
using TalreLin.Entities;
using UnityEngine;

namespace TalreLin.School.Activities.CountingJump_MiniGame.Entities
{
    public class Score : EntityProperty
    {
        [SerializeField]
        private int value;
        public int Value { get { return value; } set { this.value = value; } }
        public int ValuePrevious { get; private set; }

        public bool UpdateScore(int newScore)
        {
            if (newScore > value)
            {
                ValuePrevious = value;
                value = newScore;
                return true;
            }
            return false;
        }
    }
}
