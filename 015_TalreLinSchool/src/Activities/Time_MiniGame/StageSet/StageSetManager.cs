/*
 * Sets up the scene decor under the object named TIME and offers per-layer tinting. Awake
 * registers the instance returned by GetInstance; Start indexes every descendant by lower-cased
 * name into m_DicoAnim, deactivates character groups, clones the five materials and assigns the
 * copies to the sprites of the three layers. The SetColor methods then tint those copies, so every
 * sprite sharing a copy changes colour together. They rely on Start having run first.
 */
using System.Collections.Generic;
using UnityEngine;
namespace TalreLin.School.Activities.Time_MiniGame.StageSet
{
 public class StageSetManager : MonoBehaviour
 {
        /// <summary>
        /// Set by the latest Awake; GetInstance returns null before any instance has awoken.
        /// </summary>
        static StageSetManager m_Instance;

        public GameObject m_DecoPSD;

        public GameObject m_Plan1;
        public GameObject m_PlanDeco;
        public GameObject m_PlanMeteo;
        public UnityEngine.Material m_MaterialPlan1;
        public UnityEngine.Material m_MaterialPlan2;
        public UnityEngine.Material m_MaterialPlan3;
        public UnityEngine.Material m_MaterialPlanMaison;
        public UnityEngine.Material m_MaterialPlanEcole;
        /// <summary>
        /// Per-scene copies of the material assets, created in Start; calling the SetColor methods
        /// before Start finds these still null.
        /// </summary>
        UnityEngine.Material m_MaterialPlan1_2;
        UnityEngine.Material m_MaterialPlan2_2;
        UnityEngine.Material m_MaterialPlan3_2;
        UnityEngine.Material m_MaterialPlanMaison_2;
        UnityEngine.Material m_MaterialPlanEcole_2;

        public GameObject m_Maison;
        public GameObject m_ReveilFont;
        public GameObject m_BigBen;
        public GameObject m_Train;

        public Dictionary<string, GameObject> m_DicoAnim = new Dictionary<string, GameObject>();

        [SerializeField]
        List<string> m_MaterialExceptions;

        public static StageSetManager GetInstance()
        {
            return m_Instance;
        }

        void Awake()
        {
            m_Instance = this;
        }

        // Use this for initialization
        void Start()
        {
            m_DecoPSD = GameObject.Find("TIME");
            // Only the children of the TIME root are walked; the root itself is neither indexed
            // nor hidden.
            foreach (Transform t in m_DecoPSD.transform)
            {
                CreateDictionary(t.gameObject);
                HideAllDirectories(t.gameObject);
            }
            m_Plan1 = m_DecoPSD.transform.Find("Plan1").gameObject;
            m_PlanDeco = m_DecoPSD.transform.Find("Plan2Deco").gameObject;
            m_PlanMeteo = m_DecoPSD.transform.Find("Plan3Meteo").gameObject;

            // Instantiate copies each material so tinting the layers never changes the shared
            // assets.
            m_MaterialPlan1_2 = Instantiate(m_MaterialPlan1);
            m_MaterialPlan2_2 = Instantiate(m_MaterialPlan2);
            m_MaterialPlan3_2 = Instantiate(m_MaterialPlan3);

            m_MaterialPlanEcole_2 = Instantiate(m_MaterialPlanEcole);
            m_MaterialPlanMaison_2 = Instantiate(m_MaterialPlanMaison);
            
            SetSpriteMaterialPlan1(m_Plan1.transform, m_MaterialPlan1_2, m_MaterialPlanMaison_2, m_MaterialPlanEcole_2);
            SetSpriteMaterial(m_PlanDeco.transform, m_MaterialPlan2_2);
            SetSpriteMaterial(m_PlanMeteo.transform, m_MaterialPlan3_2);

            m_PlanDeco.transform.SetZ( 5);
            m_PlanMeteo.transform.SetZ( 10);

            m_Maison = m_Plan1.transform.Find("Maison").gameObject;
            m_ReveilFont = m_Plan1.transform.Find("Maison/ReveilFont").gameObject;
            m_BigBen = m_Plan1.transform.Find("BigBena").gameObject;
            m_Train = m_PlanDeco.transform.Find("Vehicule-Train").gameObject;

        }



