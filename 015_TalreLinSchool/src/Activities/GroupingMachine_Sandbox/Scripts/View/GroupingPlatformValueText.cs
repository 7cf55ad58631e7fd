/*
 * Shows a platform's own value as text and reacts to value changes and equalized-status changes
 * from the model. A new value updates the text and widens the circles and the blinds button's
 * collider for longer numbers. Equalizing punches the scale, and not equalizing shakes the
 * position. Each effect resets to the state recorded in Start when its tween is killed.
 */
using DG.Tweening;
using TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.Models;
using TMPro;
using UnityEngine;

namespace TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.View
{
    public class GroupingPlatformValueText : MonoBehaviour
    {
        [SerializeField] private TextMeshPro platformValueText;
        [SerializeField] private GroupingPlatformModel groupingModel;
        [SerializeField] private SpriteRenderer circleWithValue;
        [SerializeField] private SpriteRenderer circleWithValueBlinds;
        [SerializeField] private SpriteRenderer circleWithValueRed;
        [SerializeField] private SpriteRenderer circleWithValueYellow;
        [SerializeField] private CapsuleCollider blindsButtonCollider;

        private Vector3 initialLocalPosition;
        private Vector3 initialLocalScale;

        private void Awake()
        {
            // The text starts at "0", so a first change to 0 is caught by the equality check in
            // OnValueChanged.
            platformValueText.text = "0";
            groupingModel.IndividualPlatformValueChanged.AddListener(OnValueChanged);
            groupingModel.EqualizedStatusChanged.AddListener(EqualizeFeedback);
        }

        private void Start()
        {
            initialLocalPosition = transform.localPosition;
            initialLocalScale = transform.localScale;
        }

        private void OnValueChanged(int newValue)
        {
            // An unchanged value returns early and skips the resizing and the tween kill.
            if (platformValueText.text == newValue.ToString())
                return;

            platformValueText.text = newValue.ToString();
            ResizeTextContainer();
            // Killing stops any punch or shake, and their OnKill callbacks reset position or scale
            // before the scale is forced to one.
            transform.DOKill();
            transform.localScale = Vector3.one;
        }

        private void EqualizeFeedback()
        {
            if (groupingModel.ValueEqualizedWithOtherPlatforms)
            {
                // Punches the scale by 0.2 over 0.35 s with a single vibration and zero
                // elasticity.
                transform.DOPunchScale(Vector3.one * 0.2f, 0.35f, 1, 0f).OnKill(() =>
                {
                    transform.localScale = initialLocalScale;
                });
            }
            else
            {
                // Shakes for 0.3 s with strength 7 in x and y, vibrato 25 and randomness 90,
                // without snapping and fading out.
                transform.DOShakePosition(0.3f, new Vector3(7, 7, 0), 25, 90, false, true).OnKill(() =>
                {
                    transform.localPosition = initialLocalPosition;
                });
            }
        }

        private void ResizeTextContainer()
        {
            // Text of up to two characters keeps the base size. For "1234", scale is 2, so the
            // yellow circle is 1.02 wide, the value circle 1.06 and the collider 1.8 high.
            var scale = platformValueText.text.Length - 2;
            scale = Mathf.Max(scale, 0);
            const float initialScale = 0.52f;
            const float additionalScale = 0.25f;
            circleWithValueYellow.size = new Vector2(initialScale + scale * additionalScale, initialScale);

            const float initialScaleRedCircle = 0.55f;
            const float additionalScaleRedCircle = 0.255f;
            circleWithValue.size = new Vector2(initialScaleRedCircle + scale * additionalScaleRedCircle, initialScaleRedCircle);
            
            const float initialHeightBlinds = 1f;
            const float additionalHeightBlinds = 0.4f;
            blindsButtonCollider.height =initialHeightBlinds + scale * additionalHeightBlinds;

            // The red and blinds circles copy the yellow circle's size so all three match.
            circleWithValueRed.size = circleWithValueYellow.size;
            circleWithValueBlinds.size = circleWithValueYellow.size;
        }

        private void OnDestroy()
        {
            groupingModel.IndividualPlatformValueChanged.RemoveListener(OnValueChanged);
        }
    }
}
