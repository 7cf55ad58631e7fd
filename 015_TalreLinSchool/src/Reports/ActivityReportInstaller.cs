/*
 * Registers ActivityReportManager and ActivityReportSynchronizer in the Zenject container, each as
 * one shared instance bound to its interfaces and to its own type.
 */
using Zenject;

namespace TalreLin.School.Reports
{
    public class ActivityReportInstaller : Installer<ActivityReportInstaller>
    {
        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<ActivityReportManager>().AsSingle();
            Container.BindInterfacesAndSelfTo<ActivityReportSynchronizer>().AsSingle();
        }
    }
}
