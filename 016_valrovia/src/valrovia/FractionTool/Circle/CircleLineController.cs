/*
 * A draggable handle made of a line sprite ending in a back circle, with a front circle for
 * colour, all rotated through root. SetAngle takes radians and stores degrees for AngleDegree.
 */
using System;
using UnityEngine;

namespace VALROVIA.FractionTool.Circle {
    public class CircleLineController : MonoBehaviour {
        [SerializeField] protected SpriteRenderer line;
        [SerializeField] protected SpriteRenderer circleBack;
        [SerializeField] protected SpriteRenderer circleFront;
        [SerializeField] protected GameObject root;

        [SerializeField] protected float lenght = 1;
        [SerializeField] protected float tickness = 0.05f;
        [SerializeField] protected float angleDegree;
        [SerializeField] protected int spot;

        public float AngleDegree {
            get {
                return angleDegree;
            }
        }

        /// <summary>
        /// The line and the back circle share one colour; the front circle is coloured separately
        /// through SetCircleColor.
        /// </summary>
        public virtual void SetLineColor(Color _color) {
            line.color = _color;
            circleBack.color = _color;
        }
        
        public virtual void SetCircleColor(Color _color) {
            circleFront.color = _color;
        }

        public virtual void SetLenght(float _lenght) {
            lenght = _lenght;
            // Extends the line past the rim by half the back circle's scale plus spot times that
            // scale, so the circle sits outside the disc. For example, lenght 1.5, scale 2 and
            // spot 0 give 2.5, and the back circle is placed at y = 2.5.
            var lineLenght = lenght + (circleBack.transform.localScale.x * 0.5f + circleBack.transform.localScale.x * spot);
            line.size = new Vector2(tickness, lineLenght);
            circleBack.transform.localPosition = new Vector3(0, lineLenght, 0);
        }

        public virtual void SetTickness(float _tickness) {
            tickness = _tickness;
            line.size = new Vector2(tickness, lenght);
        }

        public virtual void SetCircleSize(float _size) {
            circleBack.transform.localScale = Vector3.one * _size;
        }

        /// <summary>
        /// Virtual so the divider can clamp the angle.
        /// </summary>
        public virtual void SetAngle(float _angleRad) {
            angleDegree = _angleRad * Mathf.Rad2Deg;
            root.transform.rotation = Quaternion.Euler(new Vector3(0, 0, angleDegree));
        }

        public event Action<float> onAngleChange;
    }
}
