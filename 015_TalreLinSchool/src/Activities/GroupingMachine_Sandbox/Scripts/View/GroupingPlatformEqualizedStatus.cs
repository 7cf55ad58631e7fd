/*
 * Shows whether a platform's value matches the other platforms. On each EqualizedStatusChanged
 * from the model, it swaps the red and yellow value circles and tweens the glow's local height,
 * scale and color. It also plays the glow effect or the wrong effect. The listener is added in
 * Awake and removed in OnDestroy.
 */
using DG.Tweening;
using TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.Models;
using UnityEngine;

namespace TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.View
{
    public class GroupingPlatformEqualizedStatus : MonoBehaviour
    {
        [SerializeField] private Color equalizeColor;
        [SerializeField] private Color unequalizedColor;

        [SerializeField] private SpriteRenderer circleWithValueRed;
        [SerializeField] private SpriteRenderer circleWithValueYellow;
        [SerializeField] private SpriteRenderer platformGlowSpriteRenderer;

        [SerializeField] private ParticleSystem fxGlow;

        [SerializeField] private ParticleSystem fxWrong;

        [SerializeField] private GroupingPlatformModel groupingPlatformModel;

        private void Awake()
        {
            groupingPlatformModel.EqualizedStatusChanged.AddListener(OnEqualizedStatusChange);
        }

        private void OnEqualizedStatusChange()
        {
            var valueEqualizedWithOtherPlatforms = groupingPlatformModel.ValueEqualizedWithOtherPlatforms;

            circleWithValueRed.gameObject.SetActive(!valueEqualizedWithOtherPlatforms);
            circleWithValueYellow.gameObject.SetActive(valueEqualizedWithOtherPlatforms);

            // When equalized, the glow goes to local y 68 with y scale 100, and otherwise to y 40
            // with scale 50. Position and scale tween over 0.3 s, while the color fades over 0.35
            // s.
            var newYPosition = valueEqualizedWithOtherPlatforms ? 68 : 40.0f;
            var newYScale = valueEqualizedWithOtherPlatforms ? 100 : 50.0f;

            var glowTransform = platformGlowSpriteRenderer.transform;
            // The x passed in is the current local position, so local x stays put whatever the
            // parent's offset.
            glowTransform.DOLocalMove(new Vector2(glowTransform.localPosition.x, newYPosition), 0.3f);
            glowTransform.DOScale(new Vector2(glowTransform.localScale.x, newYScale), 0.3f);
            var glowColor = valueEqualizedWithOtherPlatforms ? equalizeColor : unequalizedColor;
            platformGlowSpriteRenderer.DOColor(glowColor, 0.35f);

            // The two particle effects are kept exclusive: one is started and the other stopped.
            if (valueEqualizedWithOtherPlatforms)
            {
                fxGlow.Play();
                fxWrong.Stop();
                return;
            }

            fxGlow.Stop();
            fxWrong.Play();
        }

        private void OnDestroy()
        {
            groupingPlatformModel.EqualizedStatusChanged.RemoveListener(OnEqualizedStatusChange);
        }
    }
}
