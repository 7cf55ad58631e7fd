/*
 * Accepts custom elements and adds them into a scene container.
 */
using TalreLin.AccountServices.SceneCustomizer;

namespace TalreLin.AccountServices.SceneCustomizer
{
    public interface ISceneCustomizationContainer
    {
        void AddCustomElement(ISceneCustomElement element);
    }
}
