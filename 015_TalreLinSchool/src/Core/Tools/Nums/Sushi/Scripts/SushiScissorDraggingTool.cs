/*
 * Previews and performs a straight cut of one sushi array along a grid line picked by the cursor.
 * SetSushi stores the sushi's size and places the tool at an offset of (-0.5, height) from it. In
 * local space the array then spans x from 0 to width and y from 0 down to -height. Each SetCursor
 * turns the cursor into an orientation and a cut value, then redraws the labels, the two piece
 * outlines and a coloured line. Cut passes the current cut to the SushiCutter, plays a slice sound
 * and clears the tool. SetSushi must receive a sushi before SetCursor runs, because the cut data
 * reads its mode.
 */
using System.Collections.Generic;
using System.Linq;
using TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Displayer.DotsArray;
using UnityEngine;

namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts
{
	public class SushiScissorDraggingTool : MonoBehaviour
	{
		public enum CutOrientation
		{
			NONE,
			VERTICALY,
			HORIZONTALY
		}

		/// <summary>
		/// Needs at least six entries. Entries 0 and 1 serve a vertical multiplication cut, 2 and 3
		/// a horizontal one, and 4 and 5 either cut in division mode.
		/// </summary>
		[SerializeField] List<ArrayDimensionInfoBase> arraysDimensions = new List<ArrayDimensionInfoBase>();
		[SerializeField] Sushi                        currentSushi;
		/// <summary>
		/// Columns (vertical) or rows (horizontal) in the first piece; 0 means no cut is previewed.
		/// </summary>
		[SerializeField] int                          currentCutValue;
		/// <summary>
		/// x holds the multiplicand (width) and y the multiplier (height).
		/// </summary>
		[SerializeField] Vector2Int                   sushiSize;
		[SerializeField] LineRenderer                 lineFeedback;
		[SerializeField] Color colorLineMultiplication;
		[SerializeField] Color colorLineDivision;
		[SerializeField] private CutOrientation           cutOrientation;
		           ArrayDimensionInfoBase currentDimension1;
		           ArrayDimensionInfoBase currentDimension2;
		[SerializeField]          AudioClip              sliceAudioClip;
		[SerializeField]          SushiCutter            sushiCutter;

		//!  On compte les points sur le cercle considérer comme le centre
		ArrayDimensionInfoBase sushiCenterDimension;
		//!  pointeur sur la coroutine en cours

		Coroutine cutCoroutine = null;

		void Awake()
		{
			Reset();
		}

		public void SetSushi(Sushi sushi)
		{
			currentSushi = sushi;

			if (sushi)
			{
				sushiSize                                =  new Vector2Int(currentSushi.Multiplicand, currentSushi.Multiplier);
				transform.position                       =  currentSushi.transform.position  + new Vector3(-0.5f, sushiSize.y, 0);
				this.sushiCenterDimension                = currentSushi.GetComponentsInChildren<ArrayDimensionInfoBase>().FirstOrDefault(x => x.gameObject.activeInHierarchy && x.Anchor == DotsArray.DotsArrayDimensionAnchor.CENTER);
			}
			else
			{
				Reset();
			}
		}

		public void SetCursor(Vector3 worldPosition)
		{
			if (this.cutCoroutine == null)
			{
				ComputeCutDataFromCursorPosition(worldPosition);
				RefreshVisualFeedbacks();
			}
		}

		/// <summary>
		/// Clears everything first so label sets the current mode and orientation don't use are
		/// emptied; with a cut value of 0 nothing else is drawn.
		/// </summary>
		void RefreshVisualFeedbacks()
		{
			ResetVisualFeedbacks();

			if (currentCutValue > 0)
			{
				if (currentSushi.DivisionMode)
				{
					RefreshDivisionVisualFeedback();
				}
				else
				{
					RefreshMultiplicationVisualFeedback();
				}

				SetupDimensions(currentDimension1, currentDimension2, cutOrientation, sushiSize, currentCutValue);

				RefreshLinesFeedbacks();
			}
		}

		/// <summary>
		/// Uses the cursor's grid: a vertical cut at 2 on a height-3 sushi runs from (2, 0) to (2,
		/// -3), and a horizontal cut at 1 runs along y = -2.
		/// </summary>
		void RefreshLinesFeedbacks()
		{
			Vector3 lineBegin = Vector3.zero;
			Vector3 lineEnd   = Vector3.zero;

			if (cutOrientation == CutOrientation.VERTICALY)
			{
				lineBegin.x = currentCutValue;
				lineEnd.x   = currentCutValue;

				lineEnd.y = -sushiSize.y;
			}
			else
			{
				lineBegin.y = -sushiSize.y + currentCutValue;
				lineEnd.y   = -sushiSize.y + currentCutValue;

				lineEnd.x = sushiSize.x;
			}

			lineFeedback.SetPosition(0, lineBegin);
			lineFeedback.SetPosition(1, lineEnd);

			lineFeedback.startColor = currentSushi.DivisionMode ? colorLineDivision : colorLineMultiplication;
			lineFeedback.endColor   = currentSushi.DivisionMode ? colorLineDivision : colorLineMultiplication;
		}

		/// <summary>
		/// Labels each piece with its dot count: width 5, height 3 and a vertical cut at 2 give 6
		/// and 9. The centre label stays hidden while a cut shows; ResetVisualFeedbacks restores
		/// it.
		/// </summary>
		void RefreshDivisionVisualFeedback()
		{
			if (sushiCenterDimension)
			{
				sushiCenterDimension.gameObject.SetActive(currentCutValue <= 0);
			}

			if (cutOrientation == CutOrientation.VERTICALY)
			{
				currentDimension1.SetText($"{sushiSize.y * currentCutValue}");
				currentDimension2.SetText($"{sushiSize.y * (sushiSize.x - currentCutValue)}");
			}
			else
			{
				currentDimension1.SetText($"{sushiSize.x * currentCutValue}");
				currentDimension2.SetText($"{sushiSize.x * (sushiSize.y - currentCutValue)}");
			}
		}

		/// <summary>
		/// Labels each piece with its size along the cut axis: width 5 with a vertical cut at 2
		/// gives 2 and 3.
		/// </summary>
		void RefreshMultiplicationVisualFeedback()
		{
			currentDimension1.SetText($"{currentCutValue}");

			if (cutOrientation == CutOrientation.VERTICALY)
			{
				currentDimension2.SetText($"{sushiSize.x - currentCutValue}");
			}
			else
			{
				currentDimension2.SetText($"{sushiSize.y - currentCutValue}");
			}
		}

		/// <summary>
		/// Piece 1 starts at the bottom-left, offset (0, -height). Piece 2 starts at the cut: to
		/// its right for a vertical cut, above it for a horizontal one.
		/// </summary>
		void SetupDimensions(ArrayDimensionInfoBase dimension1, ArrayDimensionInfoBase dimension2, CutOrientation orientation, Vector2Int size, int cutValue)
		{
			if (orientation == CutOrientation.VERTICALY)
			{
				dimension1.ArraySize = new Vector2Int(cutValue, size.y);
				dimension1.Offset    = new Vector2(0, -size.y);

				dimension2.ArraySize = new Vector2Int(size.x - cutValue, size.y);
				dimension2.Offset    = new Vector2(cutValue, -size.y);
			}
			else
			{
				dimension1.ArraySize = new Vector2Int(size.x, cutValue);
				dimension1.Offset    = new Vector2(0, -size.y);

				dimension2.ArraySize = new Vector2Int(size.x, size.y - cutValue);
				dimension2.Offset    = new Vector2(0, cutValue - size.y);
			}
		}

		/// <summary>
		/// Does nothing unless a cut is previewed. After cutting, SetSushi(null) resets the
		/// preview, and the routine then yields one frame before ending.
		/// </summary>
		public System.Collections.IEnumerator Cut()
		{
			if (this.cutCoroutine == null && currentCutValue > 0 && cutOrientation != CutOrientation.NONE)
			{
				sushiCutter.Cut(currentSushi, cutOrientation == CutOrientation.VERTICALY, currentCutValue);
				SoundMgr.PlaySoundOnCam(sliceAudioClip, 0.4f, false);

				this.SetSushi(null);

				yield return null;

				this.cutCoroutine = null;
			}
		}

		void ComputeCutDataFromCursorPosition(Vector3 cursorWorldPosition)
		{
			var localPositionCursor = transform.InverseTransformPoint(cursorWorldPosition);

			cutOrientation  = GetCutOrientationFromLocalPosition(localPositionCursor);
			currentCutValue = GetCutValue(cutOrientation, localPositionCursor);

			if (currentSushi.DivisionMode)
			{
				currentDimension1 = arraysDimensions[4];
				currentDimension2 = arraysDimensions[5];
			}
			else
			{
				if (cutOrientation == CutOrientation.VERTICALY)
				{
					currentDimension1 = arraysDimensions[0];
					currentDimension2 = arraysDimensions[1];
				}
				else
				{
					currentDimension1 = arraysDimensions[2];
					currentDimension2 = arraysDimensions[3];
				}
			}
		}

		int GetCutValue(CutOrientation orientation, Vector3 localPositionCursor)
		{
			int value = 0;

			switch (orientation)
			{
				case CutOrientation.VERTICALY:
					// Clamped to 1..width-1 so both pieces keep at least one column; with width 1
					// the range is empty and the value stays 0, so no cut is made.
					value = sushiSize.x > 1 ? Mathf.Clamp(Mathf.RoundToInt(localPositionCursor.x), 1, sushiSize.x - 1) : 0;
					break;
				// Rows are counted up from the bottom edge and clamped like columns: height 5 and
				// local y -2.3 round to -2, giving 3.
				case CutOrientation.HORIZONTALY:
					value = sushiSize.y > 1 ? Mathf.Clamp(sushiSize.y + Mathf.RoundToInt(localPositionCursor.y), 1, sushiSize.y - 1) : 0;
					break;
				default:
					break;
			}

			return value;
		}

		/// <summary>
		/// Above the array and between its side edges gives a vertical cut. Left of the array and
		/// between its top and bottom edges gives a horizontal one. Anywhere else, the inside
		/// included, gives NONE.
		/// </summary>
		CutOrientation GetCutOrientationFromLocalPosition(Vector3 localPosition)
		{
			var orientation = CutOrientation.NONE;

			if (localPosition.y > 0 && localPosition.x > 0 && localPosition.x < sushiSize.x)
			{
				orientation = CutOrientation.VERTICALY;
			}
			else if (localPosition.x < 0 && localPosition.y < 0 && localPosition.y > -sushiSize.y)
			{
				orientation = CutOrientation.HORIZONTALY;
			}

			return orientation;
		}

		void ResetVisualFeedbacks()
		{
			foreach (var arrayDimensionInfoBase in arraysDimensions)
			{
				arrayDimensionInfoBase.SetText("");
				arrayDimensionInfoBase.ArraySize = Vector2Int.zero;
			}

			lineFeedback.SetPosition(0, Vector3.zero);
			lineFeedback.SetPosition(1, Vector3.zero);

			if (this.sushiCenterDimension != null)
			{
				sushiCenterDimension.gameObject.SetActive(true);
			}
		}

		/// <summary>
		/// Called from Awake and from SetSushi(null); zeroing the size and cut value keeps later
		/// refreshes from drawing a cut.
		/// </summary>
		public void Reset()
		{
			cutOrientation  = CutOrientation.NONE;
			currentCutValue = 0;
			sushiSize       = Vector2Int.zero;

			ResetVisualFeedbacks();

			currentDimension1 = null;
			currentDimension2 = null;
		}
	}
}
