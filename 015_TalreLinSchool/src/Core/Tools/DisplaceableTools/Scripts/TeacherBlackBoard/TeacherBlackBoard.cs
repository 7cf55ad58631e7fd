/*
 * Shows blackboard text that mirrors an input field and draws its own blinking caret image. The
 * canvas follows the ResizableBox size, and the input field's callbacks place and hide the caret.
 * A per-frame poll moves the caret when the field's caret index changes. Subscribing in Awake
 * catches the box's first OnSizeChanged from its Start, and OnDestroy removes every handler.
 */
using UnityEngine;
using UnityEngine.UI;
using VALROVIA.UIUtils;

namespace TalreLin.School.Core.Tools.DisplaceableTools.Scripts.TeacherBlackBoard
{
	public class TeacherBlackBoard : global::UnityEngine.MonoBehaviour
	{
		[SerializeField] private ResizableBox resizableBox;
		[SerializeField] private RectTransform canvasTransform;
		[SerializeField] private InputFieldBlackBoard inputField;
		[SerializeField] private Text textContent;
		[SerializeField] private Image imageCarret;
		[SerializeField] private CanvasScaler canvasScaler;

		/// <summary>
		/// The last caret index drawn, compared each frame with the input field's caret.
		/// </summary>
		int carretPosition = 0;

		void Awake()
		{
			resizableBox.OnSizeChanged += ResizableBoxSizeChanged;
			inputField.onValueChanged.AddListener(SetTextContent);
			inputField.OnInputFieldSelected += OnInputFieldSelected;
			inputField.OnInputFieldDeselected += OnInputFieldDeselected;
			inputField.OnInputFieldUpdate += OnInputFieldTestCarretChange;
			inputField.OnInputFieldPointerDown += OnInputFieldPointerDown;
		}

		void ResizableBoxSizeChanged(ResizableBox _box)
		{
			SetCanvasSize(_box.BoxSize);
		}

		void SetCanvasSize(Vector2 _size)
		{
			// Leaves a 0.2 margin on each axis: a 4 by 3 box gives a 3.8 by 2.8 canvas.
			canvasTransform.sizeDelta = _size - new Vector2(0.2f, .2f);
		}

		void Update()
		{
			// Switches three times per second: at 0.5 s the floor is 1 and the caret is hidden; at
			// 0.7 s it is 2 and the caret is shown.
			imageCarret.enabled = ((int)(Time.time * 3) % 2) == 0;
			if (imageCarret.gameObject.activeInHierarchy)
				UpdateCarretSize();
		}

		void UpdateCarretSize()
		{
			Vector2 sizeCarret = Vector2.zero;
			// The height is the best-fit font size in units: a size of 50 with 100 pixels per unit
			// gives a caret 0.5 high and 0.1 wide.
			sizeCarret.y = (textContent.cachedTextGenerator.fontSizeUsedForBestFit / canvasScaler.dynamicPixelsPerUnit);
			sizeCarret.x = sizeCarret.y / 5;
			imageCarret.rectTransform.sizeDelta = sizeCarret;
		}

		private void OnDestroy()
		{
			if (inputField != null)
			{
				inputField.onValueChanged.RemoveListener(SetTextContent);
				inputField.OnInputFieldSelected -= OnInputFieldSelected;
				inputField.OnInputFieldDeselected -= OnInputFieldDeselected;
				inputField.OnInputFieldUpdate -= OnInputFieldTestCarretChange;
				inputField.OnInputFieldPointerDown -= OnInputFieldPointerDown;
			}

			if (resizableBox != null)
				resizableBox.OnSizeChanged -= ResizableBoxSizeChanged;
		}

		public void SetTextContent(string _text)
		{
			textContent.text = _text;
		}

		void OnInputFieldSelected(InputFieldBlackBoard _inputField, Vector3 position)
		{
			Vector3 virtPos = Camera.main.ScreenToWorldPoint(position);
			virtPos.z = -1;
			Vector3 localPos = textContent.transform.InverseTransformPoint(virtPos);
			carretPosition = textContent.FindCharacterTouched(localPos);

			ShowCarretBeforeChar(carretPosition);

			// Pushing the index back makes typing insert where the tap landed.
			inputField.caretPosition = carretPosition;

			imageCarret.gameObject.SetActive(true);
		}

		void OnInputFieldPointerDown(InputFieldBlackBoard _inputField, Vector3 position)
		{
			// Hidden on press; the click that follows shows it again at the new spot.
			imageCarret.gameObject.SetActive(false);
		}


		void ShowCarretBeforeChar(int numChar)
		{
			Vector3 localPosCarret = textContent.GetPositionBeforeCharacter(numChar);
			imageCarret.transform.position = textContent.transform.TransformPoint(localPosCarret);
		}

		void OnInputFieldDeselected(InputFieldBlackBoard _inputField)
		{
			imageCarret.gameObject.SetActive(false);
		}

		void OnInputFieldTestCarretChange(InputFieldBlackBoard _inputField)
		{
			if (carretPosition != inputField.caretPosition && inputField.isFocused)
			{
				ShowCarretBeforeChar(inputField.caretPosition);
				carretPosition = inputField.caretPosition;
			}
		}
	}
}
