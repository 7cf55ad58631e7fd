using UnityEngine;
using VALROVIA.Entities;
using Zenject;

namespace VALROVIA.Achievements
{
    /// <summary>
    /// Achievement component that decodes an image stored in a TextAsset into a sprite and assigns
    /// it as the achievement's Image when initialized.
    /// </summary>
    public class ThumbnailImageFromBytes : AchievementComponent, IAchievementThumbnailImageProvider, IInitializable
    {
        [SerializeField]
        TextAsset imageBytes;
        public void Initialize()
        {
            // When the achievement is added through AchievementManager.Add, this runs after
            // Achievement.Initialize has set the achievement reference.
            achievement.Image = Obtain();
        }

        public TextAsset ImageBytes => imageBytes;

        public Sprite Obtain()
        {
            var texture = new Texture2D(2,2);
            // LoadImage replaces the 2x2 size with the decoded image's dimensions, so the rect
            // below covers the whole picture.
            texture.LoadImage(imageBytes.bytes);
            return Sprite.Create(texture, new Rect(0,0,texture.width,texture.height), new Vector2(0.5f, 0.5f));
        }
    }
}
