/*
 * Draws a trail that follows the left mouse button, but only while the rubber reports IsActive.
 * Each frame the cursor is converted to a world point and flattened to z = 0 before the trail is
 * moved there.
 */
using UnityEngine;

namespace TalreLin.School.Core.Tools
{
    public class RubberFX : MonoBehaviour
    {
        [SerializeField]
        private Rubber rubber;
        [SerializeField]
        TrailRenderer trail;
        void Update()
        {
            if (rubber.IsActive)
            {
                if (Input.GetMouseButtonDown(0))
                {
                    Vector3 mousePoint = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                    mousePoint.z = 0;
                    // On press the trail jumps to the new cursor point, and it is cleared on both
                    // sides of that move so the jump leaves no streak from the last stroke.
                    trail.Clear();
                    trail.transform.position = mousePoint;
                    trail.Clear();
                }
                if (Input.GetMouseButton(0))
                {
                    Vector3 mousePoint = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                    mousePoint.z = 0;
                    trail.transform.position = mousePoint;
                }
                if (Input.GetMouseButtonUp(0))
                {
                    // On release the stroke is wiped, so no trail stays on screen once the button
                    // is up.
                    trail.Clear();
                }
            }
        }
    }
}
