using UnityEngine;
using TalreLin.School.Activities.Time_MiniGame.DateTime;

namespace TalreLin.School.Activities.Time_MiniGame.StageSet.Meteo
{
    public class SkyUtil : MonoBehaviour
    {
        public static float m_HorizonY = -2.72f;

        readonly static float XMin  = -40.0f;
        readonly static float XMax  = +40.0f;

        readonly static float YMin  = -8.0f;
        readonly static float YMax  = +8.0f;

        readonly static float YEffectYear = 5.0f;

        // Latitude & longitude de l'étoile et la date permettent de calculer la position visible dans le ciel

        public static Vector3 ComputeSkyPos(float _StarLongitude, float _StarLattitude, System.DateTime _When)
        {
            Vector3 Ret;

            Ret.z = 0.0f;

            // Seconds into the day; milliseconds are ignored, so the sky moves in one-second
            // steps.
            float OPP = (_When.Hour * 60 + _When.Minute) * 60 + _When.Second;

			// *** FORMULE X
			// *** --------------------
			// *** Déplace du sud-est vers le sud-ouest parfaitement pendant la journée. Puis transition sur les côtés la nuit.
			// *** (Une journée correspond à un cycle du soleil avant de repartir au même endroit.)
			// *** La longitude de l'étoile permets de placer les étoiles avec le soleil en tenant compte de la rotation de la terre.

			float StarLongitudeOrSunLatitude = Mathf.Repeat(_StarLongitude + OPP / 86400.0f * 360.0f, 360.0f);
			// Maps 0 to 360 degrees onto XMin to XMax, 80 units wide.
			Ret.x = XMin + (XMax - XMin) * StarLongitudeOrSunLatitude / 360.0f;

			// *** FORMULE Y
			// *** --------------------
			// *** Déplace dans le sens sud-ouest/sud-est pendant l'année.
			// *** (Une année correspond à un cycle du soleil durant lequel il revient au même endroit.)
			// ***
			// *** Prends en compte la latitude de l'étoile.

			float d = YEffectYear * Mathf.Cos((_When.DayOfYear + 173) / 365.0f * 2f * Mathf.PI); // 173 for sun at north-west mid day in summer

			// Horizon plus a yearly offset of up to 5, plus latitude scaled to 8 per 90 degrees,
			// plus a daily cosine of amplitude 8; at longitude 0 it peaks at noon and bottoms out
			// at midnight.
			Ret.y = m_HorizonY + d +
				_StarLattitude * (YMax - YMin) / 180.0f +
				Mathf.Cos((StarLongitudeOrSunLatitude+180.0f) / 360.0f * 2f * Mathf.PI) * YMax;

			// *** FIN Formule Y
			// ***---------------------

            return Ret;
        }
    }
}
