// Stands in for Unity's RenderTexture and UnityEngine.Rendering.AsyncGPUReadbackRequest, named by UniTask's sources;
// nothing is rendered, so a readback is done at once and holds no data.
// Written for this project from its callers (the project's sources and the UniTask/UniRx runtime sources).
namespace UnityEngine
{
    public partial class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
    }
}

namespace UnityEngine.Rendering
{
    public partial struct AsyncGPUReadbackRequest
    {
        public bool done => true;
        public bool hasError => false;
        public int layerCount => 0;
        public int width => 0;
        public int height => 0;
        public int depth => 0;
        public void Update() { }
        public void WaitForCompletion() { }
    }
}
