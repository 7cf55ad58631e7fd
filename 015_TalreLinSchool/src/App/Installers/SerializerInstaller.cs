/*
 * Binds ISerializor<string> to one shared instance of T, so the code installing this chooses the
 * serializer type.
 */
using VALROVIA.Persistence;
using Zenject;

namespace TalreLin.School.App.Installers
{
    public class SerializerInstaller<T> : Installer<SerializerInstaller<T>> where T : ISerializor<string>
    {
        public override void InstallBindings()
        {
            Container.Bind<ISerializor<string>>().To<T>().AsSingle();
        }
    }
}
