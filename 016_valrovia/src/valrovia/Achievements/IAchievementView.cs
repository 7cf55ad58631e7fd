/*
 * Describes the view for one achievement: its accomplished state, label, image and thumbnail type,
 * plus three callbacks for evaluation, audio thumbnail and zoom requests, each passed the view
 * itself.
 */
using System;
using UnityEngine;
using valrovia.ViewSystem;

namespace VALROVIA.Achievements
{
	public interface IAchievementView : IView
	{
		Action<IAchievementView> OnEvaluationRequest		{ get; set; }
		Action<IAchievementView> OnAudioThumbnailRequest	{ get; set; }
		Action<IAchievementView> OnZoomRequest				{ get; set; }

		bool Accomplished									{ get; set; }
		string Label										{ get; set; }
		Sprite Image										{ get; set; }
		AchievementThumbnailType ThumbnailType				{ get; set; }
	}
}
