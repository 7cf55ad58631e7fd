/*
 * Binds teacher mode from serialized settings, along with its view controller, editor initializer
 * and code-prompt prefab. Install lets a caller run these bindings on a container of its choosing.
 */
using TalreLin.AccountServices.TeacherAccess.Views;
using UnityEngine;
using Zenject;

namespace TalreLin.AccountServices.TeacherAccess
{
    /// <summary>
    /// Binds teacher mode with its codes, the code prompt and its view, and the teacher web links.
    /// </summary>
    [CreateAssetMenu(menuName = "TalreLin/Account Services/Create TeacherAccessScriptableInstaller", fileName = "TeacherAccessScriptableInstaller")]
    public class TeacherAccessScriptableInstaller : ScriptableObjectInstaller
    {
        [SerializeField] private TeacherMode.Settings teacherModeSettings;
        [SerializeField] private TeacherWeb.Settings teacherWebSettings;
        [SerializeField] private TeacherCodeView teacherCodeViewPrefab;

        public void Install(DiContainer container)
        {
            // Injecting first sets the installer's Container from the given container;
            // InstallBindings reads Container, so this order is required.
            container.Inject(this);
            InstallBindings();
        }

        public override void InstallBindings()
        {
            // TeacherMode's constructor takes these settings, so its codes come from this
            // serialized instance.
            Container.BindInstance(teacherModeSettings);
            Container.BindInstance(teacherWebSettings);
            Container.Bind<TeacherMode>().AsSingle();
            Container.BindInterfacesAndSelfTo<TeacherModeViewController>().AsSingle();
            Container.BindInterfacesTo<TeacherModeEditorInitializer>().AsSingle();
            // One instance of the prefab is created, on first resolve, and shared by every
            // consumer of TeacherCodeView.
            Container.Bind<TeacherCodeView>().FromComponentInNewPrefab(teacherCodeViewPrefab).AsSingle();
        }
    }
}
