// Stand-in for DOTween (DG.Tweening): namespaces that the project's files name in `using`
// lines but take nothing from. Written for this project from its callers; each needs one type
// to exist for those lines to compile.
namespace DG.Tweening.Core.Enums { internal static class NamespaceInUse { } }
namespace DG.Tweening.Plugins { internal static class NamespaceInUse { } }
namespace DG.Tweening.Plugins.Core.PathCore { internal static class NamespaceInUse { } }
