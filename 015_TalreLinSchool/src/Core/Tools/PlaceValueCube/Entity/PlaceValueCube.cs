/*
 * A clickable scene cube that stores a place, a color and a size, pushes the color and size into
 * its MeshRenderer as shader properties through a reused MaterialPropertyBlock, and re-raises
 * every pointer and drag callback as a C# event carrying the cube itself. SetProperties can be
 * called before Awake: it then only stores the values and sets a flag, and Start applies them once
 * the collider, Movable and renderer references are resolved. SetColor has no such deferral and
 * needs the renderer already set. The internal fields active, landing, grouped and group are never
 * written by this class's own methods.
 */
using System;
using DG.Tweening;
using TalreLin.CameraPerspective.Scripts;
using TalreLin.School.Core.Tools.EntitySystem.Spawner;
using TalreLin.School.Core.Tools.PlaceValueCube.Controllers;
using TalreLin.School.Core.Tools.PlaceValueCube.Utilities;
using TalreLin.School.Stickers.Views.Movable;
using UnityEngine;
using UnityEngine.EventSystems;

namespace TalreLin.School.Core.Tools.PlaceValueCube.Entity
{
    [RequireComponent(typeof(MeshRenderer))]
    [RequireComponent(typeof(Movable))]
    [RequireComponent(typeof(Collider))]
    [RequireComponent(typeof(TransformPerspective))]
    public class PlaceValueCube : MonoBehaviour, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler, IPointerUpHandler
    {
        /// <summary>
        /// The cube is passed with the event data so that one handler can be subscribed to many
        /// cubes and still tell which one fired.
        /// </summary>
        public delegate void PlaceValueCubeEvent(PlaceValueCube cube, PointerEventData eventData);
        public event PlaceValueCubeEvent onDown;
        public event PlaceValueCubeEvent onUp;
        public event PlaceValueCubeEvent onClick;
        public event PlaceValueCubeEvent onBeginDrag;
        public event PlaceValueCubeEvent onDrag;
        public event PlaceValueCubeEvent onEndDrag;

        public int Place => place;
        public Color Color => color;
        public Color OriginalColor => originalColor;
        public Vector3 Size => size;
        public TransformPerspective TransformPerspective => transformPerspective;

        /// <summary>
        /// Range limits only the inspector slider; SetProperties stores any int it is given.
        /// </summary>
        [SerializeField]
        [Range(0, 6)]
        private int place;

        [SerializeField]
        private Movable movable;

        [SerializeField]
        private BoxCollider collider;

        [SerializeField]
        private MeshRenderer renderer;

        [SerializeField]
        private TransformPerspective transformPerspective;

        [SerializeField]
        internal PlaceValueEntityAnimation animation;

        [SerializeField]
        internal Color color;

        [SerializeField]
        internal Color originalColor;

        [SerializeField]
        internal Vector3 size;

        /// <summary>
        /// Created lazily by SetProperties or SetColor and reused, so values set by an earlier call
        /// stay in the block until they are overwritten.
        /// </summary>
        private MaterialPropertyBlock propertyBlock;
        private Tweener punchTween;
        /// <summary>
        /// Set in Awake; until then SetProperties only records its values and defers, and
        /// OnValidate does nothing.
        /// </summary>
        private bool initialized;
        /// <summary>
        /// Set when SetProperties could not reach the renderer, so Start reapplies the stored
        /// place, color and size.
        /// </summary>
        private bool deferredProperties;

        //These are stateful and should not be used to serialize. They are used for internal pooling and life cycle purposes, the inspector shouldn't operate on it
        internal GameObject gameObjectCache;
        /// <summary>
        /// PlaceValueEntityManager.GetEntities yields only cubes with this flag set.
        /// </summary>
        internal bool active;
        internal bool landing;
        internal bool grouped;
        internal PlaceValueEntityGroup group;

        private void Awake()
        {
            initialized = true;
        }

        private void Start()
        {
            // Unity's overloaded null check is used, so a destroyed or unassigned
            // component is replaced here.
            collider = collider ? collider : GetComponent<BoxCollider>();
            movable = movable ? movable : GetComponent<Movable>();
            renderer = renderer ? renderer : GetComponent<MeshRenderer>();
            // Runs after the renderer fallback above, so a call made before Start is applied once
            // the renderer is known.
            if (deferredProperties)
            {
                SetProperties(place, color, size);
            }
        }

        private void OnDestroy()
        {
            propertyBlock = null;
        }

        public void SetProperties(int place, Color color, Vector3 size)
        {
            propertyBlock = propertyBlock ?? new MaterialPropertyBlock();

            this.place = place;
            this.color = color;
            this.size = size;
            // Both conditions are needed: before Awake, or while the renderer is still unset
            // before Start, the values are only stored.
            if (initialized && renderer)
            {
                propertyBlock.SetColor(PlaceValueShaderUtility.colorId, color);
                propertyBlock.SetFloat(PlaceValueShaderUtility.sizeXId, size.x);
                propertyBlock.SetFloat(PlaceValueShaderUtility.sizeYId, size.y);
                propertyBlock.SetFloat(PlaceValueShaderUtility.sizeZId, size.z);
                renderer.SetPropertyBlock(propertyBlock);
            }
            else
            {
                deferredProperties = true;
            }
        }

        /// <summary>
        /// If SetProperties never reached the renderer, the block holds only the color, and the
        /// size properties are not part of what this call applies.
        /// </summary>
        public void SetColor(Color color)
        {
            this.color = color;
            propertyBlock = propertyBlock ?? new MaterialPropertyBlock();
            propertyBlock.SetColor(PlaceValueShaderUtility.colorId, color);
            renderer.SetPropertyBlock(propertyBlock);
        }

        /// <summary>
        /// Unity calls this in the editor when an inspector value changes; the initialized check
        /// skips calls made before Awake.
        /// </summary>
        private void OnValidate()
        {
            if (initialized)
            {
                SetProperties(place, color, size);
            }
        }

        /// <summary>
        /// The null-conditional invoke makes a click with no subscribers a no-op; the other pointer
        /// handlers below follow the same pattern.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            onClick?.Invoke(this, eventData);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            onDown?.Invoke(this, eventData);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            onUp?.Invoke(this, eventData);
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            onBeginDrag?.Invoke(this, eventData);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            onEndDrag?.Invoke(this, eventData);
        }

        public void OnDrag(PointerEventData eventData)
        {
            onDrag?.Invoke(this, eventData);
        }
    }
}
