/*
 * A view that can show an achievement thumbnail, passed in as an untyped object.
 */
using valrovia.ViewSystem;

namespace VALROVIA.Achievements
{
	public interface IAchievementThumbnailView : IView
	{
		void SetThumbnail(object value);
	}
}
