/*
 * Creates text- or audio-based formula achievements whose resource code starts with a
 * FormulaAchieverType name followed by '_'. The type name chooses which AchievementTextBase
 * subclass is added and whether the thumbnail is audio. Everything after the first '_' is handed
 * to that component as m_Formula, and the component's GetTextMessage becomes the achievement
 * description.
 */
using System;
using System.Globalization;
using System.Linq;
using TalreLin.School.Core.Achievements.Components;
using UnityEngine;
using VALROVIA.Achievements;

namespace TalreLin.School.Core.Achievements.Loaders
{
	public class AchievementTextBasedLoader : IAchievementLoader
	{
		/// <summary>
		/// Names are lowercased and given a trailing underscore, such as "noom_", so SQUARE100_ and
		/// SQUARE100AUDIO_ stay distinct prefixes.
		/// </summary>
		private static readonly string[] prefixes = Enum.GetNames (typeof (FormulaAchieverType))
			.Select (n => n.ToLower () + "_").ToArray ();
		private static readonly string prefixesList = string.Join (",", Enum.GetNames (typeof (FormulaAchieverType)));


		/// <summary>
		/// Each value is also a resource prefix. A new value needs a case in Load's switch;
		/// otherwise the achievement gets no component and no description.
		/// </summary>
		public enum FormulaAchieverType
		{
			NOOM,  
			COIN,  
			BOND,  
			NBRLINE,
			SQUARE100,
            SQUARE100AUDIO,

            TIMEAUDIO,
            TIMEDIGIT,

            TIMETEXT
        };

		public bool Supports (string achievementResource)
		{
			return prefixes.Any (p => achievementResource.StartsWith (p, true, CultureInfo.InvariantCulture));
		}

		public IAchievement Load (string resource)
		{
			Achievement achievement = null;
			string[] achievementData = resource.Split (new[]{ '_' });
			string typeData = achievementData [0];
			string formula = null;

			// This parse sits outside the try, so a first field that is not an enum name throws
			// Enum.Parse's own exception; codes accepted by Supports always parse.
			FormulaAchieverType type = (FormulaAchieverType)Enum.Parse (typeof (FormulaAchieverType), typeData, true);

			achievement = ScriptableObject.CreateInstance<Achievement> ();
			// The formula keeps everything after the first '_', underscores included: COIN_HALF_10
			// gives the type COIN and the formula HALF_10.
			try {
				//Extract formula
                
				formula = resource.Substring (resource.IndexOf ('_') + 1);
                AchievementTextBase formulaTextBase = null;
				achievement.name = resource;
				// Text is the default thumbnail; only SQUARE100AUDIO and TIMEAUDIO switch it to
				// Audio.
				achievement.ThumbnailType = AchievementThumbnailType.Text;

				switch (type) {
				    // NOOM and COIN share AchievementTextFormula, and SQUARE100 and SQUARE100AUDIO
				    // share AchievementTextCentrinette, differing only in thumbnail.
				    case FormulaAchieverType.NOOM:
				    case FormulaAchieverType.COIN:
					    formulaTextBase = achievement.AddComponent<AchievementTextFormula> ();
					    break;
				    case FormulaAchieverType.BOND:
					    formulaTextBase = achievement.AddComponent<AchievementTextBond> ();
					    break;
				    case FormulaAchieverType.NBRLINE:
					    formulaTextBase = achievement.AddComponent<AchievementTextNumberLine> ();
					    break;
				    case FormulaAchieverType.SQUARE100:
					    formulaTextBase = achievement.AddComponent<AchievementTextCentrinette> ();
					    break;
				    case FormulaAchieverType.SQUARE100AUDIO:
					    formulaTextBase = achievement.AddComponent<AchievementTextCentrinette> ();
					    achievement.ThumbnailType = AchievementThumbnailType.Audio;
					    break;
			        case FormulaAchieverType.TIMEAUDIO:
			            formulaTextBase = achievement.AddComponent<AchievementAudioTime>();
			            achievement.ThumbnailType = AchievementThumbnailType.Audio;
			            break;
                    case FormulaAchieverType.TIMETEXT:
                        formulaTextBase = achievement.AddComponent<AchievementTextTime>();
                        achievement.ThumbnailType = AchievementThumbnailType.Text;
                        break;
                    case FormulaAchieverType.TIMEDIGIT:
                        formulaTextBase = achievement.AddComponent<AchievementTextTimeDigit>();
                        achievement.ThumbnailType = AchievementThumbnailType.Text;
                        break;
                }

                // This uses Unity's bool conversion on the component; the formula is assigned
                // before GetTextMessage is asked for the description.
                if (formulaTextBase)
				{
					formulaTextBase.m_Formula = formula;
					achievement.Description = formulaTextBase.GetTextMessage ();
				}
			} catch (Exception) {
				// The message lists the accepted type names from prefixesList.
				throw new FormatException (resource + " is invalid, syntax is Type_Formula_Expression where type={" + prefixesList + "}, Formula={HALF, DOUBLE, MINCOIN, WHATIS}");
			}

			return achievement;
		}
	}
}
