/*
 * Draws one circular sector using a sprite and its own copy of a shader material. It keeps color,
 * alpha, rotation, slice angle and diameter as serialized state. Each public setter stores its
 * value, pushes it to the material or transform through a private Update method, and raises the
 * matching event followed by onParamsChanged. SetParams updates all three geometry values but
 * raises only onParamsChanged. Angles are stored in degrees and sent to the shader in radians.
 * Start copies the material and then applies the serialized values.
 */
using System;
using UnityEngine;

namespace VALROVIA.FractionTool.Circle
{
    public class CirclePart : MonoBehaviour
    {
        [SerializeField] private Material materialPrefab;
        [SerializeField] private SpriteRenderer spriteRenderer;

        [SerializeField] private Color circleColor = Color.white;
        [SerializeField] private float circleAlpha = 1.0f;
        [SerializeField] private float rotateAngle = 0.0f;
        [SerializeField] private float sliceAngle = 360.0f;
        [SerializeField] private float diameter = 1.0f;

        [SerializeField] private Sprite defaultSprite;

        public event Action<float> onDiameterChange;
        public event Action<float> onRotateAngleChange;
        public event Action<float> onSliceangleChange;
        public event Action<CirclePart> onParamsChanged;

        public event Action<int, int> onFractionChange;

        public Sprite CircleSprite
        {
            get { return spriteRenderer.sprite; }
        }

        public float Diameter
        {
            get { return diameter; }
        }

        public float RotateAngle
        {
            get { return rotateAngle; }
        }

        public float SliceAngle
        {
            get { return sliceAngle; }
        }

        public Color CircleColor
        {
            get { return circleColor; }
        }

        public float CircleAlpha
        {
            get { return circleAlpha; }
        }

        // Use this for initialization
        void Start()
        {
            // Each part gets its own material instance, so its shader parameters do not change
            // other parts built from the same prefab.
            Material material = Instantiate(materialPrefab);
            spriteRenderer.material = material;
            SetColor(circleColor);
            SetAlpha(circleAlpha);
            SetParams(rotateAngle, sliceAngle, diameter);
        }

        public void SetColor(Color _color)
        {
            circleColor = _color;
            // The stored alpha overrides the colour's own alpha, so SetColor keeps the current
            // transparency, and SetAlpha reapplies the stored colour with the new alpha.
            circleColor.a = circleAlpha;
            spriteRenderer.material.SetColor("_Color", circleColor);
        }

        public void SetAlpha(float _alpha)
        {
            circleAlpha = _alpha;
            SetColor(circleColor);
        }

        public void SetRotateAngle(float _angleDegree)
        {
            UpdateRotateAngle(_angleDegree);
            if (onRotateAngleChange != null)
                onRotateAngleChange.Invoke(rotateAngle);
            if (onParamsChanged != null)
                onParamsChanged.Invoke(this);
        }

        private void UpdateRotateAngle(float _angleDegree)
        {
            // The remainder keeps the sign and stays below 360.1 in magnitude. For example, 400
            // becomes 39.9, -30 stays -30, and 360 stays 360, so a full turn survives.
            rotateAngle = _angleDegree % 360.1f;
            spriteRenderer.material.SetFloat("_RotateAngle", rotateAngle * Mathf.Deg2Rad);
        }

        public void SetSliceAngle(float _angleDegree)
        {
            UpdateSliceAngle(_angleDegree);
            if (onSliceangleChange != null)
                onSliceangleChange.Invoke(sliceAngle);
            if (onParamsChanged != null)
                onParamsChanged.Invoke(this);
        }

        private void UpdateSliceAngle(float _angleDegree)
        {
            sliceAngle = _angleDegree % 360.1f;
            // Positive slices start at -π and end at -π plus the slice (90° gives -π to -π/2).
            // Negative slices end at π and start at π plus the slice (-90° gives π/2 to π).
            if (_angleDegree >= 0)
            {
                spriteRenderer.material.SetFloat("_StartAngle", -Mathf.PI);
                spriteRenderer.material.SetFloat("_EndAngle", Mathf.Abs(sliceAngle) * Mathf.Deg2Rad - Mathf.PI);
                return;
            }
            spriteRenderer.material.SetFloat("_EndAngle", Mathf.PI);
            spriteRenderer.material.SetFloat("_StartAngle", sliceAngle * Mathf.Deg2Rad + Mathf.PI);
        }

        public void SetDiameter(float _diameter)
        {
            UpdateDiameter(_diameter);
            if (onDiameterChange != null)
                onDiameterChange.Invoke(diameter);
            if (onParamsChanged != null)
                onParamsChanged.Invoke(this);
        }

        private void UpdateDiameter(float _diameter)
        {
            diameter = _diameter;
            // Scales the sprite renderer's transform uniformly by the diameter.
            spriteRenderer.transform.localScale = Vector3.one * _diameter;
        }

        public void SetParams(float _rotateAngleDegree, float _sliceAngleDegree, float _diameter)
        {
            // Sets diameter, then rotation, then slice without raising the individual events, and
            // raises onParamsChanged only once.
            UpdateDiameter(_diameter);
            UpdateRotateAngle(_rotateAngleDegree);
            UpdateSliceAngle(_sliceAngleDegree);
            if (onParamsChanged != null)
                onParamsChanged.Invoke(this);
        }

        public void SetSprite(Sprite _sprite)
        {
            // Passing null falls back to defaultSprite.
            if (_sprite != null)
            {
                spriteRenderer.sprite = _sprite;
            }
            else
            {
                spriteRenderer.sprite = defaultSprite;
            }
        }
    }
}
