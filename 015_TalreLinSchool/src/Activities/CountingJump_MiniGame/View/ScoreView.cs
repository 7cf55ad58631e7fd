/*
 * Shows the public score field in a Text element and rewrites the text only when the value has
 * changed since the last write.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.School.Activities.CountingJump_MiniGame.View
{
    public class ScoreView : MonoBehaviour
    {
        public int score;
        private int scoreOld;

        [SerializeField]
        private Text text;

        public void Start()
        {
            UpdateScore();
        }

        public void Update()
        {
            // While the object is inactive, changes are not written; the next active frame picks
            // up the latest value.
            if (!gameObject.activeInHierarchy) return;
            if (score != scoreOld)
            {
                UpdateScore();
                scoreOld = score;
            }
        }
        private void UpdateScore()
        {
            text.text = score.ToString();
            scoreOld = score;
        }
    }
}
