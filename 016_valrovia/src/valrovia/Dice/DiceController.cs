/*
 * Turns a mouse click, or each new touch, into a raycast from the main camera and passes the
 * result to DiceMain. Presses over UI elements are ignored. Any other press first closes the
 * add-dice menu. A hit on a die, including one of its child colliders, goes to TouchDice. A hit on
 * anything else rolls every die, and a miss does nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

namespace VALROVIA.Dice
{
    public class DiceController : MonoBehaviour
    {
        [Inject] private DiceMain main;
        [SerializeField] private DiceUI diceUI;

        RaycastHit hit;
        Ray ray;
        /// <summary>
        /// This is the bit for layer 2. Start inverts it, so raycasts test every layer except layer
        /// 2.
        /// </summary>
        int raycastLayerMask = 1 << 2;

        void Start()
        {
            raycastLayerMask = ~raycastLayerMask;
        }

        void Update()
        {
            // Android and iPhone players read touches; every other platform, including the editor,
            // reads the mouse.
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                case RuntimePlatform.IPhonePlayer:
                    TouchController();
                    break;
                default:
                    MouseController();
                    break;
            }
        }

        private void MouseController()
        {
            if (Input.GetMouseButtonDown(0))
            {
                if (IsPointerOverUIObject(Input.mousePosition))
                {
                    return;
                }

                ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                TouchCollider();
            }
        }

        private void TouchController()
        {
            if (Input.touchCount < 1)
            {
                return;
            }

            // Each touch that began this frame is handled on its own, so two fingers can hit two
            // dice in the same frame.
            for (int i = 0; i < Input.touchCount; i++)
            {
                Touch touch = Input.GetTouch(i);

                if (touch.phase == TouchPhase.Began)
                {
                    if (IsPointerOverUIObject(touch.position))
                    {
                        continue;
                    }

                    ray = Camera.main.ScreenPointToRay(touch.position);
                    TouchCollider();
                }
            }
        }

        private void TouchCollider()
        {
            diceUI.ShowHideMenu(false);

            Collider collider = null;

            // The raycast is limited to 100 units.
            if (Physics.Raycast(ray, out hit, 100, raycastLayerMask))
            {
                if (hit.collider != null)
                {
                    collider = hit.collider;
                }
            }

            if (collider == null)
            {
                return;
            }

            // GetComponentInParent means a collider on a child object of a die still counts as
            // that die.
            if (collider.GetComponentInParent<Dice>() != null)
            {
                main.TouchDice(collider.GetComponentInParent<Dice>());
                return;
            }

            main.RollDices();
        }

        /// <summary>
        /// Any UI raycast hit at this position counts as being over UI, whatever the element is.
        /// This needs an active EventSystem.
        /// </summary>
        private bool IsPointerOverUIObject(Vector2 inputPos)
        {
            PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
            eventDataCurrentPosition.position = inputPos;
            List<RaycastResult> results = new List<RaycastResult>();
            EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
            return results.Count > 0;
        }
    }
}
