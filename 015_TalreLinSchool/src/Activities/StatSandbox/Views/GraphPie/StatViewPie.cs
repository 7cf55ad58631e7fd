/*
 * Draws the inherited `data` as an exploded pie chart, with a count digit per slice and a row of
 * labels with minus/plus buttons beneath it. The component keeps three child containers in fixed
 * order: slices at index 0, counts at 1 and labels at 2. Child i of each container belongs to
 * snapshot slot i, and the add-category button is kept as the last label child. `Refresh` must run
 * `CheckPartPieNumber` first, because the later steps index children by slot and assume those
 * children already exist.
 */
using TalreLin.School.Activities.StatSandbox.PhotoshopFilter;
using TalreLin.School.Activities.StatSandbox.Storage;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace TalreLin.School.Activities.StatSandbox.Views.GraphPie
{
	[RequireComponent(typeof(Image))]
	public class StatViewPie : StatView
	{
		/// <summary>
		/// Used instead of AddComponent for StatBinnable so that the new components receive their
		/// injected dependencies.
		/// </summary>
		[Inject] IInstantiator instantiator;

		[Header("Specific display data amount")]
		[SerializeField] Sprite circleSprite;
		/// <summary>
		/// Distance, in world units, that each slice and its count are pushed outward along the
		/// slice's mid-angle. This is what opens the gaps between slices.
		/// </summary>
		[SerializeField, Range(0, 100)] float spacing;
		/// <summary>
		/// Distance of each count digit from the centre, in slice radii. Values above 1 put the
		/// digit outside the pie, where it takes the slice colour instead of white.
		/// </summary>
		[SerializeField, Range(0, 2)] float centerDigitNormalizedDistance;

		[Header("Total")]
		[SerializeField] Text total;

		[Header("Specific display label")]
		[SerializeField] Sprite labelSprite;
		[SerializeField, Range(50, 500)] float labelHeight;
		[SerializeField, Range(50, 500)] float labelWidth;

		[SerializeField, Range(0, 100)] float betweenLabelDistance;
		[SerializeField, Range(0, 100)] float labelBarDistance;

		[SerializeField, Range(0, 100)] float labelButtonPadding;
		[SerializeField, Range(0, 100)] float addRemoveButtonPadding;
		[SerializeField, Range(-100, 100)] float betweenButtonDistance;
		[SerializeField, Range(0, 50)] float customLabelPadding;

		/// <summary>
		/// Vertical shift applied to the square label button inside each label.
		/// </summary>
		[SerializeField, Range(-50, 50)] float decalLabel;
		/// <summary>
		/// Vertical shift applied to both minus and plus buttons.
		/// </summary>
		[SerializeField, Range(-50, 50)] float decalButton;

		public override void Refresh()
		{
			RectTransform thisRT = transform as RectTransform;
			Rect thisRect = thisRT.rect;
			thisRect.height = thisRect.width = Mathf.Min(thisRect.height, thisRect.width);
			CheckPartPieNumber(thisRT);
			RefreshPieParts(thisRT);
			GetComponent<Image>().enabled = data.IsSumNull;
			// Child 2 is the Labels container that CheckPartPieNumber guarantees exists.
			RefreshLabels(thisRT.GetChild(2) as RectTransform);
			if (total != null)
			{
				total.text = data.Sum.ToString();
			}
		}

		private void CheckPartPieNumber(RectTransform thisRT)
		{
			RectTransform partsParentRT, digitsParentRT, labelsParentRT;
			// Any hierarchy other than exactly three children is cleared and rebuilt, so the fixed
			// child indices used elsewhere stay valid.
			if (thisRT.childCount != 3)
			{
				for (int _i = thisRT.childCount - 1; _i >= 0; _i--) Del.Conditional(thisRT.GetChild(_i).gameObject);

				partsParentRT = new GameObject("PieParts").AddRectransform(
					thisRT, RectTransformAnchorPosition.StretchFourCorners, RectTransformPivotPosition.MiddleMiddle, Vector2.zero, Vector2.zero, Vector2.zero);
				digitsParentRT = new GameObject("Counts").AddRectransform(
					thisRT, RectTransformAnchorPosition.StretchFourCorners, RectTransformPivotPosition.MiddleMiddle, Vector2.zero, Vector2.zero, Vector2.zero);
				labelsParentRT = new GameObject("Labels").AddRectransform(
					thisRT, RectTransformAnchorPosition.StretchFourCorners, RectTransformPivotPosition.BottomMiddle, Vector2.zero, Vector2.zero, Vector2.zero);

				labelsParentRT.offsetMax = labelsParentRT.offsetMin = digitsParentRT.offsetMax =
				digitsParentRT.offsetMin = partsParentRT.offsetMin = partsParentRT.offsetMax = Vector2.zero;
			}
			else
			{
				partsParentRT = thisRT.GetChild(0) as RectTransform;
				digitsParentRT = thisRT.GetChild(1) as RectTransform;
				labelsParentRT = thisRT.GetChild(2) as RectTransform;
			}
			RectTransform addBtn = null;
			// The add button is recognised only by its name, and only when it is the last label
			// child.
			if (labelsParentRT.childCount > 0)
			{
				addBtn = labelsParentRT.GetChild(labelsParentRT.childCount - 1) as RectTransform;
				if (addBtn.name != "AddCategoButton") addBtn = null;
			}
			if (addBtn)
			{
				// Detaching it before labels are removed or added keeps it out of the slot-indexed
				// range. It is reattached at the end so it becomes the last child again.
				addBtn.SetParent(null);
				addBtn.gameObject.SetActive(false);
			}
			// Trace: with 5 parts and 3 slots, children 4 and 3 are deleted and i stops at 2. The
			// i++ makes it 3, so nothing is created. With 2 parts and 4 slots, the first loop does
			// nothing and the second creates parts 2 and 3.
			int i = partsParentRT.childCount - 1;
			for (; i >= data.CurrentSnapshotSlotCount; i--)
			{
				Del.Conditional(partsParentRT.GetChild(i).gameObject);
				Del.Conditional(digitsParentRT.GetChild(i).gameObject);
				Del.Conditional(labelsParentRT.GetChild(i).gameObject);
			}
			i++;
			for (; i < data.CurrentSnapshotSlotCount; i++)
			{
				GameObject partGO = new GameObject("Part" + i);
				partGO.AddRectransform(partsParentRT, RectTransformAnchorPosition.StretchFourCorners,
					RectTransformPivotPosition.MiddleMiddle, Vector2.zero, Vector2.zero, Vector2.zero);
				// Only slices have blinking turned off; counts and labels keep the StatBinnable
				// default.
				instantiator.InstantiateComponent<StatBinnable>(partGO).blinking = false;
				Image partImage = partGO.AddComponent<Image>();
				partImage.sprite = circleSprite;
				partImage.type = Image.Type.Filled;
				partImage.fillClockwise = true;

				GameObject countGO = new GameObject("Count" + i);
				countGO.AddRectransform(digitsParentRT, RectTransformAnchorPosition.StretchBottomCorners,
					RectTransformPivotPosition.MiddleMiddle, Vector2.zero, Vector2.zero, Vector2.zero);
				instantiator.InstantiateComponent<StatBinnable>(countGO);
				Text countText = countGO.AddComponent<Text>();
				countText.font = font;
				countText.alignment = TextAnchor.MiddleCenter;
				countText.verticalOverflow = VerticalWrapMode.Overflow;
				countText.horizontalOverflow = HorizontalWrapMode.Overflow;
				countText.color = Color.white;

				GameObject labelGO = new GameObject("Label" + i);
				RectTransform labelRT = labelGO.AddRectransform(labelsParentRT, RectTransformAnchorPosition.StretchBottomCorners,
					RectTransformPivotPosition.TopMiddle, Vector2.zero, Vector2.zero, Vector2.zero);
				instantiator.InstantiateComponent<StatBinnable>(labelGO);
				labelGO.AddComponent<Image>().sprite = labelSprite;
				labelGO.AddComponent<ImagePhotoshop>();

				// The creation order matters: RefreshLabel reads the label button as child 0,
				// minus as child 1 and plus as child 2.
				RectTransform buttonLabelTextRT = ConstructButton(labelRT, RectTransformAnchorPosition.TopMiddle, ButtonType.Label, i);
				ConstructButton(labelRT, RectTransformAnchorPosition.MiddleLeft, ButtonType.MinusUnit, i);
				ConstructButton(labelRT, RectTransformAnchorPosition.MiddleRight, ButtonType.PlusUnit, i);

				GameObject customLabelGO = new GameObject("CustomLabel");
				customLabelGO.AddRectransform(buttonLabelTextRT, RectTransformAnchorPosition.StretchFourCorners,
					RectTransformPivotPosition.MiddleMiddle, Vector2.zero, Vector2.zero, Vector2.zero);
				customLabelGO.AddComponent<RawImage>();
			}
			if (addBtn)
			{
				addBtn.SetParent(labelsParentRT);
			}
			else
			{
				// A fresh add button is built only when none was found under the labels container.
				addBtn = ConstructButton(labelsParentRT, RectTransformAnchorPosition.StretchBottomCorners, ButtonType.PlusCatego, 0);
			}
			// The add button is hidden once the slot count reaches maxBucket. RefreshLabels then
			// leaves it out of the row width.
			addBtn.gameObject.SetActive(data.CurrentSnapshotSlotCount < maxBucket);
		}
		private void RefreshPieParts(RectTransform thisRT)
		{
			RectTransform partsParentRT = thisRT.GetChild(0) as RectTransform, digitsParentRT = thisRT.GetChild(1) as RectTransform;
			// Holds the running start of the current slice as a negative fraction of a full turn.
			// Each slice's ratio is subtracted from it.
			float transitionPoint = 0;
			for (int i = 0; i < data.CurrentSnapshotSlotCount; i++)
			{
				RectTransform partRT = partsParentRT.GetChild(i) as RectTransform;
				// Offsets and position are reset first so the outward translation below does not
				// accumulate across refreshes.
				partRT.offsetMin = partRT.offsetMax = Vector2.zero;
				partRT.localPosition = Vector3.zero;

				float vectorRatio = data.GetPercentOf(i);
				// Gives the mid-angle of the slice. At angle 0 the vector is (0,-1), straight
				// down. A first slice of ratio 0.25 gives -π/4 and vector (-0.707,-0.707).
				float angle = (transitionPoint - vectorRatio * 0.5f) * 2 * Mathf.PI;
				Vector2 vector = new Vector2(Mathf.Sin(angle), -Mathf.Cos(angle));
				partRT.Translate(vector * spacing, Space.World);
				Color color = GetColor(data.GetLabel(i).idxColor, ColorType.Edge);
				Image image = partRT.GetComponent<Image>();
				image.color = color;
				float angleZ = transitionPoint * 360;
				// A negative transitionPoint turns the slice clockwise, so after a 0.25 slice the
				// next one is rotated by -90 degrees.
				partRT.rotation = Quaternion.Euler(0, 0, angleZ);
				image.fillAmount = vectorRatio;

				transitionPoint -= vectorRatio;

				int value = data.GetData(i);
				RectTransform numberRT = digitsParentRT.GetChild(i) as RectTransform;
				float radius = partRT.rect.height * 0.5f;
				// Subtracting (0, -radius) raises the target by half the height, since count
				// objects are anchored to the bottom edge rather than the centre.
				Vector2 target = vector * (radius * centerDigitNormalizedDistance) - new Vector2(0, -radius);
				// This makes a 2×2 rect centred on the target. The text overflows it in both
				// directions, so only its centre matters.
				numberRT.offsetMin = target - Vector2.one;
				numberRT.offsetMax = target + Vector2.one;
				Text text = numberRT.GetComponent<Text>();
				text.color = centerDigitNormalizedDistance > 1f ? color : Color.white;
				text.text = value.ToString();
				text.fontSize = textSize;
				numberRT.Translate(vector * spacing, Space.World);

				// Slots with a zero or negative value show no digit.
				numberRT.gameObject.SetActive(value > 0);

			}
		}
		private void RefreshLabels(RectTransform labelsRT)
		{
			int count = labelsRT.childCount;
			// At maxBucket the add button is inactive, so it is dropped from the count of items to
			// lay out.
			if (data.CurrentSnapshotSlotCount >= maxBucket)
			{
				count--;
			}

			float labelCurrentWidth = labelWidth + betweenLabelDistance;
			// The row is centred on zero. With width 100, gap 20 and 4 items: 4×120−20 = 460, so
			// it starts at −230. Labels sit at −230, −110 and 10, and the add button at 130.
			float position = -((count * labelCurrentWidth - betweenLabelDistance) * 0.5f);
			for (int i = 0; i < data.CurrentSnapshotSlotCount; i++)
			{
				RefreshLabel(position, labelsRT.GetChild(i) as RectTransform, GetColor(data.GetLabel(i).idxColor, ColorType.Edge), data.GetLabel(i));
				position += labelCurrentWidth;
			}

			RectTransform addButtonRT = labelsRT.GetChild(labelsRT.childCount - 1) as RectTransform;
			// The add button is a labelWidth square centred on the label band. With height 200,
			// width 100 and bar distance 10, the labels span −210..−10 and the button spans
			// −160..−60, both centred on −110.
			float halfDiffHeight = (labelHeight - labelWidth) * 0.5f;
			addButtonRT.offsetMin = new Vector2(position, -halfDiffHeight - labelBarDistance - labelWidth);
			addButtonRT.offsetMax = new Vector2(position + labelWidth, -halfDiffHeight - labelBarDistance);
			// Tinted with the colour index equal to the slot count, which is the index the next
			// category would use.
			addButtonRT.GetComponent<ImagePhotoshop>().ColorTint = GetColor(data.CurrentSnapshotSlotCount, ColorType.Edge);
		}
		private void RefreshLabel(float position, RectTransform labelRT, Color32 barColor, StatLabel label)
		{
			RectTransform buttonRT, minusButtonRT, plusButtonRT;
			buttonRT = labelRT.GetChild(0) as RectTransform;
			minusButtonRT = labelRT.GetChild(1) as RectTransform;
			plusButtonRT = labelRT.GetChild(2) as RectTransform;

			labelRT.offsetMin = new Vector2(position, -labelBarDistance - labelHeight);
			labelRT.offsetMax = new Vector2(position + labelWidth, -labelBarDistance);
			labelRT.GetComponent<ImagePhotoshop>().ColorTint = barColor;

			// The label button is a square of the label width less padding on both sides, hung
			// from the top and shifted by decalLabel.
			float size = labelRT.rect.width - 2 * labelButtonPadding;
			buttonRT.offsetMin = new Vector2(labelButtonPadding, -labelButtonPadding - size + decalLabel);
			buttonRT.offsetMax = new Vector2(-labelButtonPadding, -labelButtonPadding + decalLabel);
			buttonRT.GetComponent<ImagePhotoshop>().ColorTint = barColor;
			RectTransform customLabelRT = buttonRT.GetChild(0) as RectTransform;
			customLabelRT.offsetMin = new Vector2(customLabelPadding, customLabelPadding);
			customLabelRT.offsetMax = new Vector2(-customLabelPadding, -customLabelPadding);
			customLabelRT.GetComponent<RawImage>().texture = label.Texture;

			// Minus and plus each get half of the remaining width after betweenButtonDistance,
			// less padding on both sides. With width 100, distance 10 and padding 5, that gives
			// 35. A negative betweenButtonDistance enlarges both buttons.
			size = (labelRT.rect.width - betweenButtonDistance) * 0.5f - 2 * addRemoveButtonPadding;
			minusButtonRT.offsetMin = new Vector2(addRemoveButtonPadding, addRemoveButtonPadding + decalButton);
			minusButtonRT.offsetMax = new Vector2(addRemoveButtonPadding + size, addRemoveButtonPadding + size + decalButton);
			minusButtonRT.GetComponent<ImagePhotoshop>().ColorTint = barColor;
			plusButtonRT.offsetMin = new Vector2(-addRemoveButtonPadding - size, addRemoveButtonPadding + decalButton);
			plusButtonRT.offsetMax = new Vector2(-addRemoveButtonPadding, addRemoveButtonPadding + size + decalButton);
			plusButtonRT.GetComponent<ImagePhotoshop>().ColorTint = barColor;
		}
	}
}
