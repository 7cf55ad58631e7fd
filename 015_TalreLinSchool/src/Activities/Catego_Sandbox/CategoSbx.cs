/*
 * Configures a sorting sandbox. CategoSandboxConfig says which character traits are enabled
 * (shape, face, color, arms, legs, ribbon) and whether the union and intersection boxes appear,
 * and CategoSbx turns that into a PersoLabConfig and shows or hides the boxes. BornGO gives the
 * spawn collider to a Dragable found on a new object, whether the caller passes the object itself
 * or one of its components.
 */
using TalreLin.School.Core.Activities;
using TalreLin.School.Core.Activities.Sandbox;
using TalreLin.School.Core.Tools.PersoShape;
using UnityEngine;

namespace TalreLin.School.Activities.Catego_Sandbox
{
    public class CategoSandboxConfig : ActivitySandboxConfig {
        public bool Shape { get; set; }
        public bool Face { get; set; }
        public bool Color { get; set; }
        public bool Bras { get; set; }
        public bool Jambe { get; set; }
        public bool Ruban { get; set; }
        
        public bool Intersection { get; set; }
        public bool Union { get; set; }
        

        /// <summary>
        /// The defaults enable the eraser and both set boxes and turn off the tool and input-mode
        /// controls; the trait flags stay false until set.
        /// </summary>
        public CategoSandboxConfig()
            : base()
        {
            Eraser = true;
            Union = true;
            Intersection = true;
            ControlTool = false;
            ControlInputMode = false;
        }
    }

    public class CategoSbx : ActivitySandboxController<CategoSandboxConfig>
    {
        [SerializeField]
        private PersoLab m_PersoLab;
        [SerializeField]
        private BoxCollider m_BoxBorn;
        [SerializeField]
        private GameObject m_BoxIntersect;
        [SerializeField]
        private GameObject m_BoxUnion;

        public override void ComputeConfig(CategoSandboxConfig config)
        {
            base.ComputeConfig(config);
            // The flags are passed by position, so this order (shape, face, color, arms, legs,
            // ribbon) is what maps each flag onto the lab.
            PersoLabConfig perConfig = new PersoLabConfig(config.Shape, config.Face, config.Color, config.Bras, config.Jambe, config.Ruban);
            m_PersoLab.Configure(perConfig);
            m_BoxUnion.SetActive(config.Union);
            m_BoxIntersect.SetActive(config.Intersection);
        }

        public void BornGO(GameObject _go)
        {
            // Objects where no Dragable is found are left untouched.
            Dragable drg = _go.GetComponentRecu<Dragable>();
            if (drg != null)
                drg.m_BornBox = m_BoxBorn;
        }
        public void BornGO(Component _ctp)
        {
            Dragable drg = _ctp.gameObject.GetComponentRecu<Dragable>();
            if (drg != null)
                drg.m_BornBox = m_BoxBorn;
        }
    }
}
