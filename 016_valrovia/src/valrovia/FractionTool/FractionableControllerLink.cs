/*
 * Each frame, stretches a sprite from the controller to the object it is bound to. The sprite is
 * hidden when nothing is bound or the target is not a MonoBehaviour.
 */
using UnityEngine;

namespace VALROVIA.FractionTool
{
    public class FractionableControllerLink : MonoBehaviour
    {
        [SerializeField]
        SpriteRenderer link;

        [SerializeField]
        FractionController fractionController;
        private void Update()
        {
            if (fractionController != null && fractionController.Fractionable != null && fractionController.Fractionable is MonoBehaviour)
            {
                ILinkable linkable= fractionController.Fractionable as ILinkable;
                MonoBehaviour monoBehaviourFractionable = fractionController.Fractionable as MonoBehaviour;
                if(monoBehaviourFractionable!=null)
                {
                    link.enabled = true;
                    Vector3 farPos = fractionController.transform.position;
                    // A RectTransform position is treated as screen coordinates and converted to
                    // world space through the main camera.
                    if(fractionController.transform is RectTransform)
                    {
                        farPos = Camera.main.ScreenToWorldPoint(fractionController.transform.position);
                    }
                    farPos.z = 1;

                    Vector3 nearPos = monoBehaviourFractionable.transform.position;
                    // Targets that implement ILinkable give their own anchor point instead of
                    // their transform position.
                    if (linkable != null)
                    {
                        nearPos = linkable.GetLinkablePos();
                    }
                    nearPos.z = farPos.z;

                    link.transform.position = farPos;

                    Vector3 direction = nearPos - farPos;
                    // Subtracting a quarter turn lines up the sprite's local up axis with the
                    // direction. For example, a target straight to the right gives an atan2 of 0
                    // and a rotation of -90 degrees.
                    float angle = (Mathf.Atan2(direction.y, direction.x) - Mathf.PI * 0.5f);

                    link.transform.rotation = Quaternion.Euler(0, 0, angle * Mathf.Rad2Deg);

                    // The length is divided by the world Y scale so the drawn sprite spans exactly
                    // the distance between the two points, with a fixed width of 0.2.
                    link.size = new Vector2(0.2f, direction.magnitude / link.transform.lossyScale.y);
                }

                else
                {
                    link.enabled = false;

                }
            }
            else
            {
                link.enabled = false;

            }
        }
    }
}
