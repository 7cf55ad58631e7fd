using UnityEngine;
using TalreLin.School.Activities.Time_MiniGame.DateTime;

namespace TalreLin.School.Activities.Time_MiniGame.StageSet.Misc
{
    // Affichage des chiffres numériques de l'horloge

    public class ClockDigital : MonoBehaviour
    {
        void Start()
        {
            // On récupère nos dépendances externes
            m_TimeMgr = DateTimeManager.GetInstance();
            // StageSetManager is looked up among the parent's children, so this component must sit
            // beside it under the same parent.
            m_PSDMgr  = transform.parent.GetComponentInChildren <StageSetManager> ();
        }

        // Initialisation de la police pour l'horloge. Les GameObject sont crées dynamiquement
        // au bon emplacement quand ceux-ci sont disponibles

        void InitFont()
        {
            // On commence par désactiver le placeholder

            Transform t = m_PSDMgr.m_ReveilFont.transform.Find ("Reveil0000");

            if (t != null)
                t.gameObject.SetActive (false);

            // On récupère les prototypes pour les 10 chiffres

            for (int i = 0; i<10; ++i)
            {
                // Prototypes are found by the name "Reveil0" plus the digit, so slot i holds the
                // sprite of digit i; SetDigit relies on that index matching the value.
                m_ReveilDigitProto [i] = m_PSDMgr.m_ReveilFont.transform.Find ("Reveil0" + i.ToString ()).gameObject;
                m_ReveilDigitProto [i].SetActive (false);
            }

            // On instancie les 4 chiffres affichés

            for (int i = 0; i<4; ++i)
            {
				// Each shown digit starts as a copy of prototype i; only its sprite is swapped
				// afterwards.
				m_ReveilDigitInst [i] = Instantiate (m_ReveilDigitProto [i]);
                m_ReveilDigitInst [i].transform.parent = m_ReveilDigitProto [i].transform.parent;
                m_ReveilDigitInst [i].SetActive (true);

                Vector3 V = m_ReveilDigitProto [i].transform.localPosition;

                // Fixed local x offsets give two hour digits, a gap for the separator, then two
                // minute digits.
                if (i == 0) V.x = -0.3f;
                if (i == 1) V.x = -0.1f;
                if (i == 2) V.x = 0.3f;
                if (i == 3) V.x = 0.5f;

                m_ReveilDigitInst [i].transform.localPosition = V;
            }
        }

        void Update()
        {
            // The font objects are fetched on the first Update where slot 0 is still empty, since
            // they may not exist yet at Start.
            if (m_ReveilDigitProto [0] == null)
                InitFont ();

            System.DateTime clock = m_TimeMgr.GetDateTime ();

            int H = clock.Hour;
            int M = clock.Minute;

            // On affiche les chiffres des heures & minutes de l'horloge
            if (H != HLast)
            {
                HLast = H;
                // Example: 14:07 shows 1 and 4, then 0 and 7.
                SetDigit (0, H / 10);
                SetDigit (1, H % 10);
            }

            if (M != MLast)
            {
                MLast = M;
                SetDigit (2, M / 10);
                SetDigit (3, M % 10);
            }
        }

        void SetDigit (int Which, int Value)
        {
            SpriteRenderer SR = m_ReveilDigitInst [Which].GetComponent <SpriteRenderer> ();
            SpriteRenderer Ref = m_ReveilDigitProto [Value].GetComponent <SpriteRenderer> ();

            SR.sprite = Ref.sprite;
        }

        private StageSetManager m_PSDMgr;
        private DateTimeManager m_TimeMgr;

        /// <summary>
        /// -1 never equals a real hour or minute, so the first Update always draws all four digits.
        /// </summary>
        int HLast = -1;
        int MLast = -1;

        readonly GameObject[] m_ReveilDigitProto = new GameObject[10];
        readonly GameObject[] m_ReveilDigitInst  = new GameObject[4  ];
    }
}
