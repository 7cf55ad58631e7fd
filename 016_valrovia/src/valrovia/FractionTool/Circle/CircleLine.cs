/*
 * One divider spoke. The sprite is sized thickness × length and rotated about z. Both values are
 * stored because changing either one rewrites the full sprite size.
 */
using UnityEngine;
namespace VALROVIA.FractionTool.Circle {
    public class CircleLine : MonoBehaviour {
        [SerializeField] SpriteRenderer sprite;

        [SerializeField] float lenght = 1f;
        [SerializeField] float tickness = 0.05f;
        [SerializeField] float angle;
        public float Angle {
            get { return angle; }
        }
        public float Lenght {
            get { return lenght; }
        }

        public float Tickness {
            get { return tickness; }
        }

        public void SetColor(Color _col) {
            sprite.color = _col;
        }

        public void SetLenght(float _lenght) {
            lenght = _lenght;
            sprite.size = new Vector2(tickness, lenght);
        }

        public void SetTickness(float _tickness) {
            tickness = _tickness;
            sprite.size = new Vector2(tickness, lenght);
        }

        /// <summary>
        /// The angle is in degrees, and Unity's positive z rotation turns it anticlockwise.
        /// </summary>
        public void SetAngle(float _angle) {
            angle = _angle;
            transform.rotation = Quaternion.Euler(new Vector3(0, 0, _angle));
        }
    }
}
