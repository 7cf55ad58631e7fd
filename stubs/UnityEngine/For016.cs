// Stands in for the Unity engine members that part 016 (valrovia, TALRETRA, TalreLin utilities) calls and the
// engine stand-in lacks: they keep what is set on them and do nothing else unless noted.
// Written for this project from its callers in 016.
namespace UnityEngine
{
    public partial class SpriteRenderer
    {
        public Sprite sprite { get; set; }
    }
}
