using UnityEngine;
using TalreLin.School.Activities.Time_MiniGame.DateTime;

namespace TalreLin.School.Activities.Time_MiniGame.StageSet.Meteo
{
	// Le soleil et la lune passent dans le ciel des trois plans simultanément.
    // Il assombrit les trois plans (par rapport au plan 1) en fonction de son angle (~heure)

	public class SkySunAndMoon : MonoBehaviour
	{
		[Header("Dependencies")]
		[SerializeField]
		StageSetManager m_StageSetManager;

		[SerializeField]
		private DateTimeManager m_DateTimeManager;

		[SerializeField]
		private SpriteRenderer m_SpriteSun;

		[Header("Parameters")]
		[SerializeField]
		float m_DistToNight = 1.0f;

		[SerializeField]
		float m_DistToDay = 0.5f;


		// S'il y a un trou d'une seconde entre le coucher du soleil et le début de la nuit
		// on peut se servir de cette seconde pour augmenter la valeur de DistToNight

		void Start()
		{
			if (m_DateTimeManager == null)
				m_DateTimeManager = DateTimeManager.GetInstance();

			if (m_StageSetManager == null)
				m_StageSetManager = StageSetManager.GetInstance();
		}

		void Update()
		{
			// The sun uses longitude and latitude 0 in the same formula as the stars, so both move
			// together.
			Vector3 Pos = SkyUtil.ComputeSkyPos(0.0f, 0.0f, m_DateTimeManager.GetDateTime());

			m_SpriteSun.transform.localPosition = Pos;

			{  // Le soleil éclaire les plans 1, 2 & 3 mais pas avec la même intensité donc pas la même couleur.
                // Le plan 3 est pas toujours dans la lumière pour donner un effet particulier

                Color PrettyNight       = new Color(0.3f, 0.0f, 0.4f);

                // Three bands: below horizon minus DistToNight is full night, above horizon plus
                // DistToDay is full day, and between them the colour blends linearly.
                if (Pos.y < SkyUtil.m_HorizonY - m_DistToNight)
                {
					m_StageSetManager.SetColorPlan1(PrettyNight);
					m_StageSetManager.SetColorPlan2(PrettyNight);
					m_StageSetManager.SetColorPlan3(Color.black);
				}
                else
                {
                    if (Pos.y > SkyUtil.m_HorizonY + m_DistToDay)
                    {
						m_StageSetManager.SetColorPlan1(Color.white);
						m_StageSetManager.SetColorPlan2(Color.white);
						m_StageSetManager.SetColorPlan3(Color.white);
					}
                    else
                    {
                        // Transition en douceur entre le jour et la nuit : le soleil monte à l'horizon

                        float W = (Pos.y - SkyUtil.m_HorizonY + m_DistToNight) / (m_DistToNight + m_DistToDay);

                        Color C = Color.Lerp(PrettyNight, Color.white, W);

						m_StageSetManager.SetColorPlan1(C);
                        m_StageSetManager.SetColorPlan2(C);
                        // Plan 3 squares W on green only, so it keeps a purple tint longer; W =
                        // 0.5 gives green 0.25.
                        m_StageSetManager.SetColorPlan3(new Color(W, W*W, W));
                    }
                }
            }

            {  // Le soleil éclaire les fonds de nos maisons petit bonhomme
                // Houses and school never get darker than this tint.
                Color GrayNight     = new Color(0.7f, 0.7f, 0.3f);

                if (Pos.y < SkyUtil.m_HorizonY - m_DistToNight)
                {
					m_StageSetManager.SetColorPlanMaison(GrayNight);
					m_StageSetManager.SetColorPlanEcole(GrayNight);				
				}
                else
                {
                    if (Pos.y > SkyUtil.m_HorizonY + m_DistToDay)
                    {
						m_StageSetManager.SetColorPlanMaison(Color.white);
						m_StageSetManager.SetColorPlanEcole(Color.white);
					}
                    else
                    {
                        // Transition en douceur entre le jour et la nuit : le soleil monte à l'horizon

                        float W = (Pos.y - SkyUtil.m_HorizonY + m_DistToNight) / (m_DistToNight + m_DistToDay);

                        Color C = Color.Lerp (GrayNight, Color.white, W);

                        m_StageSetManager.SetColorPlanMaison(C);
						m_StageSetManager.SetColorPlanEcole(C);
					}
				}
            }
        }

        //Fourni un retour sur l'état de luminosité entre 0 et 1

        public float GetDayLightLevel ()
        {
            // Uses the same bands as Update, so the plane lights match the scene shading.
            Vector3 Pos = SkyUtil.ComputeSkyPos(0.0f, 0.0f, m_DateTimeManager.GetDateTime());

            if (Pos.y < SkyUtil.m_HorizonY - m_DistToNight)
                return 0.0f;

            if (Pos.y > SkyUtil.m_HorizonY + m_DistToDay)
                return 1.0f;

            return (Pos.y - SkyUtil.m_HorizonY + m_DistToNight) / (m_DistToNight + m_DistToDay);
        }
	}
}
