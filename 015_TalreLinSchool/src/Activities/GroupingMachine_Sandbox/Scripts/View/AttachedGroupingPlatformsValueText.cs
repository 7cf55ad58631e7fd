/*
 * Shows the total value of a group of attached platforms. It subscribes to the model's
 * TotalAttachedPlatformsValueChanged event in Awake, writes each new value into the text and
 * widens the badge around it, and unsubscribes in OnDestroy.
 */
namespace TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.View
{
    using TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.Models;
    using TMPro;
    using UnityEngine;

    public class AttachedGroupingPlatformsValueText : MonoBehaviour
    {
        [SerializeField] private TextMeshPro platformValueText;
        [SerializeField] private GroupingPlatformModel model;
        [SerializeField] private SpriteRenderer circleWithValue;
        [SerializeField] private SpriteRenderer circleWithValueBlinds;
        [SerializeField] private CapsuleCollider blindsButtonCollider;

        private void Awake()
        {
            model.TotalAttachedPlatformsValueChanged.AddListener(OnValueChanged);
        }

        private void OnValueChanged(int newValue)
        {
            platformValueText.text = newValue.ToString();
            ResizeTextContainer();
        }

        private void ResizeTextContainer()
        {
            // offset by two as two digit numbers are our base, so there is no need to rescale for they
            float sizeIncreaseRatio = platformValueText.text.Length - 2;
            // Example: "1234" gives 4 - 2 = 2, so the circle is 0.88 wide, the blinds 0.92, the
            // circle moves to x 107.2, the right margin becomes -0.515 and the collider height
            // 2.1; one-digit text gives -1, clamped to 0.
            sizeIncreaseRatio = Mathf.Max(sizeIncreaseRatio, 0);
            circleWithValue.size = new Vector2(0.5f + sizeIncreaseRatio * 0.19f, 0.5f);
            circleWithValueBlinds.size = new Vector2(0.5f + sizeIncreaseRatio * 0.21f, 0.5f);
            circleWithValue.transform.localPosition = new Vector3(93.2f + sizeIncreaseRatio * 7, 70, 0);
            platformValueText.margin = new Vector4(0.035f, 0, 0.035f - sizeIncreaseRatio * 0.275f, 0);
            blindsButtonCollider.height = 1f + sizeIncreaseRatio * 0.55f;
        }

        private void OnDestroy()
        {
            model.TotalAttachedPlatformsValueChanged.RemoveListener(OnValueChanged);
        }
    }
}
