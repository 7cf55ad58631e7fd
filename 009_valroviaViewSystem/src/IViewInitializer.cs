/*
 * Component that sets a view's starting visibility without any animation.
 */
namespace valrovia.ViewSystem {
    public interface IViewInitializer {
        bool Enabled { get; set; }
        void Initialize(bool visible);
    }
}
