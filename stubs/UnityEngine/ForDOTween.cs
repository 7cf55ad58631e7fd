// Stands in for Unity's Material and SpriteRenderer, as far as the DOTween stand-in's shortcuts (DOColor, DOFloat) need
// them: they keep the values set on them and do nothing else.
// Written for this project from its callers (the DO* shortcuts that the project calls).
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Material : Object
    {
        readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();

        /// <summary>The "_Color" property.</summary>
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public float GetFloat(string name) => m_Floats.TryGetValue(name, out var v) ? v : 0f;
        public void SetFloat(string name, float value) => m_Floats[name] = value;
        public Color GetColor(string name) => m_Colors.TryGetValue(name, out var c) ? c : Color.white;
        public void SetColor(string name, Color value) => m_Colors[name] = value;
    }

    public partial class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;
    }
}
