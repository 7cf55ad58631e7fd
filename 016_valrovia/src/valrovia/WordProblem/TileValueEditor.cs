/*
 * Floating editor panel for the selected tile. Show scales the panel in and binds a tile. From
 * then on, text edits are written into the tile's ModelVariable, and the tile's move, resize and
 * destroy events reposition or hide the panel. The panel sits above or below the tile depending on
 * the sign of the tile's y. The colour palette and the multiplication and division buttons are
 * placed from the same values. Hide clears CurrentTile, and several handlers guard against that
 * null.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace VALROVIA.WordProblem
{
	public class TileValueEditor : MonoBehaviour
	{
		public ColorPalette ColorPalette { get { return colorPalette; } }
		public ValueTileBase CurrentTile { get; private set; }

		[SerializeField]
		private InputField nameInput;
		[SerializeField]
		private InputField valueInput;
		[SerializeField]
		private InputField multInput;
		[SerializeField]
		private Image imgColorPicker;
		[SerializeField] 
		private ColorPalette colorPalette;
		[SerializeField]
		private AudioClip typeClip, displayClip;

		private RectTransform rctTransform;
		private Image border;
		private bool isShowing;
		private AudioSource audioSource;
		[SerializeField]
		private MultiplicationButton btnMultiplication;
		[SerializeField]
		private MultiplicationButton btnDivision;

		void Awake()
		{
			rctTransform = GetComponent<RectTransform>();
			border = GetComponent<Image>();
			audioSource = GetComponent<AudioSource>();
			// Starts invisible; Show animates in from scale zero only while isShowing is false.
			transform.localScale = Vector3.zero;

			nameInput.onValueChanged.AddListener(OnEnterRefreshName);
			valueInput.onValueChanged.AddListener(OnEnterRefreshValue);
			multInput.onValueChanged.AddListener(OnEnterRefreshMultiplicator);

			// Both buttons share these handlers, which pick the opposite button from the sender.
			btnMultiplication.onStartDragAction += MultButtonStartMove;
			btnMultiplication.onEndDragAction += MultButtonEndMove;
			btnDivision.onStartDragAction += MultButtonStartMove;
			btnDivision.onEndDragAction += MultButtonEndMove;
		}



	    void Start()
	    {
	        colorPalette.onColorSelected += OnClickChangeTileColor;
	    }

		public void Show(ValueTileBase _tile)
		{
			if(!isShowing)
			{
				isShowing = true;
				transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack);
				colorPalette.transform.localScale = Vector3.zero;
			}
			// Also runs when already showing, so switching tiles rebinds without replaying the
			// open animation.
			SetCurrentTile(_tile);
		}

		public void Hide(ValueTileBase tile = null)
		{
			if (!isShowing)
				return;

			isShowing = false;
			// The tile parameter goes unused; it lets Hide be subscribed directly to the tile's
			// onDestroyAction.
			CurrentTile = null;
			transform.DOScale(Vector3.zero, 0.1f);
			btnMultiplication.Disable();
			btnDivision.Disable();
		}

		private void SetCurrentTile(ValueTileBase _tile)
		{
			if (!isShowing)
				return;

			CurrentTile = _tile;

			SetColor(CurrentTile.CurrentColor);

			// Removing before adding keeps a re-selected tile from getting duplicate
			// subscriptions.
			CurrentTile.onChangePosAction -= SetPos;
			CurrentTile.onChangePosAction += SetPos;

			CurrentTile.onDestroyAction -= Hide;
			CurrentTile.onDestroyAction += Hide;

			CurrentTile.onResizeAction -= SetPos;
			CurrentTile.onResizeAction += SetPos;

			// Setting the text fires the onValueChanged listeners, but they return early because
			// the text already equals the model.
			nameInput.text = CurrentTile.ModelVar.Name;
			valueInput.text = CurrentTile.ModelVar.Value;
			multInput.text = CurrentTile.ModelVar.MultiplicatorStr;

	        // Only a ValueTile has an editable part count; for other tiles both operation buttons
	        // are disabled.
	        multInput.interactable = _tile is ValueTile;
			if (_tile is ValueTile)
			{
				var valueTile = _tile as ValueTile;
				valueTile.ModelVar.OnMultiplicatorChange -= OnTileChangeMultiplicator;
				valueTile.ModelVar.OnMultiplicatorChange += OnTileChangeMultiplicator;

				// A button is offered while the count is 1 or the tile is already in that mode, so
				// after splitting into 3 by dividing, only the division button stays available.
				bool showAddBtn = (valueTile.ModelVar.Multiplicator == 1 || valueTile.OperationMode == OperationMode.Multiple);
				bool showDivBtn = (valueTile.ModelVar.Multiplicator == 1 || valueTile.OperationMode == OperationMode.Divide);

				btnMultiplication.Init(valueTile, showAddBtn);
				btnDivision.Init(valueTile, showDivBtn);
			}
			else
			{
				btnMultiplication.Disable();
				btnDivision.Disable();
			}
			SetPos();
		}

		private void SetPos()
		{
	        if (CurrentTile == null)
	            return;

	        Vector2 anchorPos = CurrentTile.AnchorPos;

			float ownTileOffset = 0f;
			// For a tile 60 high the offset is 100. The panel moves up by 100 when the tile's y is
			// negative and down by 100 otherwise.
			float colorTileOffset = CurrentTile.SizeDelta.y / 2f + 70f;
			if (anchorPos.y < 0)
			{
				ownTileOffset = colorTileOffset;
			}
			else
			{
				ownTileOffset = -colorTileOffset;
			}

			float multBtnOffset = CurrentTile.SizeDelta.y / 2f + 20f;
			// The operation buttons get the opposite sign to the panel offset, 50 for a tile 60
			// high.
			multBtnOffset = (anchorPos.y < 0) ? -multBtnOffset : multBtnOffset;
			btnMultiplication.SetYPos(multBtnOffset);
			btnDivision.SetYPos(multBtnOffset);

	        rctTransform.DOAnchorPos(new Vector2(anchorPos.x, anchorPos.y + ownTileOffset), 0.15f).SetEase(Ease.OutSine);
			// The palette's offset flips with the panel's side.
			colorPalette.rectTransform.DOAnchorPos(new Vector2(0f, (ownTileOffset < 0) ? 110 : -110), 0.15f).SetEase(Ease.OutSine);
		}

		#region Editor
		private void OnEnterRefreshName(string _name)
		{
			if (!nameInput.interactable || CurrentTile == null || _name == CurrentTile.ModelVar.Name)
				return;

			PlayAudio(typeClip);
			CurrentTile.ModelVar.SetName(_name);

		}

		private void OnEnterRefreshValue(string _value)
		{
			if (!valueInput.interactable || CurrentTile == null || _value == CurrentTile.ModelVar.Value)
				return;

			PlayAudio(typeClip);
			// Values are stored lower-cased.
			CurrentTile.ModelVar.SetValue(_value.ToLower());
		}

		private void OnEnterRefreshMultiplicator(string _value)
		{
			if (!multInput.interactable || CurrentTile == null || _value == CurrentTile.ModelVar.MultiplicatorStr)
				return;

			PlayAudio(typeClip);
			
			// A bracket always keeps a count of 1; the text is reset instead of stored.
			if (CurrentTile is ValueBracket)
			{
				multInput.text = "1";
				return;
			}

	        int val = 0;
			if (int.TryParse(_value, out val))
			{
				// Zero or a negative entry rewrites the text to "1", which re-enters this handler
				// with "1".
				if (val < 1)
					multInput.text = "1";
				else
					CurrentTile.ModelVar.SetMultiplicator(val);
			}
			else
			{
				// Non-integer text: "?" stores 0, which leads ValueTile to request a fraction
				// bracket; anything else, including empty text, stores 1.
				CurrentTile.ModelVar.SetMultiplicator((_value == "?") ? 0 : 1);
			}
			btnDivision.AdjustePos();
		}

		public void OnClickShowColorPalette()
		{
			colorPalette.ApplyColor(CurrentTile.CurrentColor);
	        PlayAudio(displayClip);
			// Toggles the palette on its current x scale.
			if (colorPalette.transform.localScale.x > 0)
				colorPalette.transform.DOScale(Vector3.zero, 0.1f);
			else
				colorPalette.transform.DOScale(Vector3.one, 0.2f).SetEase(Ease.OutBack);
		}

		public void OnClickChangeTileColor(Color color)
		{
	        CurrentTile.SetColor(color);
			SetColor(color);
	        colorPalette.transform.DOScale(Vector3.zero, 0.1f);
	    }

		private void SetColor(Color color)
		{
			border.DOColor(color, 0.1f);
			imgColorPicker.DOColor(color, 0.1f);
		}

		private void PlayAudio(AudioClip clip)
		{
			audioSource.clip = clip;
			audioSource.Play();
		}

		private void OnTileChangeMultiplicator()
		{
	        if (CurrentTile == null)
	            return;

			// Disabling the field first makes OnEnterRefreshMultiplicator ignore this text write,
			// so a model change does not loop back into the model.
			multInput.interactable = false;
			multInput.text = CurrentTile.ModelVar.MultiplicatorStr;
			multInput.interactable = true;
		}

		private void MultButtonStartMove(MultiplicationButton btn)
		{
			(btn == btnMultiplication ? btnDivision : btnMultiplication).Hide();
		}
		private void MultButtonEndMove(MultiplicationButton btn)
		{
			MultiplicationButton b = (btn == btnMultiplication ? btnDivision : btnMultiplication);
			// The other button returns only once the count is back to 1, matching the visibility
			// rule in SetCurrentTile.
			if(CurrentTile.ModelVar.Multiplicator == 1)
			{
				b.Show();
			}
		}
		#endregion
		void OnDestroy()
	    {
	        colorPalette.onColorSelected -= OnClickChangeTileColor;
	    }
	}
}
