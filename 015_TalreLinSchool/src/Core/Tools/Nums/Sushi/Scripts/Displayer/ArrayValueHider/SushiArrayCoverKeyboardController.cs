/*
 * Cover controller variant where removing a shown cover takes a typed answer. Toggling a shown
 * cover registers this object with the quiz keyboard, together with the expected number. Select,
 * ValidateAnswer and UnSelect are the receiver side of that exchange: a correct answer hides the
 * cover and a wrong one leaves it shown.
 */
using UnityEngine;
using Zenject;
using TalreLin.School.Activities.SushiArray_Quiz;
using static TalreLin.School.Activities.SushiArray_Quiz.SushiArrayQuizKeyboardController;

namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Displayer.ArrayValueHider
{
    public class SushiArrayCoverKeyboardController : SushiArrayCoverController, IKeyboardInputReceiver
    {
        [Inject]
        private SushiArrayQuizKeyboardController keyboardController;

        [SerializeField]
        private Dragable dragable;

        [SerializeField]
        private UnityEngine.Rendering.SortingGroup sortingGroup;

        public override void ToggleCover()
        {
            if(view.Visible)
            {
                // Expected answer: multiplicand 4 and multiplier 3 give 12; in division mode it is
                // the multiplicand alone, 4.
                int answer = sushi.Multiplicand * (sushi.DivisionMode ? 1 : sushi.Multiplier);
                keyboardController.SetCurrentKeyboardable(this, (uint)answer);
            }
            else
                view.SetVisible(true);
        }

        public void ValidateAnswer(bool correct)
        {
            if(correct)
                view.Visible = false;
        }

        public void Select()
        {
            dragable.enabled = false;

            Vector2 sushiCenter = SushiUtils.GetSushiRect(sushi).center;
            Vector2 keyboardPivot = Vector2.zero;

            // In division mode the keyboard hangs below the sushi centre from its top-centre
            // pivot. Otherwise it opens from the centre toward the camera's position: a sushi
            // below and left of the camera gets pivot (0,0), so the keyboard extends up and right.
            if(sushi.DivisionMode)
            {
                keyboardPivot.y = 1;
                keyboardPivot.x = 0.5f;
            }
            else
            {
                keyboardPivot.y = sushiCenter.y < Camera.main.transform.position.y ? 0 : 1 ;
                keyboardPivot.x = sushiCenter.x < Camera.main.transform.position.x ? 0 : 1 ;
            }

            keyboardController.KeyboardTransform.pivot = keyboardPivot;
            keyboardController.KeyboardTransform.position = sushiCenter;

            sortingGroup.sortingOrder = 2;
        }

        public void UnSelect()
        {
            // Without a Dragable nothing is restored, sorting order included.
            if (dragable == null)
                return;

            dragable.enabled = true;
            sortingGroup.sortingOrder = 0;
        }
    }
}
