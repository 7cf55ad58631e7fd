/*
 * Links drag and tap input on a sushi to its dot array. Each frame it samples how far this object
 * moved, and while dragging it passes that delta to every dot as a drag speed. At the end of the
 * drag the speed is set back to zero. A tap pushes the dots away from the touch point, converted
 * to world space with the main camera.
 */
using UnityEngine;

namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Displayer.DotsArray
{
    public class DotsArrayDragAnimator : MonoBehaviour
    {
        [SerializeField] private DotsArray dotsArray;
        [SerializeField] private DraggableSushi draggable;

        private Vector2 dotsPositionLastFrame;
        private Vector2 dotsDeltaPosition;

        private Camera mainCamera;

        private void Awake()
        {
            mainCamera = Camera.main;

            AddClickDragListeners();
        }

        private void Update()
        {
            // The delta is the previous position minus the current one, so it points against the
            // movement and is multiplied by deltaTime. For example, moving from (0,0) to (1,0)
            // with deltaTime 0.02 gives (-0.02, 0).
            dotsDeltaPosition = (dotsPositionLastFrame - (Vector2)transform.position) * Time.deltaTime;
            dotsPositionLastFrame = transform.position;
        }

        public void AddClickDragListeners()
        {
            // Removing the handlers first means repeated calls leave a single subscription for
            // each handler.
            RemoveClickDragListeners();

            draggable.m_DraggedTch += OnSushiDragged;
            draggable.m_DraggedEndTch += OnSushiDraggedEnd;
            draggable.m_ClickedUpTch += OnSushiClicked;
        }

        public void RemoveClickDragListeners()
        {
            draggable.m_DraggedTch -= OnSushiDragged;
            draggable.m_DraggedEndTch -= OnSushiDraggedEnd;
            draggable.m_ClickedUpTch -= OnSushiClicked;
        }

        private void OnSushiDragged(Touchable touchable)
        {
            dotsArray.SetDotsDragSpeed(dotsDeltaPosition);
        }

        private void OnSushiDraggedEnd(Touchable touchable)
        {
            dotsArray.SetDotsDragSpeed(Vector2.zero);
        }

        private void OnSushiClicked(Touchable touchable)
        {
            Vector3 wordPosition = mainCamera.ScreenToWorldPoint(touchable.GetMyTouchPosition());
            dotsArray.PushDotsAwayFromPsoition(wordPosition);
        }

        private void OnDestroy()
        {
            RemoveClickDragListeners();
        }
    }
}
