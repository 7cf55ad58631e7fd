/*
 * Defines one awaitable animation step that SceneContextMonoLoader runs before any transition or
 * load.
 */
using Cysharp.Threading.Tasks;

namespace TalreLin.Zenject.SceneContextHierarchy
{
    public interface ISceneLoaderAnimation
    {
        UniTask Animate();
    }
}
