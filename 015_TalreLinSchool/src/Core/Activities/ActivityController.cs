/*
 * MonoBehaviour base that fixes the lifecycle order for activities. Awake starts the action
 * manager. Start clears firstUp and calls StartInternal. Each Update ticks the action manager,
 * then UpdateInternal, which runs FirstUpdate once. OnDisable routes to OnExitGameApp. Subclasses
 * override these hooks rather than Unity's messages.
 */
using UnityEngine;
using TalreLin.School.Utilities.Touchables;

namespace TalreLin.School.Core.Activities
{
    // A controller we put in a scene
    public class ActivityController : MonoBehaviour {
        /// <summary>
        /// FormerlySerializedAs keeps values that scenes saved under the older field name.
        /// </summary>
        [UnityEngine.Serialization.FormerlySerializedAs("m_AppName")]
        [SerializeField]        protected string        activityName    = "";
        public string ActivityName => activityName;

        [UnityEngine.Serialization.FormerlySerializedAs("m_Type")]
        [SerializeField]        protected ActivityType  activityType    = default;
        public ActivityType Type => activityType;


        protected bool firstUp;

        protected readonly ActionMgr actionManager = new ActionMgr();

        protected virtual void Awake() {
            actionManager.Start();
        }

        protected virtual void Start() {
            // Because Start clears the flag, FirstUpdate runs on the first frame after
            // StartInternal.
            firstUp = false;
            StartInternal();
        }

        protected virtual void StartInternal() {
        }

        protected virtual void Update() {
            actionManager.Update();
            UpdateInternal();
        }

        protected virtual void UpdateInternal() {
            // In the physics engine, you have to wait until the second update to get the rigidbody components back
            if(!firstUp) {
                firstUp = true;
                FirstUpdate();
            }
        }

        protected virtual void FirstUpdate() {
        }

        // Configurations
        public virtual IConfig GetDefaultConfig() {
            return null;
        }

        protected virtual void OnExitGameApp() {

        }

        private void OnDisable()
        {
            // Exit logic runs on every disable, including when the object is destroyed or the
            // scene unloads. A re-enabled object would run it again on its next disable.
            OnExitGameApp();
        }
    }
}
