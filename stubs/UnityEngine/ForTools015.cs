// Stands in for the Unity engine types and members that 015's Core/Tools call and the engine stand-in lacks: TextMeshPro
// (3D text), MeshRenderer, SortingGroup, AspectRatioFitter, CanvasScaler, Animation, MaterialPropertyBlock,
// CircleCollider2D, the UI layout interfaces and InputField's click; material properties by name or id, render textures,
// cameras' targets, texture pixels, line colours and widths, raycasts and collisions.
// Nothing is rendered and there is no physics world: what is set is kept, Blit/Render draw nothing, rays hit nothing.
// Written for this project from its callers in 015_TalreLinSchool/src/Core/Tools.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public partial class MeshRenderer : Renderer
    {
    }

    /// <summary>Shader property names and their ids: one id per name, as in Unity.</summary>
    public sealed partial class Shader : Object
    {
        static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();
        static readonly List<string> s_Names = new List<string>();
        public static int PropertyToID(string name)
        {
            if (!s_Ids.TryGetValue(name, out var id)) { s_Ids[name] = id = s_Names.Count; s_Names.Add(name); }
            return id;
        }
        internal static string IdToName(int id) => s_Names[id];
    }

    public partial class Material
    {
        readonly Dictionary<string, Vector4> m_Vectors = new Dictionary<string, Vector4>();
        readonly Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
        public float GetFloat(int nameID) => GetFloat(Shader.IdToName(nameID));
        public void SetFloat(int nameID, float value) => SetFloat(Shader.IdToName(nameID), value);
        public void SetVector(string name, Vector4 value) => m_Vectors[name] = value;
        public void SetVector(int nameID, Vector4 value) => SetVector(Shader.IdToName(nameID), value);
        /// <summary>"_MainTex" is the main texture.</summary>
        public void SetTexture(string name, Texture value)
        {
            if (name == "_MainTex") mainTexture = value; else m_Textures[name] = value;
        }
    }

    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1 }

    public partial class RenderTexture
    {
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth) { }
        /// <summary>The texture that rendering goes to (null: the screen).</summary>
        public static RenderTexture active { get; set; }
        public bool useMipMap { get; set; }
        public bool autoGenerateMips { get; set; } = true;
        /// <summary>Frees the GPU copy; the stand-in has none.</summary>
        public void Release() { }
        public RenderTextureDescriptor descriptor => new RenderTextureDescriptor(width, height);
        /// <summary>A texture of the descriptor's size; the stand-in keeps no pool.</summary>
        public static RenderTexture GetTemporary(RenderTextureDescriptor desc) => new RenderTexture(desc.width, desc.height, 0);
        public static void ReleaseTemporary(RenderTexture temp) => temp.Release();
    }

    public struct RenderTextureDescriptor
    {
        public RenderTextureDescriptor(int width, int height) { this.width = width; this.height = height; }
        public int width { get; }
        public int height { get; }
    }

    /// <summary>Draws nothing: the stand-in has no GPU.</summary>
    public static partial class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
    }

    public sealed partial class Texture2D
    {
        static Texture2D s_Black;
        /// <summary>A small all-black texture (alpha 0), as Unity's.</summary>
        public static Texture2D blackTexture => s_Black ??= new Texture2D(4, 4);
        /// <summary>Level 0 is the only level the stand-in keeps.</summary>
        public Color[] GetPixels(int miplevel) => GetPixels();
        public void SetPixels(Color[] colors, int miplevel) => SetPixels(colors);
        /// <summary>Bilinear sample at normalized (u, v), clamped at the edges.</summary>
        public Color GetPixelBilinear(float u, float v)
        {
            float x = u * width - 0.5f, y = v * height - 0.5f;
            int x0 = Mathf.FloorToInt(x), y0 = Mathf.FloorToInt(y);
            float fx = x - x0, fy = y - y0;
            var bottom = Color.Lerp(GetPixel(x0, y0), GetPixel(x0 + 1, y0), fx);
            var top = Color.Lerp(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), fx);
            return Color.Lerp(bottom, top, fy);
        }
    }

    public partial class Camera
    {
        /// <summary>Where the camera renders to (null: the screen); Render draws nothing.</summary>
        public RenderTexture targetTexture { get; set; }
        public int cullingMask { get; set; } = -1;
        public void Render() { }
    }

    public partial class LineRenderer
    {
        public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
    }

    public sealed partial class Sprite
    {
        public Rect textureRect => rect;
        public float pixelsPerUnit => 100f;
    }

    public partial struct RaycastHit
    {
        public float distance { get; internal set; }
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
    }

    /// <summary>No physics world: rays meet colliders by their boxes (Raycast(Ray...)), and there are no contacts to ignore.</summary>
    public static partial class Physics
    {
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) => Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true) { }
    }

    public partial struct LayerMask
    {
        /// <summary>The mask with the bit of each named layer; unknown names add nothing.</summary>
        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (var name in layerNames)
                if (NameToLayer(name) is int layer && layer >= 0) mask |= 1 << layer;
            return mask;
        }
    }

    public static partial class ColorUtility
    {
        /// <summary>"RRGGBB" for a rich-text colour tag.</summary>
        public static string ToHtmlStringRGB(Color color) => ToHtmlStringRGBA(color).Substring(0, 6);
    }

    public sealed partial class RectTransformUtility
    {
        /// <summary>World to screen through the camera; with no camera (overlay canvas) world units are screen pixels.</summary>
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => cam != null ? (Vector2)cam.WorldToScreenPoint(worldPoint) : (Vector2)worldPoint;
    }

    public partial class Collider2D
    {
        public Vector2 offset { get; set; }
    }

    /// <summary>Per-renderer property overrides; the renderer keeps the block it is given.</summary>
    public sealed partial class MaterialPropertyBlock
    {
        readonly Dictionary<int, float> m_Floats = new Dictionary<int, float>();
        readonly Dictionary<int, Color> m_Colors = new Dictionary<int, Color>();
        public void SetFloat(int nameID, float value) => m_Floats[nameID] = value;
        public void SetColor(int nameID, Color value) => m_Colors[nameID] = value;
    }

    public partial class Renderer
    {
        MaterialPropertyBlock m_PropertyBlock;
        public void SetPropertyBlock(MaterialPropertyBlock properties) => m_PropertyBlock = properties;
    }

    /// <summary>No physics world: forces move nothing.</summary>
    public partial class Rigidbody
    {
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) { }
    }

    public partial struct Vector2
    {
        public static float SqrMagnitude(Vector2 a) => a.SqrMagnitude();
    }

    /// <summary>Editor scene-view drawing: the player draws nothing.</summary>
    public static partial class Gizmos
    {
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    public sealed partial class TextGenerator
    {
        public int fontSizeUsedForBestFit { get; internal set; }
    }

    public partial class CircleCollider2D : Collider2D
    {
    }

    /// <summary>Legacy animation: plays nothing, keeps whether it was told to play.</summary>
    public sealed partial class Animation : Behaviour
    {
        public bool isPlaying { get; private set; }
        public bool Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }
}

