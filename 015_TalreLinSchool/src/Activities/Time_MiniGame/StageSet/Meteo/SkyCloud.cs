using UnityEngine;
using System.Collections.Generic;
using TalreLin.School.Activities.Time_MiniGame.DateTime;

namespace TalreLin.School.Activities.Time_MiniGame.StageSet.Meteo
{
    // Ciel avec des nuages : une image instanciée plusieurs fois pour faire les nuages

    public class SkyCloud : MonoBehaviour
    {

        [Header("Dependencies")]
        [SerializeField]
        private DateTimeManager dateTimeManager;

        [SerializeField]
        private SpriteRenderer cloud;

        [Header("Parameters")]
        [SerializeField]
        private int cloudCount;

        [SerializeField]
        private float xMin;

        [SerializeField]
        private float xMax;

        [SerializeField]
        private float yMin;

        [SerializeField]
        private float yMax;

        [SerializeField]
        private float summerFactor = 0.5f;

        [SerializeField]
        private float positionFactor = 0.5f;

        [SerializeField]
        private float individualFactor = 0.03f;

        private readonly List<Cloud> clouds = new List<Cloud>();

        private const int SECONDS_PER_YEAR = 365 * 24 * 60 * 60;

        /// <summary>
        /// One full cycle per simulated year, in radians per second.
        /// </summary>
        private const float CloudSpeed = 2.0f * Mathf.PI / SECONDS_PER_YEAR;

        void Start()
        {
            if(cloud == null)
                cloud = GameObject.Find("cloud1").GetComponent<SpriteRenderer>();

            // Création des nuages

            for (int i = 0; i < cloudCount; ++i)
            {
                // Tous les nuages ont la même vitesse et ont un comportement cyclique semi-local (position)
                // Chaque nuage a un comportement individuel autre, cyclique local (individualFactor)

                clouds.Add(new Cloud(
                    cloud.transform.parent,
                    Instantiate(cloud),
                    GetRandomPosition(xMin, xMax, yMin, yMax),
                    UnityEngine.Random.Range(0.8f, 2.0f),
                    CloudSpeed, CloudSpeed * UnityEngine.Random.Range(60, 120)));
            }

            // The template is destroyed after cloning; the clones keep its parent.
            Destroy(cloud.gameObject);
        }

        private Vector3 GetRandomPosition(float xMin, float xMax, float yMin, float yMax)
        {
            return new Vector3(UnityEngine.Random.Range(xMin, xMax), UnityEngine.Random.Range(yMin, yMax));
        }

        void Update()
        {
            // Déplacement des nuages en tenant compte de la date et de l'heure

            for(int i = 0; i<clouds.Count; ++i)
            {
                // Each cloud's x is wrapped by Mathf.Repeat into [0, xMax) then shifted by half of
                // xMax; with xMax 40 the range is [-20, 20).
                Cloud cloud = clouds[i];

                System.DateTime now = dateTimeManager.GetDateTime();
                // Seconds since the start of the year; DayOfYear starts at 1, so this runs one day
                // ahead.
                double OPP = now.DayOfYear * 24 * 3600 + now.TimeOfDay.TotalMilliseconds / 1000;

                // Faire varier la couleur en fonction de la saison + opacité minimum
                Color C = cloud.sprite.color;
                // Clamping to [-0.25, 0.75] then adding 0.25 keeps alpha within 0 to 1.
                C.a = Mathf.Clamp(
                    Mathf.Cos(cloud.omegaI * (float) OPP) +
                    Mathf.Cos(cloud.omegaA * (float) OPP) * summerFactor +
                    Mathf.Cos(cloud.omegaA * 2.0f * (float)OPP) * summerFactor +
                    Mathf.Cos(cloud.omegaA * 100.0f * (float)OPP) * 2.0f*summerFactor, -0.25f, 0.75f) + 0.25f;

                cloud.sprite.color = C;

                // Faire bouger les nuages

                double DX =
                    (System.Math.Cos(cloud.omegaI * OPP) * individualFactor +
                    System.Math.Cos(cloud.omegaA * 24.0 * OPP) * positionFactor +
                    System.Math.Cos(cloud.omegaA * 56.0 * OPP) * positionFactor +
                    System.Math.Cos(cloud.omegaA * 78.0 * OPP) * positionFactor) * 7.0f;

                // On se base sur la position calculée plus haut (et non celle de l'itération de la frame précédente)
                // afin que les nuages ne s'éloignent jamais plus que ce que les facteurs prévoient.

                cloud.sprite.transform.SetLocalX(Mathf.Repeat(cloud.position.x + (float)DX, xMax) - xMax * 0.5f);
                cloud.sprite.transform.SetLocalZ(0.0f);
            }
        }

        public class Cloud
        {
            public Cloud(Transform parent, SpriteRenderer sprite, Vector3 position, float scale, float omegaA, float omegaI)
            {
                // The clone is parented first, then placed by world position, not local position.
                sprite.transform.SetParent(parent);

                this.sprite = sprite;
                this.position = position;
                this.omegaA = omegaA;
                this.omegaI = omegaI;

                sprite.transform.position = position;
                sprite.transform.localScale = new Vector3(scale, scale, scale);
            }

            public SpriteRenderer sprite;
            public Vector3 position;
            public float omegaA;
            public float omegaI;
        }
    }
}
