/*
 * Data assets for the card line game: a bundle lists levels, each level holds ordered steps and a
 * heart count, and each step sets the cards, value range and optional time limit for one session.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.School.Activities.CardLine.Game.Level {
    [CreateAssetMenu(fileName = "CardLineLevel", menuName = "We Want To Create/CardLine/CardLineLevel", order = 1)]
    public class Level : ScriptableObject {
        public string name;
        [SerializeField] private List<LevelStep> steps;
        [SerializeField] private int heartCount;
        /// <summary>
        /// Returns null for an index outside the list; CardLineGame relies on this to stop after
        /// the last step.
        /// </summary>
        public LevelStep GetStep(int step) {
            if (step >= 0 && steps.Count > step) {
                return steps[step];
            }
            return null;
        }
        public List<LevelStep> Steps { get { return steps; } }
        public int HeartCount { get { return heartCount; } }
    }

    [CreateAssetMenu(fileName = "CardLineLevelData", menuName = "We Want To Create/CardLine/LevelBundle", order = 1)]
    public class LevelBundle : ScriptableObject {
        public List<Level> levels;
        /// <summary>
        /// Returns null for out-of-range indices, like GetStep.
        /// </summary>
        public Level GetLevel(int level) {
            if (level >= 0 && levels.Count > level) {
                return levels[level];
            }
            return null;
        }
    }

    [Serializable] public class LevelStep {
        public Card.Model.CardBundle cardBundle;
        public int cardCount = 5;
        [Tooltip("If unit system defined, this value is in base unit")]
        public float minValue = Single.MinValue;
        [Tooltip("If unit system defined, this value is in base unit")]
        public float maxValue = Single.MaxValue;
        public float timer;
        /// <summary>
        /// A timer of 0 marks an untimed step; any other value is the step's time limit.
        /// </summary>
        public bool IsTimed { get { return timer != 0f; } }
    }
}
