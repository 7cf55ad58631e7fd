using TalreLin.School.Activities.StatSandbox.PhotoshopFilter;
using TalreLin.School.Activities.StatSandbox.Storage;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace TalreLin.School.Activities.StatSandbox.Views.GraphDot
{
	/// <summary>
	/// Dot graph view.
	/// </summary>
	public class StatViewDot : StatView
	{
		#region ATTRIBUTES
		[Inject] IInstantiator instantiator;
		[Header("Specific display gradation")]
		[SerializeField] StatGradation gradation;
		[Header("Specific display data amount")]
		[SerializeField] Sprite dotSprite;
		[SerializeField] Sprite segmentSprite;
		[SerializeField, Range(0,100)] float dotRadius;
		[SerializeField, Range(0,100)] float SegmentThickness;
		[SerializeField, Range(0,110)] float widthBetweenDot;
		[SerializeField, Range(50,1000)] float graphHeight;
		[SerializeField, Range(0,90)]  float dotDigitDistance;
		[Header("Specific display label")]
		[SerializeField] Sprite labelSprite;
		[SerializeField, Range(50,500)] float labelHeight;
		[SerializeField, Range(0,100)] float betweenLabelDistance;
		[SerializeField, Range(0,100)] float labelDotDistance;
		[SerializeField, Range(0,100)] float labelButtonPadding;
		[SerializeField, Range(0,100)] float addRemoveButtonPadding;
		[SerializeField, Range(-100,100)] float betweenButtonDistance;
		[SerializeField, Range(0,50)] float customLabelPadding;
		[SerializeField, Range(-50,50)] float decalLabel;
		[SerializeField, Range(-50,50)] float decalButton;
		#endregion // ATTRIBUTES

		#region PUBLIC METHODS
		/// <summary>
		/// Refresh this instance.
		/// </summary>
		public override void Refresh()
		{
			//// Get this RectTransform
			RectTransform thisRT  = transform as RectTransform;
			//// Set the pivot to bottom left
			thisRT.pivot = Vector2.zero;
			//// Edit this RectTransform in function of the chosen use case
			Vector2 preferedOffsetMax = thisRT.offsetMax;
			// With anchors spanning the parent's height, offsetMax.y is measured from the parent's
			// top, so this makes the height exactly graphHeight. Example: parent height 800,
			// offsetMin.y 100 and graphHeight 400 give offsetMax.y = -300.
			preferedOffsetMax.y = thisRT.offsetMin.y + graphHeight - (thisRT.parent as RectTransform).rect.height;
			thisRT.offsetMax = preferedOffsetMax;
			//// Check if all children are insteanciated
			RectTransform dotsRT, segmentsRT;
			CheckDotAndSegmentNumber(thisRT, out dotsRT, out segmentsRT);
			//// Refresh th dot bar chart
			int maxIdxYAxes;
			float stepY;
			RefreshDots(dotsRT, out maxIdxYAxes, out stepY);
			//// Refresh the segments
			RefreshSegments(dotsRT, segmentsRT, stepY);
			//// Refresh the gradation
			RefreshGraduation(thisRT, maxIdxYAxes);
		}
		#endregion // PUBLIC METHODS

		#region PRIVATE METHODS
		/// <summary>
		/// Check if this contains the three base children: segments (first), dots (second) and labels (third).
		/// If any, construct all needed elements.
		/// </summary>
		/// <param name="thisRT">This rt.</param>
		/// <param name="dotsRT">Dots rt.</param>
		/// <param name="segmentsRT">Segments rt.</param>
		void CheckDotAndSegmentNumber(RectTransform thisRT, out RectTransform dotsRT, out RectTransform segmentsRT)
		{
			RectTransform labelsRT = null;
			//// If not the right number of children, fix it
			if(thisRT.childCount != 3)
			{
				//// Destroy all children
				for(int i=thisRT.childCount-1; i>=0; --i)
				{
					Del.Conditional(thisRT.GetChild(i).gameObject);
				}
				//// Create three children
				//Segments
				segmentsRT = new GameObject("Segments").AddRectransform(thisRT, RectTransformAnchorPosition.StretchFourCorners, RectTransformPivotPosition.BottomLeft, Vector2.zero,
				                                                     Vector2.zero, Vector2.zero);
				//Dots
				dotsRT = new GameObject("Dots").AddRectransform(thisRT, RectTransformAnchorPosition.StretchFourCorners, RectTransformPivotPosition.BottomLeft, Vector2.zero,
				                                                Vector2.zero, Vector2.zero);
				//Labels
				labelsRT = new GameObject("Labels").AddRectransform(thisRT, RectTransformAnchorPosition.StretchFourCorners, RectTransformPivotPosition.BottomLeft, Vector2.zero,
				                                                    Vector2.zero, Vector2.zero);
				// Zero offsets on full-stretch anchors make each container fill this view exactly.
				labelsRT.offsetMin = dotsRT.offsetMin = segmentsRT.offsetMin = dotsRT.offsetMax = segmentsRT.offsetMax = labelsRT.offsetMax = Vector2.zero;
			}
			//// Otherwise, just take the child that we need
			else
			{
				segmentsRT	= thisRT.GetChild(0) as RectTransform;
				dotsRT		= thisRT.GetChild(1) as RectTransform;
				labelsRT	= thisRT.GetChild(2) as RectTransform;
			}
			
			//// Is there a AddCatego button?
			RectTransform addCatego = null;
			if(labelsRT.childCount > 0)
			{
				// Only the last label child can be the add-category button. Any other last child
				// is treated as a regular label.
				addCatego = labelsRT.GetChild(labelsRT.childCount -1) as RectTransform;
				if(addCatego.name != "AddCategoButton")
					addCatego = null;
			}
			if(addCatego)
			{
				// The button is detached while labels are trimmed or added. This keeps label child
				// i matched to dot i, and lets it be re-parented as the last child later.
				addCatego.SetParent(null);
				addCatego.gameObject.SetActive(false);
			}

			//// Destroy useless children
			//For dots
			for(int i=dotsRT.childCount-1; i>=data.CurrentSnapshotSlotCount; --i)
			{
				Del.Conditional(dotsRT.GetChild(i).gameObject);
				Del.Conditional(labelsRT.GetChild(i).gameObject);
				if(i > 0)
					Del.Conditional(segmentsRT.GetChild(i-1).gameObject);
			}
			//// Construct missing children
			//For dots
			for(int i=dotsRT.childCount; i<data.CurrentSnapshotSlotCount; ++i)
			{
				//// Construct the dot
				//Build children
				GameObject dotGO = new GameObject("Dot"+i);
				RectTransform dotRT = dotGO.AddRectransform(dotsRT, RectTransformAnchorPosition.StretchLeftCorners, RectTransformPivotPosition.MiddleMiddle, Vector2.zero,
				                                            Vector2.zero, Vector2.zero);
				// Created through the instantiator rather than AddComponent, so the component
				// receives its injected dependencies.
				instantiator.InstantiateComponent<StatBinnable>(dotGO);
				Image dotImage = dotGO.AddComponent<Image>();
				dotImage.type = Image.Type.Simple;
				dotImage.sprite = dotSprite;
				GameObject countGO = new GameObject("Count");
				countGO.AddRectransform(dotRT, RectTransformAnchorPosition.StretchTopCorners, RectTransformPivotPosition.BottomMiddle, Vector2.zero,
				                        Vector2.zero, Vector2.zero);
				Text countText = countGO.AddComponent<Text>();
				countText.font = font;
				countText.alignment = TextAnchor.LowerCenter;
				// The count text gets a rect only one unit tall, so overflow is needed for the
				// digits to show above the dot.
				countText.verticalOverflow = VerticalWrapMode.Overflow;
				countText.horizontalOverflow = HorizontalWrapMode.Overflow;
				//Build custom label
				GameObject labelGO = new GameObject("Label"+i);
				RectTransform labelRT = labelGO.AddRectransform(labelsRT, RectTransformAnchorPosition.BottomLeft, RectTransformPivotPosition.TopMiddle, Vector2.zero,
				                                                Vector2.zero, Vector2.zero);
				instantiator.InstantiateComponent<StatBinnable>(labelGO);
				labelGO.AddComponent<Image>().sprite = labelSprite;
				labelGO.AddComponent<ImagePhotoshop>();
				//// Construct Label
				RectTransform labelButtonRT = ConstructButton(labelRT, RectTransformAnchorPosition.StretchTopCorners, ButtonType.Label, i);
				// Label children must stay in this order: label button, minus, plus. RefreshLabel
				// reads them by index 0, 1 and 2.
				ConstructButton(labelRT, RectTransformAnchorPosition.BottomLeft, ButtonType.MinusUnit, i);
				ConstructButton(labelRT, RectTransformAnchorPosition.BottomRight, ButtonType.PlusUnit, i);
				GameObject customLabelGO = new GameObject("CustomLabel");
				customLabelGO.AddRectransform(labelButtonRT, RectTransformAnchorPosition.StretchFourCorners, RectTransformPivotPosition.MiddleMiddle,
				                              Vector2.zero, Vector2.zero, Vector2.zero);
				customLabelGO.AddComponent<RawImage>();
			
			}
			//// Contruct missing children
			//Correct add catego position
			if(addCatego)
				addCatego.SetParent(labelsRT);
			else
				addCatego = ConstructButton(labelsRT, RectTransformAnchorPosition.BottomLeft, ButtonType.PlusCatego, 0);
			// The add-category button is hidden once six categories exist.
			addCatego.gameObject.SetActive(data.CurrentSnapshotSlotCount < maxBucket);
			//// Destroy useless segment children, then construct missing ones
			int i2;
			// There are always one fewer segment than dots. With zero dots, nothing is trimmed and
			// creation starts at 0.
			if(data.CurrentSnapshotSlotCount > 0)
			{
				for(i2=segmentsRT.childCount-1; i2>=(data.CurrentSnapshotSlotCount-1); --i2)
				{
					Del.Conditional(segmentsRT.GetChild(i2).gameObject);
				}
				// After trimming, i2 is one below the first index to keep, so incrementing it
				// gives the first index that may need creating.
				++ i2;
			}
			else
				i2 = 0;
			for(; i2 < (data.CurrentSnapshotSlotCount-1); ++i2)
			{
				GameObject segmentGO = new GameObject("Segment"+i2);
				segmentGO.AddRectransform(segmentsRT, RectTransformAnchorPosition.StretchLeftCorners, RectTransformPivotPosition.MiddleLeft, Vector2.zero, Vector2.zero, Vector2.zero);
				Image segmentImage = segmentGO.AddComponent<Image>();
				segmentImage.type = Image.Type.Simple;
				segmentImage.sprite = segmentSprite;
			}
		}


		/// <summary>
		/// Refresh the dots.
		/// </summary>
		/// <param name="dotsRT">Parent RectTransform of all the dots.</param>
		/// <param name="maxIdxYAxes">Max index y axes.</param>
		/// <param name="stepY">Step y.</param>
		void RefreshDots(RectTransform dotsRT, out int maxIdxYAxes, out float stepY)
		{
			//// Labels RT
			RectTransform labelsRT = (dotsRT.parent.GetChild(2) as RectTransform);
			//// We consider the center of each bin to be ofsetX/(numberOfBin-1) with offsetX the width of the bin bar.
			float offsetX = widthBetweenDot / 2;
			//// Define maxYAxes and stepY
			maxIdxYAxes = 0;
			stepY = 0;
			if(data.CurrentSnapshotSlotCount > 0)
			{
				// MaxData is rounded up to a multiple of the gradation unit. Example: MaxData 7
				// with a unit of 5 gives 10. MaxData 10 stays 10.
				// Without a gradation, the unit is MaxData itself, so the scale ends at MaxData.
				int yVal = data.MaxData, nextY = (gradation != null) ? gradation.GetMeaningfullNextLargeUnit(yVal) : Mathf.Max(yVal, 1);
				maxIdxYAxes = ((yVal%nextY==0)?0:1) + yVal/nextY;
				maxIdxYAxes *= nextY;
				// stepY is pixels per count. A maximum of 0 leaves it at 0, so every dot sits on
				// the baseline.
				stepY = (maxIdxYAxes>0)?(graphHeight/maxIdxYAxes):0;
				for(int i=0; i<data.CurrentSnapshotSlotCount; ++i)
				{
					RectTransform dotRT = dotsRT.GetChild(i) as RectTransform;
					int val = data.GetData(i);
					// Dots are centred on (offsetX, stepY*val) with a size of 2*dotRadius.
					// Example: width 100 and radius 10 put dot 0's box from x 40 to 60.
					dotRT.offsetMin = new Vector2(offsetX-dotRadius, stepY*val-dotRadius);
					// The vertical anchors stretch, so the top offset is relative to the parent's
					// top. The container height is subtracted to express it from the bottom.
					dotRT.offsetMax = new Vector2(offsetX+dotRadius, -dotsRT.rect.height + stepY*val + dotRadius);
					Color32 color = GetColor(data.GetLabel(i).idxColor, ColorType.Edge);
					dotRT.GetComponent<Image>().color = color;
					RectTransform val0RT = dotRT.GetChild(0) as RectTransform;
					val0RT.offsetMin = new Vector2(0, dotDigitDistance);
					val0RT.offsetMax = new Vector2(0, dotDigitDistance+1);
					Text valT = val0RT.GetComponent<Text>();
					valT.color = color;
					valT.fontSize = textSize;
					valT.text = val.ToString();
					// Each label is centred under its dot at the same x.
					RefreshLabel(offsetX, labelsRT.GetChild(i) as RectTransform, color, data.GetLabel(i));
					offsetX += widthBetweenDot;
				}
			}
			//// ADD CATEGORY RefreshLabel (only when not enough)
			RectTransform addCateogoryRT = labelsRT.GetChild(labelsRT.childCount-1) as RectTransform;
			// After the loop, offsetX is the slot where the next category would go. The add button
			// is a square of labelWidth, centred vertically within the label height by decalY.
			float widthMid = widthBetweenDot*0.5f, halfBetweenWidth = betweenLabelDistance*0.5f, labelWidth = widthBetweenDot - betweenLabelDistance, decalY = (labelHeight-labelWidth)*0.5f;
			addCateogoryRT.offsetMin = new Vector2(offsetX - widthMid + halfBetweenWidth, -labelDotDistance - labelWidth-decalY);
			addCateogoryRT.offsetMax = new Vector2(offsetX + widthMid - halfBetweenWidth, -labelDotDistance - decalY);
			// It is tinted with the colour the next category would receive, whose colour index
			// equals the current count.
			addCateogoryRT.GetComponent<ImagePhotoshop>().ColorTint = GetColor(data.CurrentSnapshotSlotCount, ColorType.Edge);
		}

		/// <summary>
		/// Refresh the segments.
		/// </summary>
		/// <param name="dotsRT">Dots RT.</param>
		/// <param name="segmentsRT">The RectTransform of all the segments.</param>
		/// <param name="stepY">Step y.</param>
		void RefreshSegments(RectTransform dotsRT, RectTransform segmentsRT, float stepY)
		{
			// GetData(0) would be read below, so an empty chart stops here.
			if(data.CurrentSnapshotSlotCount == 0)
				return;
			float offsetX = widthBetweenDot / 2, halfThickness = SegmentThickness / 2;
			// Segment i runs from dot i to dot i+1, so p0 carries the previous end point forward.
			Vector2 p0 = new Vector2(offsetX, stepY*data.GetData(0));
			offsetX += widthBetweenDot;
			for(int i=0; i<data.CurrentSnapshotSlotCount - 1; ++i)
			{
				//// Get segmentLabel RT
				RectTransform segRT = (segmentsRT.GetChild(i) as RectTransform);
				//// Define p1 position
				int val = data.GetData(i+1);
				Vector2 p1 = new Vector2(offsetX, stepY*val);
				float dist = Vector2.Distance(p0, p1);
				//// Move segment
				segRT.offsetMin = new Vector2(p0.x, p0.y - halfThickness);
				// The segment is laid flat with length dist from p0, then rotated about its
				// middle-left pivot at p0. Example: p0 (50,0) and p1 (150,100) give length about
				// 141.4 and a 45 degree rotation.
				segRT.offsetMax = new Vector2(p0.x + dist, -segmentsRT.rect.height + p0.y + halfThickness);
				segRT.rotation	= Quaternion.FromToRotation(Vector3.right, (p1-p0).normalized);
				offsetX 	   += widthBetweenDot;
				p0 = p1;
			}
		}

		/// <summary>
		/// Refresh the graduation.
		/// </summary>
		/// <param name="thisRT">RectTransform of this.</param>
		/// <param name="amount">Amount.</param>
		void RefreshGraduation(RectTransform thisRT, int amount)
		{
			// The gradation is optional. Without it the scale is not laid out.
			if(!gradation)
				return;
			RectTransform gradRT = gradation.transform as RectTransform;
			Vector2 newMin = gradRT.offsetMin, newMax = gradRT.offsetMax;
			// The scale is aligned vertically with the graph so its ticks match stepY.
			newMin.y = thisRT.offsetMin.y;
			newMax.y = thisRT.offsetMax.y;
			gradRT.offsetMin = newMin;
			gradRT.offsetMax = newMax;
			gradation.RefreshGradation(amount);
			gradation.RefreshGraphBase(thisRT);
		}

		/// <summary>
		/// Refresh the dot's label.
		/// </summary>
		/// <param name="position">x position.</param>
		/// <param name="labelRT">Label RT.</param>
		/// <param name="barColor">Bar color.</param>
		/// <param name="label">Label data.</param>
		void RefreshLabel(float position, RectTransform labelRT, Color32 barColor, StatLabel label)
		{
			RectTransform labelOneButtonRT	= labelRT.GetChild(0) as RectTransform;
			RectTransform removeUnitRT		= labelRT.GetChild(1) as RectTransform;
			RectTransform addUnitRT			= labelRT.GetChild(2) as RectTransform;
			float widthMid = widthBetweenDot*0.5f, halfBetweenWidth = betweenLabelDistance*0.5f;
			// The label width is widthBetweenDot minus betweenLabelDistance, hanging
			// labelDotDistance below the baseline.
			labelRT.offsetMin = new Vector2(position - widthMid + halfBetweenWidth, -labelDotDistance-labelHeight);
			labelRT.offsetMax = new Vector2(position + widthMid - halfBetweenWidth, -labelDotDistance);
			labelRT.GetComponent<ImagePhotoshop>().ColorTint = barColor;
			// The label button is a square whose side is the label width less padding on both
			// sides.
			float buttonOneBarSize				= labelRT.rect.width - 2*labelButtonPadding;
			labelOneButtonRT.offsetMin			= new Vector2(labelButtonPadding, -labelButtonPadding - buttonOneBarSize+decalLabel);
			labelOneButtonRT.offsetMax			= new Vector2(-labelButtonPadding, -labelButtonPadding+decalLabel);
			labelOneButtonRT.GetComponent<ImagePhotoshop>().ColorTint = barColor;
			RectTransform labelOneCustomLabelRT = labelOneButtonRT.GetChild(0) as RectTransform;
			labelOneCustomLabelRT.offsetMin		= new Vector2(customLabelPadding, customLabelPadding);
			labelOneCustomLabelRT.offsetMax		= new Vector2(-customLabelPadding, -customLabelPadding);
			labelOneCustomLabelRT.GetComponent<RawImage>().texture = label.Texture;
			// The minus and plus buttons share the width minus the gap between them, each square
			// and inset by its padding. Example: width 90, gap 10 and padding 5 give 30.
			float buttonPlusMinusSize			= (labelRT.rect.width - betweenButtonDistance)*0.5f - 2*addRemoveButtonPadding;
			removeUnitRT.offsetMin				= new Vector2(addRemoveButtonPadding, addRemoveButtonPadding + decalButton);
			removeUnitRT.offsetMax				= new Vector2(addRemoveButtonPadding+buttonPlusMinusSize,
			                                          addRemoveButtonPadding+buttonPlusMinusSize + decalButton);
			removeUnitRT.GetComponent<ImagePhotoshop>().ColorTint = barColor;
			addUnitRT.offsetMin					= new Vector2(-addRemoveButtonPadding - buttonPlusMinusSize, addRemoveButtonPadding + decalButton);
			addUnitRT.offsetMax					= new Vector2(-addRemoveButtonPadding, addRemoveButtonPadding+buttonPlusMinusSize + decalButton);
			addUnitRT.GetComponent<ImagePhotoshop>().ColorTint	= barColor;
		}
		#endregion // PRIVATE METHODS
	}
}
