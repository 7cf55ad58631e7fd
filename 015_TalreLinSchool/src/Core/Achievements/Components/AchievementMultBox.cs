/*
 * Checks a multiplication-box machine in the scene against up to three configured values and can
 * render a thumbnail for the achievement. Each value uses -1 to mean "not checked", both in
 * Evaluate and in the thumbnail defaults. Evaluate looks the machine up on each call, so one must
 * exist in the scene.
 */
using TalreLin.School.Activities.MultBox_Sandbox;
using TalreLin.School.Activities.MultBox_Sandbox.Achievement;
using TalreLin.School.Utilities;
using UnityEngine;
using VALROVIA.Achievements;
using Zenject;

namespace TalreLin.School.Core.Achievements.Components
{
    public class AchievementMultBox : AchievementComponent, IAchievementEvaluator, IAchievementThumbnailImageProvider
    {
        [InjectOptional] private AchievementMultBoxThumbnailGenerator thumbnailGenerator;

        [SerializeField] private bool automaticThumbnail = true;

        public bool AutomaticThumbnail
        {
            set => automaticThumbnail = value;
            get => automaticThumbnail;
        }

        [SerializeField] private int leftValue = -1;

        public int LeftValue
        {
            set => leftValue = value;
            get => leftValue;
        }

        [SerializeField] private int rightValue = -1;

        public int RightValue
        {
            set => rightValue = value;
            get => rightValue;
        }

        [SerializeField] private int numberOfBoxes = -1;

        public int NumberOfBoxes
        {
            set => numberOfBoxes = value;
            get => numberOfBoxes;
        }

        public bool Evaluate()
        {
            MultBoxMachine multBoxMachine = FindObjectOfType<MultBoxMachine>();

            // With -1 the left check is skipped; otherwise the left area's value must match
            // exactly. The same rule holds for the right area and the box count below.
            if (leftValue != -1)
            {
                if (leftValue != multBoxMachine.GetValueOnArea(MultBoxMachine.Area.OnLeft))
                {
                    return false;
                }
            }

            if (rightValue != -1)
            {
                if (rightValue != multBoxMachine.GetValueOnArea(MultBoxMachine.Area.OnRight))
                {
                    return false;
                }
            }

            if (numberOfBoxes != -1)
            {
                // The box count is compared with the machine's multiplier.
                if (numberOfBoxes != multBoxMachine.GetMultiplier())
                {
                    return false;
                }
            }

            return true;
        }

        public Sprite Obtain()
        {
            if (automaticThumbnail)
            {
                // Automatic thumbnails need the injected generator; without it the call throws
                // instead of returning a blank sprite.
                if (!(bool) thumbnailGenerator)
                    throw new System.InvalidOperationException(
                        "no thumbnail generator found in for achievement " + name);
                int left = leftValue;
                int right = rightValue;
                // With no box count, unset sides are drawn as 0; with a box count, -1 is passed on
                // unchanged. E.g. boxes -1, left 3, right -1 shoots (-1, 3, 0).
                if (numberOfBoxes == -1)
                {
                    if (leftValue == -1)
                        left = 0;
                    if (rightValue == -1)
                        right = 0;
                }

                Texture2D texture = thumbnailGenerator.InitAndShoot(numberOfBoxes, left, right);
                // The sprite covers the whole texture, with its pivot at the centre.
                return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            }

            // Manual thumbnails return null.
            return null;
        }
    }
}
