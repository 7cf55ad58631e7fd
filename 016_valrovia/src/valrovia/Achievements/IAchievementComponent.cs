/*
 * Base for achievement components: an entity component tied to one achievement that can be
 * switched on or off.
 */
using VALROVIA.Entities;

namespace VALROVIA.Achievements
{
	public interface IAchievementComponent : IEntityComponent
	{
		IAchievement Achievement				{ get; }
		bool Enabled							{ get; set; }
	}
}
