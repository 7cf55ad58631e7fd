/*
 * Sandbox activity controller that holds a serialized reference to a Slate, and whose config
 * computation only passes the config on to the base sandbox controller.
 */
using TalreLin.School.Core.Activities.Quiz;
using TalreLin.Slate;
using TMPro;
using UnityEngine;
using TalreLin.School.Core.Activities.Sandbox;
using TalreLin.School.Core;
using UnityEngine.Serialization;

namespace TalreLin.School.Activities.Slate_Sandbox{
    public class ArdoiseSbx : TalreLin.School.Core.Activities.Sandbox.ActivitySandboxController<ArdoiseSandboxConfig>
    {
        /// <summary>
        /// FormerlySerializedAs keeps values saved under the old field name bound to this field.
        /// </summary>
        [FormerlySerializedAs("m_Ardoise")]
        [SerializeField]
        private Slate.Slate currentSlate;
        
        public override void ComputeConfig(ArdoiseSandboxConfig config)
        {
            base.ComputeConfig(config);
        }
    }
}
