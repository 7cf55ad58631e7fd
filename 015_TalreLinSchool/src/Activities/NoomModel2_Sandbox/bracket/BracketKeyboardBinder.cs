/*
 * Opens a numerical keyboard when a bracket is tapped rather than dragged. Typed values go to the
 * bracket's Answer until it accepts one or the input is cancelled. The input for the configured
 * type is fetched in Start. While answering it is moved near the bracket and set to stay open and
 * clear itself on each validation. Both flags are put back when a cancel or a right answer ends
 * the loop.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

using TalreLin.NumericalInput;
using TalreLin.NumericalInput.InputType;
using TalreLin.NumericalInput.Interfaces;
using TalreLin.School.Core.Menus.ErrorFeedback;

namespace TalreLin.School.Activities.NoomModel2_Sandbox.bracket
{
	public class BracketKeyboardBinder : MonoBehaviour, IPointerClickHandler, IDragHandler
	{
		#region Attributes
		[Inject] private ErrorNotifier errorNotifier;
		[Inject] private NumericalInputMultiplexer inputMultiplexer;

		[SerializeField] private NumericalInputType inputType;

		private INumericalInput<uint> currentInput;
		[SerializeField] private BracketModelAnswerable bracket;

		/// <summary>
		/// Set by any drag so that the click ending the drag does not open the keyboard; every
		/// click clears it.
		/// </summary>
		private bool isDragging = false;
		#endregion

		#region MonoBehaviour API
		private void Start()
		{
			currentInput = inputMultiplexer.GetInput<uint>(inputType);
		}
		#endregion

		#region IDragHandler implementation
		public void OnDrag(PointerEventData eventData)
		{
			isDragging = true;
		}
		#endregion

		#region IPointerClickHandler implementation
		public void OnPointerClick(PointerEventData eventData)
		{
			if (!isDragging)
			{
				OpenInputAndRequest();
			}

			isDragging = false;
		}
		#endregion

		#region Class own
		private async void OpenInputAndRequest()
		{
			// An answered bracket never reopens the keyboard.
			if (bracket.AlreadyAnswered)
			{
				return;
			}

			var topLeftInput = currentInput as NumericalInputBase<uint>;

			// Change input position to put it inside the scene
			var inputRootTransform = topLeftInput.Root;

			// Centers the input at x 0, 5 units below this object, keeping the input's own depth.
			inputRootTransform.position = new Vector3(0, transform.position.y - 5.0f, inputRootTransform.position.z);

			topLeftInput.CloseOnValidate = false;
			topLeftInput.ClearValueOnValidate = true;

			(bool hasBeenCanceled, uint value) = await inputMultiplexer.RequestInput(currentInput, (uint)bracket.IntValue);

			if (hasBeenCanceled)
			{
				topLeftInput.CloseOnValidate = true;
				topLeftInput.ClearValueOnValidate = false;
				return;
			}

			// The uint is rounded to int. Answer marks the bracket answered only when the value
			// matches.
			bracket.Answer(Mathf.RoundToInt(value));

			if (bracket.AlreadyAnswered)
			{
				topLeftInput.CloseOnValidate = true;
				topLeftInput.ClearValueOnValidate = false;
				inputMultiplexer.Hide(currentInput);
			}
			else
			{
				// A wrong value shows an error and requests again while the input stays open.
				errorNotifier.DisplayError();
				OpenInputAndRequest();
			}
		}
		#endregion
	}
}