namespace UnityEngine.EventSystems
{
    public partial struct RaycastResult
    {
        public BaseRaycaster module;
    }

    public abstract partial class BaseRaycaster
    {
        /// <summary>Unity's are abstract; here a raycaster that does not override them sees nothing.</summary>
        public virtual Camera eventCamera => null;
        public virtual void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList) { }
    }

    public static partial class ExecuteEvents
    {
        /// <summary>The event data as the handler's type; wrong data is an error, as in Unity.</summary>
        public static T ValidateEventData<T>(BaseEventData data) where T : class =>
            data as T ?? throw new ArgumentException($"Invalid type: {data.GetType()} passed to event expecting {typeof(T)}");
    }
}

namespace UnityEngine.Rendering
{
    public sealed partial class SortingGroup : Behaviour
    {
        public int sortingOrder { get; set; }
    }
}

namespace UnityEngine.UI
{
    /// <summary>Keeps its mode and ratio; the stand-in runs no layout.</summary>
    public partial class AspectRatioFitter : UIBehaviour
    {
        public enum AspectMode { None, WidthControlsHeight, HeightControlsWidth, FitInParent, EnvelopeParent }
        public AspectMode aspectMode { get; set; }
        public float aspectRatio { get; set; } = 1f;
    }

    public partial class CanvasScaler : UIBehaviour
    {
        public float dynamicPixelsPerUnit { get; set; } = 1f;
    }

    /// <summary>Keeps the sizes set on it; the stand-in runs no layout.</summary>
    public partial class LayoutElement : UIBehaviour
    {
        public float flexibleWidth { get; set; } = -1f;
        public float flexibleHeight { get; set; } = -1f;
    }

    public partial class Text
    {
        TextGenerator m_CachedGenerator;
        /// <summary>The last layout of this text, with its best-fit size (ForAcc001b).</summary>
        public TextGenerator cachedTextGenerator
        {
            get
            {
                m_CachedGenerator ??= new TextGenerator();
                m_CachedGenerator.fontSizeUsedForBestFit = BestFitSize();
                return m_CachedGenerator;
            }
        }
    }

    public abstract partial class Graphic
    {
        Material m_Material;
        /// <summary>This graphic's material (a default one made on first use).</summary>
        public virtual Material material { get => m_Material ??= new Material(); set => m_Material = value; }
    }

    public interface ILayoutElement { }
    public interface ILayoutController { }
    public interface ILayoutSelfController : ILayoutController { }

    public partial class InputField : IPointerClickHandler
    {
        /// <summary>The caret's character index, kept within the text.</summary>
        public int caretPosition { get => Math.Min(m_CaretPosition, text.Length); set => m_CaretPosition = Math.Max(0, Math.Min(value, text.Length)); }
        int m_CaretPosition;

        /// <summary>A left click focuses the field, as in Unity.</summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left) ActivateInputField();
        }
    }
}

namespace TMPro
{
    public partial class TextMeshPro : TMP_Text
    {
    }
}
