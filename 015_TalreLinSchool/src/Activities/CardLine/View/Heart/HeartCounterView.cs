/*
 * Shows a row of heart views whose fill represents a health from 0 to 1, split across the hearts
 * in equal segments. Hearts are added from a prefab or removed from the end to match a count, and
 * health can be set directly or as a number of full hearts. Each frame it compares the public
 * fields with their last applied values, so changing heartCount, health or healthByHeartCount in
 * the inspector goes through the same setters.
 */
using System.Collections.Generic;
using System.Linq;
using TalreLin.Entities.Attributes;
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.School.Activities.CardLine.View.Heart {
    public class HeartCounterView : MonoBehaviour {

        [Header("Dependencies")]
        [SerializeField] private GridLayoutGroup layoutGroup;
        [SerializeField] private HeartView heartViewPrefab;
        /// <summary>
        /// Current hearts in order; the last one is removed first and new ones are appended.
        /// </summary>
        [ReadOnlyInInspector, SerializeField] private List<HeartView> heartViews;
        [Header("Parameters")]
        [SerializeField] private int heartCount = 3;
        [SerializeField] private float animateHeartSpawnAnimationDuration = 1.0f;
        [SerializeField] private float animateHeartDestroyAnimationDuration = 1.0f;
        [SerializeField] private bool animateHeartCount;
        [SerializeField] private bool animateHealth;
        [Range(0.0f, 1.0f)] public float health = 1.0f;
        public int healthByHeartCount;
        /// <summary>
        /// Reused buffer holding each heart's share of the health.
        /// </summary>
        private readonly List<float> percentages = new List<float>();
        /// <summary>
        /// Last applied values, which Update compares against to detect changes to the public
        /// fields.
        /// </summary>
        private int heartCountOld;
        private float healthOld;
        private int healthByHeartCountOld;

        void Start() {
            // Adopts the hearts already under this object as the starting set.
            heartViews = GetComponentsInChildren<HeartView>().ToList();
            heartCountOld = heartViews.Count;
            SetHealth(health, false);
        }
        void Update() {
            UpdateHearthCount();
            UpdateHealth();
            UpdateHealthByHeartCount();
        }

        void UpdateHealthByHeartCount() {
            if (healthByHeartCount != healthByHeartCountOld) {
                SetHealthFromHeartCount(healthByHeartCount, animateHealth);
            }
        }

        void UpdateHealth() {
            if (health != healthOld) {
                SetHealth(health, animateHealth);
            }
        }

        void UpdateHearthCount() {
            if (heartCount != heartCountOld) {
                SetHeartCount(heartCount, animateHeartCount);
                // Health is reapplied because the segment size depends on the heart count.
                SetHealth(health, animateHealth);
            }
        }

        /// <summary>
        /// Splits health into segments of 1/heartCount, fills the hearts in order, and gives each
        /// its own fill from 0 to 1. With 3 hearts and health 0.5 the segments are 0.333, so the
        /// hearts get 1, 0.5 and 0. A heart count of 0 leaves the hearts untouched.
        /// </summary>
        public void SetHealth(float health, bool animate) {
            this.health = health;
            if (this.heartCount > 0) {
                float segment = 1.0f / this.heartCount;
                percentages.Clear();
                float h = health;
                for (int i = 0; i < heartViews.Count; i++) {
                    percentages.Add((h > segment) ? segment : h);
                    h -= segment;
                    h = (h < 0.0f) ? 0.0f : h;
                }

                int j = 0;
                foreach (float percentage in percentages) {
                    heartViews[j].SetHealth(percentage / segment, animate);
                    j++;
                }
            }

            healthOld = health;
        }

        public void SetHealthFromHeartCount(int healthByHeartCount, bool animate = false) {
            // The count is clamped to 0..heartCount and then turned into a fraction, so 2 of 3
            // hearts gives health 0.667.
            healthByHeartCount = Mathf.Clamp(healthByHeartCount, 0, this.heartCount);
            float health = healthByHeartCount / (float)this.heartCount;

            SetHealth(health, animate);

            // Recording both values stops UpdateHealthByHeartCount from applying the same change
            // again next frame.
            this.healthByHeartCount = healthByHeartCount;
            healthByHeartCountOld = healthByHeartCount;
        }

        public void SetHeartCount(int heartCount, bool animate = false) {
            heartCount = (heartCount < 0) ? 0 : heartCount;
            this.heartCount = heartCount;

            // Its absolute value is the number of hearts to add or remove.
            int difference = heartCount - heartCountOld;
            // Each pass either removes the last heart, at once or after its destroy animation, or
            // adds one from the prefab.
            for (int i = 0; i < Mathf.Abs(difference); i++) {
                if (difference < 0 && heartViews.Count > 0) {
                    HeartView h = heartViews[heartViews.Count - 1];
                    heartViews.Remove(h);

                    if (!animate) {
                        GameObject.Destroy(h.gameObject);
                    }
                    else {
                        h.StartCoroutine(h.DestroyAnimation(animateHeartDestroyAnimationDuration, true));
                    }
                }
                else if (heartViewPrefab) {
                    HeartView previous = heartViews.Count > 0 ? heartViews[heartViews.Count - 1] : null;

                    HeartView h = GameObject.Instantiate(heartViewPrefab);
                    heartViews.Add(h);
                    h.transform.SetParent(transform, false);

                    if (animate) {
                        h.StartCoroutine(h.SpawnAnimation(animateHeartSpawnAnimationDuration));
                    }

                    // The new last heart takes over the previous last heart's fill and the
                    // previous one becomes full, so a partly filled heart stays at the end.
                    if (previous != null) {
                        h.health = previous.health;
                        previous.health = 1.0f;
                    }
                }
            }

            heartCountOld = heartCount;
        }

        public void Bump(float duration = 0f) {
            // A duration of 0 falls back to the spawn animation duration.
            duration = duration == 0f ? animateHeartSpawnAnimationDuration : duration;
            foreach (HeartView h in heartViews) {
                h.StartCoroutine(h.SpawnAnimation(duration));
            }
        }

        public float GetHealth() {
            return this.health;
        }

        public int GetHealthFromHeartCount() {
            return this.healthByHeartCount;
        }

        public int GetHeartCount() {
            return this.heartCount;
        }

    }
}
