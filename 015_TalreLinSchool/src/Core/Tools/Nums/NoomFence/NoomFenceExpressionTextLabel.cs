/*
 * Renders one fence value or sign as coloured rich text in a TextMesh. By default the text updates
 * whenever the value changes. OverrideValueDuringOperation freezes the text and the label's
 * position to show a merge expression, until AutoUpdateWhenValueChanges releases them.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.School.Core.Tools.Nums.NoomFence {
	public class NoomFenceExpressionTextLabel : MonoBehaviour {
		[SerializeField] TextMesh textMesh;

		/// <summary>
		/// Indexed by the last digit, 0 to 9.
		/// </summary>
		readonly string[] colorsForDigits = { "000000", "8366b9", "ffb400", "ff0000", "8eb200", "bab4ae", "ff6000", "00a8ff", "ff7dd3", "8f5449" };
		readonly string colorLaser = "e2fb89";

		bool showNegativeSign;
		public bool ShowNegativeSign {
			get { return showNegativeSign; }
			set {
				bool oldValue = showNegativeSign;
				showNegativeSign = value;
				// Redraws only when the value actually changes, since the manager sets this every
				// frame.
				if (oldValue != value) {
					UpdateTextFromValuable();
				}
			}
		}

		Valuables.Scripts.ValuableBase valuable;
		public Valuables.Scripts.ValuableBase Valuable {
			get { return valuable; }
			set { valuable = value; }
		}

		int numberBase;
		public int NumberBase {
			set { numberBase = value; }
		}

		bool overrideValueDuringAnimation;

		public void AutoUpdateWhenValueChanges() {
			overrideValueDuringAnimation = false;
			// Removing the handler first keeps repeated calls from subscribing it twice.
			valuable.m_OnValueChange -= HandleValueChanged;
			valuable.m_OnValueChange += HandleValueChanged;
		}

		public void StopAutoUpdateWhenValueChanges() {
			valuable.m_OnValueChange -= HandleValueChanged;
		}

		public void OverrideValueDuringOperation(string operationText) {
			overrideValueDuringAnimation = true;
			StopAutoUpdateWhenValueChanges();
			textMesh.text = operationText;
		}

		public string GetRichTextValue() {
			return textMesh.text;
		}

		private void HandleValueChanged(int value) {
			UpdateTextFromValuable();
		}

		public void FollowNoomFencePosition() {
			if (overrideValueDuringAnimation) {
				return;
			}

			// Offsets the label by floor(|value - 1| / 10) / 2. Example: value 25 gives floor(2.4)
			// / 2 = 1 unit right of the fence.
			transform.SetX(valuable.transform.position.x + Mathf.Floor(Mathf.Abs(valuable.Value - 1) / 10f) / 2); // don't ask me why it's like this. fuck you. it works
		}

		public void UpdateTextFromValuable() {
			if (overrideValueDuringAnimation) {
				return;
			}

			textMesh.text = ConvertValueToColor();
		}

		public void UpdateSignFromValuable() {
			if (valuable.Value < 0) {
				textMesh.text = "<color=\"#" + colorLaser + "\">-</color>";
			} else {
				textMesh.text = "<color=\"#" + colorsForDigits[0] + "\">+</color>";
			}
		}

		/// <summary>
		/// A negative value is drawn whole in the laser colour, with its minus shown only when
		/// ShowNegativeSign is set. A non-negative value, such as 42, draws "4" in one colour and
		/// "2" in colorsForDigits[2].
		/// </summary>
		private string ConvertValueToColor() {
			string terms = "";

			string num = Mathf.RoundToInt(Mathf.Abs(valuable.Value)).ToString();
			if (valuable.Value < 0) {
				if (showNegativeSign) {
					num = Mathf.RoundToInt(valuable.Value).ToString();
				}
				terms = "<color=\"#" + colorLaser + "\">" + num + "</color>";
			} else {
				string lastDigit = num;

				// the leading digits share one color, only the final digit gets its own digit color
				if (num.Length > 1) {
					string digit = num.Substring(0, num.Length - 1);
					lastDigit = num.Substring(num.Length - 1);
					// For bases below 10 the leading digits are white; otherwise they use the
					// first digit colour.
					var col = numberBase < 10 ? "FFFFFF" : colorsForDigits[0];
					terms = "<color=\"#" + col + "\">" + digit + "</color>";
				}

				int numInInt = Convert.ToInt32(lastDigit);
				var color = colorsForDigits[numInInt];
				// Below base 10, a last digit of zero or above the base turns white. With
				// NumberBase never set it is 0, so every last digit is white.
				if (numberBase < 10) {
					if (numInInt > numberBase || numInInt == 0) {
						color = "FFFFFF";
					}
				}

				terms += "<color=\"#" + color + "\">" + lastDigit + "</color>";
			}

			return terms;
		}

		#region cleanup

		void OnDestroy() {
			if (valuable != null) {
				// Unsubscribes so the fence no longer calls back into a destroyed label.
				valuable.m_OnValueChange -= HandleValueChanged;
			}
		}

		#endregion cleanup
	}
}
