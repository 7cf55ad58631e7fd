// Stands in for the Unity engine types and members that 015's Core/Tools call and the engine stand-in lacks: TextMeshPro
// (3D text), MeshRenderer, SortingGroup, AspectRatioFitter, CanvasScaler, Animation, MaterialPropertyBlock,
// CircleCollider2D, the UI layout interfaces and InputField's click.
// Written for this project from its callers in 015_TalreLinSchool/src/Core/Tools.
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public partial class MeshRenderer : Renderer
    {
    }

    public sealed partial class MaterialPropertyBlock
    {
    }

    public partial class CircleCollider2D : Collider2D
    {
    }

    public sealed partial class Animation : Behaviour
    {
    }
}

namespace UnityEngine.Rendering
{
    public sealed partial class SortingGroup : Behaviour
    {
    }
}

namespace UnityEngine.UI
{
    public partial class AspectRatioFitter : UIBehaviour
    {
    }

    public partial class CanvasScaler : UIBehaviour
    {
    }

    public interface ILayoutElement { }
    public interface ILayoutController { }
    public interface ILayoutSelfController : ILayoutController { }

    public partial class InputField : IPointerClickHandler
    {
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
