/*
 * Lets an achievement component supply the sprite used as its thumbnail.
 */
using UnityEngine;

namespace VALROVIA.Achievements
{
	public interface IAchievementThumbnailImageProvider : IAchievementComponent
	{
		Sprite Obtain();
	}
}