        void CreateDictionary(GameObject GO)
        {
            // The first object found keeps the key; later duplicates are logged only if they have
            // children, and their subtrees are still indexed.
            if (m_DicoAnim.ContainsKey(GO.name.ToLower()))
            {
                if (GO.transform.childCount > 0)
                {
                    Debug.Log("Key Is In Double : " + GO.name);
                }
            }
            else
            {
                m_DicoAnim[GO.name.ToLower()] = GO;
            }

            foreach (Transform t in GO.transform)
            {
                CreateDictionary(t.gameObject);
            }
        }

        void HideAllDirectories(GameObject GO)
        {
            if (IsAnimToHide(GO))
            {
                GO.SetActive(false);
            }
            foreach (Transform t in GO.transform)
            {
                HideAllDirectories(t.gameObject);
            }
        }

        bool IsAnimToHide(GameObject GO)
        {
            // Leaf objects are never hidden, so only groups whose names contain one of these words
            // are deactivated, together with everything below them.
            if (GO.transform.childCount == 0) return false;
            string goName = GO.name.ToLower();
            if (goName.Contains("juju")) return true;
            if (goName.Contains("manu")) return true;
            if (goName.Contains("gege")) return true;
            if (goName.Contains("eleves")) return true;
            return false;
        }

        public void SetColorPlan1(Color _col)
        {
            m_MaterialPlan1_2.color = _col;

        }

        public void SetColorPlan2(Color _col)
        {
            m_MaterialPlan2_2.color = _col;
        }

        public void SetColorPlan3(Color _col)
        {
            m_MaterialPlan3_2.color = _col;
        }

        public void SetColorPlanMaison(Color _col)
        {
            m_MaterialPlanMaison_2.color = _col;
        }

        public void SetColorPlanEcole(Color _col)
        {
            m_MaterialPlanEcole_2.color = _col;
        }

        void SetSpriteMaterial(Transform _Parent, Material _Mat)
        {
            SpriteRenderer sprtRnd = _Parent.GetComponent<SpriteRenderer>();
            if (sprtRnd != null)
            {

                // Since && binds before ||, a sprite is skipped only when its name contains Light
                // and also Avion or Helico, e.g. HelicoLights keeps its material while
                // Vehicule-Helico1 gets the new one.
                if (!sprtRnd.name.Contains("Avion") && !sprtRnd.name.Contains("Helico") || !sprtRnd.name.Contains("Light"))
                {
                    sprtRnd.material = _Mat;
                }
            }

            foreach (Transform t in _Parent)
            {
                SetSpriteMaterial(t, _Mat);
            }
        }

        /// <summary>
        /// Gives every sprite in the Plan1 tree the Plan1 material, except that any child named
        /// exactly Maison or Ecole switches its whole subtree to that building's material through
        /// SetSpriteMaterial, which also applies the light exception.
        /// </summary>
        void SetSpriteMaterialPlan1(Transform _Parent, Material _Mat, Material _MatMaison, Material _MatEcole)
        {
            SpriteRenderer sprtRnd = _Parent.GetComponent<SpriteRenderer>();
            if (sprtRnd != null)
            {
                sprtRnd.material = _Mat;
            }
            foreach (Transform t in _Parent)
            {
                if (t.name == "Maison")
                {
                    SetSpriteMaterial(t, _MatMaison);
                }
                else if (t.name == "Ecole")
                {
                    SetSpriteMaterial(t, _MatEcole);
                }
                else
                {
                    SetSpriteMaterialPlan1(t, _Mat, _MatMaison, _MatEcole);
                }
            }
        }
    }
}
