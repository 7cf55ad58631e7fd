/*
 * Zenject installer asset that binds HubEscapeController as one shared instance to all of its
 * interfaces. Because one of them is ITickable, Zenject calls its Tick every frame.
 */
using UnityEngine;
using Zenject;

namespace TalreLin.School.Hub.Escape {
    
    [CreateAssetMenu(menuName = "TalreLin/School/Escape/HubEscapeController", fileName = "HubEscapeController")]
    public class HubEscapeControllerInstaller : ScriptableObjectInstaller {
        
        public override void InstallBindings() {
            this.Container.BindInterfacesTo<HubEscapeController>().AsSingle();
        }
    }
}
