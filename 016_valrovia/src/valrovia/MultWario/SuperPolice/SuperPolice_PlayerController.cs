/*
 * Each frame turns a new mouse click or touch into a 2D physics pick at that screen point and
 * forwards the hit to a SuperPolice_Tile's OnClickTile or a SuperPolice_Bomb's OnClickBomb.
 * Android and iOS players read touches; every other platform, the editor included, reads the left
 * mouse button.
 */
using UnityEngine;

namespace VALROVIA.MultWario.SuperPolice
{
    public class SuperPolice_PlayerController : MonoBehaviour
    {
        private SuperPolice main;
        void Start()
        {
            main = FindObjectOfType<SuperPolice>();
        }

        void Update()
        {
            var platform = Application.platform;
            // Touch platforms return right after handling touches, so the mouse path never runs on
            // them.
            if (platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer)
            {
                TouchController();
                return;
            }

            MouseController();
        }

        void MouseController()
        {
            if (Input.GetMouseButtonDown(0))
            {
                // A ray with zero direction only reports a collider containing the converted
                // point, so it works as a point pick.
                var hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
                if (hit.collider != null)
                {
                    if (hit.collider.GetComponent<SuperPolice_Tile>() != null)
                    {
                        hit.collider.GetComponent<SuperPolice_Tile>().OnClickTile();
                    }

                    // The two components are checked independently, so a collider holding both
                    // would receive both calls.
                    if (hit.collider.GetComponent<SuperPolice_Bomb>() != null)
                    {
                        hit.collider.GetComponent<SuperPolice_Bomb>().OnClickBomb();
                    }
                }
            }
        }

        void TouchController()
        {
            if(Input.touchCount <= 0)
            {
                return;
            }

            for (int i = 0; i < Input.touchCount; i++)
            {
                var t = Input.GetTouch(i);
                var hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(t.position), Vector2.zero);
                // Only touches in their Began phase count, so a held finger clicks once, and
                // several fingers starting in the same frame each get their own pick.
                if (t.phase == TouchPhase.Began && hit.collider != null)
                {
                    if (hit.collider.GetComponent<SuperPolice_Tile>() != null)
                    {
                        hit.collider.GetComponent<SuperPolice_Tile>().OnClickTile();
                    }

                    if (hit.collider.GetComponent<SuperPolice_Bomb>() != null)
                    {
                        hit.collider.GetComponent<SuperPolice_Bomb>().OnClickBomb();
                    }
                }
            }

        }
    }
}
