/*
 * Plugin contract that registers its bindings into a Zenject container.
 */
using Zenject;

namespace VALROVIA.Glocalization.Plugin
{
    public interface ILocalizationPlugin
    {
        void Install(DiContainer container);
    }
}
