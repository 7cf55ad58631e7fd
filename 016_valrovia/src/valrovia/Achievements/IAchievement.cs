/*
 * Defines an achievement as a disposable entity made of components, whose state is an
 * AchievementData. It exposes display data such as description, icon, image and audio, and methods
 * to initialize, achieve and evaluate it.
 */
using System;
using UnityEngine;
using VALROVIA.Core;
using VALROVIA.Entities;

namespace VALROVIA.Achievements
{
	public interface IAchievement : IEntity, IStateable<AchievementData>, IDisposable
	{
		string Guid								{ get; }
		bool DontUnload							{ get; set; }
		bool Accomplished						{ get; }
		bool Seen								{ get; }
		AchievementThumbnailType ThumbnailType	{ get; set; }
		string Description						{ get; set; }
		Sprite Icon								{ get; set; }
		Sprite Image							{ get; set; }
		AudioClip Audio							{ get; set; }

		void Initialize();
		void Achieve();
		bool Evaluate();
	}
}
