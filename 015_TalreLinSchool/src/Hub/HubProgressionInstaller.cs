/*
 * Zenject installer that binds the scene's HubManager, HubPresset and ActivityViewManager
 * instances so other objects in this context can inject them.
 */
using UnityEngine;
using Zenject;
using TalreLin.School.Hub.ScreenCreation;

namespace TalreLin.School.Hub
{
    public class HubProgressionInstaller : MonoInstaller {
        [SerializeField]
        private HubManager hubManager;
    	[SerializeField]
    	private HubPresset hubPreset;
        [SerializeField]
        private ActivityViewManager activityViewManager;

        public override void InstallBindings() {
            Container.BindInstance(hubManager);
    		Container.BindInstance(hubPreset);
            Container.BindInstance(activityViewManager);
    	}
    }
}
