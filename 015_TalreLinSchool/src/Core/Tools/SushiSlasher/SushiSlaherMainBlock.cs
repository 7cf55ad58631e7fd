/*
 * Lays out a vertical bar of three sprites: an up cap, a stretched middle and a down piece. It
 * sizes the bar's collider for a given height, shows that height as an integer label and sends the
 * rounded height to one of two feedback displayers. SetQuotitionMode chooses which displayer is
 * active, and SetHeight stores the height that later mode switches reuse. currentHeightFeedback
 * must be set, either by serialization or by SetQuotitionMode, before SetHeight is called.
 */
using UnityEngine;
using UnityEngine.UI;
using TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Displayer;
using TalreLin.School.Core.Tools.SushiSlasher;

namespace TalreLin.School.Core.Tools.SushiSlasher
{
    public class SushiSlaherMainBlock : MonoBehaviour
    {
        [SerializeField]
        private SpriteRenderer up;
        [SerializeField]
        private SpriteRenderer middle;
        [SerializeField]
        private SpriteRenderer down;
        [SerializeField]
        private bool quotitionMode;
        [SerializeField]
        private SushiDisplayer currentHeightFeedback;
        [SerializeField]
        private SushiDisplayer heightFeedbackPartition;
        [SerializeField]
        private SushiDisplayer heightFeedbackQuotition;

        [SerializeField]
        BoxCollider boxCollider;

		/// <summary>
		/// Last value passed to SetHeight; it starts at 0, so switching mode before any SetHeight
		/// computes feedback for 0.
		/// </summary>
		float currentHeight;

        [SerializeField]
        GameObject valueDislayer;
        [SerializeField]
        Text textvalue;

		public void SetQuotitionMode(bool _quotition)
        {
            quotitionMode = _quotition;

			// Only the chosen displayer's GameObject stays active, and it is recomputed at once
			// with the stored height.
			if (quotitionMode)
            {
                currentHeightFeedback = heightFeedbackQuotition;
                heightFeedbackQuotition.gameObject.SetActive(true);
                heightFeedbackPartition.gameObject.SetActive(false);

            }
            else
            {
                currentHeightFeedback = heightFeedbackPartition;
                heightFeedbackQuotition.gameObject.SetActive(false);
                heightFeedbackPartition.gameObject.SetActive(true);
            }
            currentHeightFeedback.Compute(Mathf.RoundToInt(currentHeight), 1);
        }

        public void SetHeight(float _value)
        {
			currentHeight = _value;
			// Example: height 4 gives middleHeight 3, which puts the up cap at y 3, centres the
			// middle at 1.5 with height 3, puts the label at 1.5 and makes the collider 5 tall;
			// any height below 1 clamps the middle to 0.
			float middleHeight = Mathf.Max(0f, currentHeight - 1f);

			up.transform.localPosition = new Vector3(0f, (middleHeight), 0);
			middle.transform.localPosition = new Vector3(0f, (middleHeight) * 0.5f, 0);
			middle.size = new Vector2(1.66f, (middleHeight));

            boxCollider.size = new Vector3(1.66f, currentHeight + 1f, 3f);

            // The label truncates (4.7 shows 4), while the feedback below rounds (4.7 is sent as
            // 5).
            textvalue.text = ((int)currentHeight).ToString();

            valueDislayer.transform.localPosition = new Vector3(0f, middleHeight/2, 0);

            currentHeightFeedback.Compute(Mathf.RoundToInt(currentHeight), 1);
        }
    }
}
