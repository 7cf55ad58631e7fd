/*
 * Draws a vertical scale of tick marks and number labels for a bar graph. RefreshGradation picks a
 * step size from a table keyed on the largest value. It then ensures the Units and Labels children
 * hold the right number of tick images and Text objects, and positions them so every fifth tick is
 * longer and labeled. RefreshGraphBase lines the scale up against the graph's left edge and
 * stretches the base tick across the graph.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.School.Activities.StatSandbox.Views {
	public class StatGradation : MonoBehaviour {
		[SerializeField] Sprite barUnitSprite;
		[SerializeField] Sprite barBaseSprite;
		[SerializeField, Range(10, 100)] float gradationWidth;
		[SerializeField, Range(0, 1)] float unitWidthInPercent;
		[SerializeField, Range(0, 1)] float unitMod5WidthInPercent;
		[SerializeField, Range(0, 1)] float uniThicknessInPercent;

		[SerializeField] Font fontToUse;
		[SerializeField] Color colorToUse;

		public void RefreshGradation(int amount) {
			var thisRT = transform as RectTransform;

			int unit = GetMeaningfullUnit(amount);
			// The tick count is amount divided by the step, rounded up. E.g. 42 gives step 5, so
			// 42 / 5 = 8 plus 1 for the remainder makes 9 ticks, and 1 + 9 / 5 gives 2 labels (at
			// ticks 0 and 5).
			int numberOfDefinedUnit = amount / unit + (amount % unit > 0 ? 1 : 0);
			var labelAmount = 1 + numberOfDefinedUnit / (GetMeaningfullLargeUnit(amount) / unit);

			CheckGradationBarNumber(thisRT, numberOfDefinedUnit, labelAmount);
			RefreshGradationBars(thisRT, unit, numberOfDefinedUnit);
		}

		void CheckGradationBarNumber(RectTransform thisRT, int amount, int labelAmount) {
			RectTransform bars = null;
			RectTransform labels = null;

			// Any child count other than exactly two is treated as unbuilt: every child is
			// destroyed and fresh Units and Labels containers are made.
			if (thisRT.childCount != 2) {
				for (int j = thisRT.childCount - 1; j >= 0; --j) {
					Del.Conditional(thisRT.GetChild(j).gameObject);
				}
				var unitsGO = new GameObject("Units");
				bars = unitsGO.AddRectransform(thisRT, RectTransformAnchorPosition.MiddleMiddle, RectTransformPivotPosition.MiddleRight, new Vector2(0, 0), new Vector2(0, 0), new Vector2(0, 0));
				var labelsGO = new GameObject("Labels");
				labels = labelsGO.AddRectransform(thisRT, RectTransformAnchorPosition.MiddleMiddle, RectTransformPivotPosition.MiddleRight, new Vector2(0, 0), new Vector2(0, 0), new Vector2(0, 0));

				bars.offsetMin = bars.offsetMax = labels.offsetMax = labels.offsetMin = Vector2.zero;
			} else {
				bars = thisRT.GetChild(0) as RectTransform;
				labels = thisRT.GetChild(1) as RectTransform;
			}

			//make sure we have the right number of bars
			for (int i = bars.childCount- 1; i >= amount + 1; --i) {
				Del.Conditional(bars.GetChild(i).gameObject);
			}
			for (int i = bars.childCount; i <= amount; ++i) {
				var go = new GameObject("Grad" + i);
				var rt = go.AddRectransform(bars, RectTransformAnchorPosition.MiddleMiddle, RectTransformPivotPosition.MiddleRight, new Vector2(0, 0), new Vector2(0, 0), new Vector2(0, 0));

				var image = go.AddComponent<Image>();
				image.sprite = (i == 0) ? barBaseSprite : barUnitSprite;
				image.type = Image.Type.Simple;
			}

			//make sure we have the right number of labels
			for (int i = labels.childCount - 1; i >= labelAmount; --i) {
				Del.Conditional(labels.GetChild(i).gameObject);
			}
			for (int i = labels.childCount; i < labelAmount; ++i) {
				var go = new GameObject("Grad" + i);
				var rt = go.AddRectransform(labels, RectTransformAnchorPosition.BottomRight, RectTransformPivotPosition.MiddleRight, new Vector2(0, 0), new Vector2(0, 0), new Vector2(0, 0));

				var text = go.AddComponent<Text>();
				text.font = fontToUse;
				text.color = colorToUse;
				text.verticalOverflow = VerticalWrapMode.Overflow;
				text.horizontalOverflow = HorizontalWrapMode.Overflow;
				text.alignment = TextAnchor.MiddleRight;
			}
		}

		/// <summary>
		/// Here amount is the tick count from RefreshGradation, not the raw value.
		/// </summary>
		void RefreshGradationBars(RectTransform thisRT, int stepYValue, int amount) {
			var thisHeight = thisRT.rect.height;
			var thisWidth = thisRT.rect.width;
			RectTransform bars = thisRT.GetChild(0) as RectTransform;
			RectTransform labels = thisRT.GetChild(1) as RectTransform;

			// Zero ticks would divide by zero, so a fixed height from the thickness setting is
			// used instead.
			float heightOfOneGradation = amount == 0 ? uniThicknessInPercent * 50 : thisHeight / amount;
			// The larger a percent setting, the smaller the left offset; e.g. width 40 with 0.25
			// gives a left offset of 30.
			float unitWidthValue = thisWidth * (1 - unitWidthInPercent);
			float unitMode5WidthValue = thisWidth * (1 - unitMod5WidthInPercent);
			// Trim taken off both the top and the bottom of a tick's band, so the band's thickness
			// is uniThicknessInPercent of one gradation.
			float unitMinHeight = heightOfOneGradation * (1 - uniThicknessInPercent) * 0.5f;
			// Starting half a gradation low centres tick i on i gradation heights. E.g. height 300
			// with 10 ticks gives 30 per gradation, and thickness 0.2 gives a trim of 12, so tick
			// 3's band spans 78 to 102 when the rect stretches over this object.
			float heightOfFirstGradation = -heightOfOneGradation * 0.5f; 
			// Always 5, since the large unit is the unit times five, so every fifth tick is long
			// and labeled whatever the argument.
			int unit = GetMeaningfullLargeUnit(amount) / GetMeaningfullUnit(amount);

			int labelIdx = 0;
			for (int i = 0; i <= amount; ++i) {
				var bar = bars.GetChild(i) as RectTransform;
				var modularOf5 = i % unit == 0;
				var width = modularOf5 ? unitMode5WidthValue : unitWidthValue;

				bar.offsetMin = new Vector2(width, heightOfFirstGradation + unitMinHeight);
				bar.offsetMax = new Vector2(0, -thisHeight + heightOfFirstGradation + heightOfOneGradation - unitMinHeight);

				if (modularOf5) {
					var label = labels.GetChild(labelIdx) as RectTransform;
					// The label shows the value at that tick, tick index times step; e.g. tick 5
					// with step 5 reads 25.
					label.GetComponent<Text>().text = (i * stepYValue).ToString();

					label.offsetMin = new Vector2(-1, heightOfFirstGradation + unitMinHeight);
					label.offsetMax = new Vector2(0, -thisHeight + heightOfFirstGradation + heightOfOneGradation - unitMinHeight);

					labelIdx++;
				}

				heightOfFirstGradation += heightOfOneGradation;
			}
		}


		#region MeaningFull Unit Table
		/// <summary>
		/// Step between ticks grows with the maximum value, which keeps the tick count at 30 or
		/// fewer up to 1500; above that the step stays 100.
		/// </summary>
		int GetMeaningfullUnit(int amount) {
			if (amount <= 30)
				return 1;
			else if (amount <= 100)
				return 5;
			else if (amount <= 300)
				return 10;
			else if (amount <= 1500)
				return 50;
			else
				return 100;
		}

		/// <summary>
		/// Uses the same thresholds and returns a larger step for each band.
		/// </summary>
		public int GetMeaningfullNextLargeUnit(int amount) {
			if (amount <= 30)
				return 5;
			else if (amount <= 100)
				return 10;
			else if (amount <= 300)
				return 50;
			else if (amount <= 1500)
				return 100;
			else
				return 1000;
		}

		int GetMeaningfullLargeUnit(int amount) {
			return GetMeaningfullUnit(amount) * 5;
		}


		/// <summary>
		/// Number of labeled positions from 0 up to amount; e.g. 42 gives 1 + 42 / 25 = 2.
		/// </summary>
		int GetMeaningfullLargeUnitAmount(int amount) {
			return 1 + amount / GetMeaningfullLargeUnit(amount);
		}
		#endregion

		public void RefreshGraphBase(RectTransform graphRT) {
			// The first child of Units is the base tick; its right offset is set to the graph's
			// width.
			var bar = transform.GetChild(0).GetChild(0) as RectTransform;
			var offsetMax = bar.offsetMax;
			offsetMax.x = graphRT.rect.width;
			bar.offsetMax = offsetMax;

			var thisRT = transform as RectTransform;
			var offsetMin = graphRT.offsetMin;
			var offsetMinSelf = thisRT.offsetMin;
			var offsetMaxSelf = thisRT.offsetMax;
			// Subtracting the parent's width puts the right edge on the graph's left offset and
			// the left edge gradationWidth before it. E.g. a graph offsetMin.x of 100, parent
			// width 800 and gradationWidth 40 give offsets 60 and -700. Vertical offsets are kept.
			float offsetMaxSelfX = (thisRT.parent as RectTransform).rect.width; 
			thisRT.offsetMin = new Vector2(offsetMin.x - gradationWidth, offsetMinSelf.y);
			thisRT.offsetMax = new Vector2(offsetMin.x - offsetMaxSelfX, offsetMaxSelf.y);
		}
	}

	/// <summary>
	/// Extension wrapper that just calls GameObject.Destroy, so removal is deferred like any
	/// Destroy call.
	/// </summary>
	static class Del {
		public static void Conditional(this GameObject go) {
			GameObject.Destroy(go);
		}
	}
}
