using UnityEngine;
using System.Collections.Generic;
using TalreLin.School.Activities.Time_MiniGame.DateTime;

namespace TalreLin.School.Activities.Time_MiniGame.StageSet.Meteo
{
	// Noël autour du monde : les étoiles brillent avec des particules à la bonne heure en tenant compte de la rotation de la terre

    public class SkyStar : MonoBehaviour
    {
        [Header("Dependencies")]
        [SerializeField]
        private DateTimeManager m_DateTimeManager;
        [SerializeField]
        private FxAtomeParticle m_FxParticle;

        [Header("Parameters")]
        [SerializeField]
        private int Nb = 256;

		void Start()
		{
			if (m_DateTimeManager == null)
				m_DateTimeManager = DateTimeManager.GetInstance();

			m_LPosInit  = new List<Vector2>();
			m_LPos      = new List<Vector3>();
			m_LSpeed    = new List<Vector3>();
			m_LCol      = new List<Color>();
			m_LSize     = new List<float>();

			for (int i = 0; i < Nb; ++i)
      {
				// Each star gets a random longitude 0 to 360 and latitude -90 to 90, fixed for its
				// life; only the time moves it.
				Vector2 coordinates = new Vector2(Random.Range(0.0f, 360.0f), Random.Range(-90, 90.0f));  // Coordonnées géographiques des étoiles

				m_LPosInit.Add(coordinates);

				Vector3 Pos = SkyUtil.ComputeSkyPos(coordinates.x, coordinates.y, m_DateTimeManager.GetDateTime()); // Emplacement de l'étoile

				m_LPos.Add(Pos);

				// Zero velocity keeps particles from drifting between position rewrites.
				m_LSpeed.Add(Vector3.zero);                                             // Vitesse d'application des particules
				float Col = Random.Range(0.8f, 1.0f);                                  	// Couleur des étoiles
				m_LCol.Add(new Color(Col, Col, Col));
				m_LSize.Add(0.1f);                                                      // Taille des étoiles
			}
		}

		/// <summary>
		/// All Nb stars are recomputed every physics step; Nb must not exceed the 4096 particle
		/// buffer in FxAtomeParticle.
		/// </summary>
		void FixedUpdate()
		{
			count++;

			for (int i = 0; i < Nb; ++i)
      {
					Vector2 I = m_LPosInit[i];
					m_LPos[i] = SkyUtil.ComputeSkyPos(I.x, I.y, m_DateTimeManager.GetDateTime());
				}
			m_FxParticle.UpdatePositionAndColor(m_LPos, m_LSpeed, m_LCol, m_LSize);
		}

		List <Vector2> m_LPosInit;
		List <Vector3> m_LPos;
		List <Vector3> m_LSpeed;
		List <Color>   m_LCol;
		List <float>   m_LSize;
		int count;
    }
}
