/*
 * Shows the machine's equation in one presenter picked by Style. Multiplication fills separate
 * texts for multiplier, sign, multiplicand and result. MultiplicationBy and Addition share a
 * single text line with a background image sized to it, and MultiplierOnly shows the multiplier
 * alone. SetStyle records the style and hides every presenter; ComputeText then shows and fills
 * the one that matches. When m_CanSwitchEquation is set, a tap cycles the style.
 */
namespace TalreLin.School.Activities.MultBox_Sandbox
{
	using UnityEngine;
	using UnityEngine.EventSystems;
	using TalreLin.AccountServices.Localization;

	public class MultBoxShowEquation : MonoBehaviour, IPointerDownHandler
	{
		public enum Style
		{
			Hidden,
			Multiplication,
			MultiplicationBy,
			Addition,
			MultiplierOnly
		}

		[SerializeField]
		private Style m_Style = Style.Addition;
		[SerializeField]
		private bool m_CanSwitchEquation = true;

		//Only for Css == Multiplication
		[SerializeField]
		private GameObject PresentoirMultiplication;
		[SerializeField]
		private TextMesh m_TextMultiplier;
		[SerializeField]
		private TextMesh m_TextMultSign;
		[SerializeField]
		private TextMesh m_TextMultiplicande;
		[SerializeField]
		private TextMesh m_TextResult;

		//Only for Css == Addition
		[SerializeField]
		private GameObject PresentoirAddition;
		[SerializeField]
		private GameObject m_ImageAddition;
		[SerializeField]
		private TextMesh m_TextAddition;

		//Only for Css == MultiplierOnly
		[SerializeField]
		private GameObject PresentoirMultiplierOnly;
		[SerializeField]
		private TextMesh m_TextMultiplierOnly;

		/// <summary>
		/// Matches the name against the five styles regardless of case; an unknown name leaves the
		/// style as it was, though all presenters are still hidden.
		/// </summary>
		public void SetStyle(string _StyleChoosen)
		{
			PresentoirMultiplication.SetActive(false);
			PresentoirAddition.SetActive(false);
			PresentoirMultiplierOnly.SetActive(false);

			for (int i = 0; i < 5; i++)
			{
				Style testedStyle = (Style)i;

				if (_StyleChoosen.ToLower() == testedStyle.ToString().ToLower())
				{
					m_Style = testedStyle;
				}
			}
		}

		public void ComputeText(int m_Multiplicand, int m_Multiplier, int m_Result, int m_ValueOnCenter, bool m_MultiplicandIsFound, bool m_ResultIsFound)
		{
			// When all three values are zero, every presenter is hidden.
			if (m_Multiplicand + m_Multiplier + m_Result == 0)
			{
				PresentoirMultiplication.SetActive(false);
				PresentoirAddition.SetActive(false);
				PresentoirMultiplierOnly.SetActive(false);
				return;
			}

			if (m_Style == Style.Multiplication)
			{
				PresentoirMultiplication.SetActive(true);
				// The product shown is computed here from multiplicand and multiplier.
				ComputeMultiplicationText(m_Multiplicand, m_Multiplier, m_Multiplicand * m_Multiplier, m_MultiplicandIsFound, m_ResultIsFound);
				m_TextMultSign.text = "*";
			}

			if (m_Style == Style.MultiplicationBy)
			{
				// MultiplicationBy uses the addition presenter and its text.
				PresentoirAddition.SetActive(true);
				ComputeMultiplicationByText(m_Multiplicand, m_Multiplier, m_Multiplicand * m_Multiplier, m_MultiplicandIsFound, m_ResultIsFound);
			}

			if (m_Style == Style.Addition)
			{
				PresentoirAddition.SetActive(true);
				ComputeAdditionText(m_ValueOnCenter, m_Multiplier, m_MultiplicandIsFound, m_ResultIsFound);
			}

			if (m_Style == Style.MultiplierOnly)
			{
				PresentoirMultiplierOnly.SetActive(true);
				ComputeMultiplierText(m_Multiplier);
			}
		}

		private void ComputeMultiplicationText(int m_Multiplicand, int m_Multiplier, int m_Result, bool m_MultiplicandIsFound, bool m_ResultIsFound)
		{
			// Parts not yet found show an ellipsis.
			m_TextMultiplicande.text = m_MultiplicandIsFound ? m_Multiplicand.ToString() : "…";

			m_TextMultiplier.text = m_Multiplier.ToString();

			m_TextResult.text = m_ResultIsFound ? m_Result.ToString() : "…";
		}

		/// <summary>
		/// Builds the multiplier, the localized times word, the multiplicand, " = ", then the
		/// product. Multiplicand 3 and multiplier 4 give "4 &lt;times&gt; 3 = 12". The image's x
		/// scale is half the text's half-width.
		/// </summary>
		private void ComputeMultiplicationByText(int m_Multiplicand, int m_Multiplier, int m_Result, bool m_MultiplicandIsFound, bool m_ResultIsFound)
		{
			m_TextAddition.text = string.Empty;
			m_TextAddition.text += m_Multiplier.ToString();
			m_TextAddition.text += " ";
			m_TextAddition.text += LegacyLocalizationManager.Get("Math.Times");
			m_TextAddition.text += " ";
			m_TextAddition.text += m_Multiplicand.ToString();
			m_TextAddition.text += " = ";

			if (m_ResultIsFound == true)
			{
				m_TextAddition.text += (m_Multiplicand * m_Multiplier).ToString();
			}
			else
			{
				m_TextAddition.text += "…";
			}

			float size = (m_TextAddition.GetComponent<Renderer>().bounds.extents.x / 2f);

			Vector3 newScale = m_ImageAddition.transform.localScale;
			newScale.x = size;
			m_ImageAddition.transform.localScale = newScale;
		}

		/// <summary>
		/// Splits the center value into as many equal terms as the multiplier, with integer
		/// division: 12 with multiplier 3 gives "4+4+4". A value of zero or less shows three
		/// spaces, so the image keeps a small width.
		/// </summary>
		private void ComputeAdditionText(int m_ValueOnCenter, int m_Multiplier, bool m_MultiplicandIsFound, bool m_ResultIsFound)
		{
			m_TextAddition.text = string.Empty;

			if (m_ValueOnCenter > 0)
			{
				for (int i = 0; i < m_Multiplier - 1; i++)
				{
					m_TextAddition.text += (m_ValueOnCenter / m_Multiplier).ToString() + "+";
				}

				m_TextAddition.text += (m_ValueOnCenter / m_Multiplier).ToString();
			}
			else
			{
				m_TextAddition.text = "   ";
			}

			float size = (m_TextAddition.GetComponent<Renderer>().bounds.extents.x / 2f);

			Vector3 newScale = m_ImageAddition.transform.localScale;
			newScale.x = size;
			m_ImageAddition.transform.localScale = newScale;
		}

		private void ComputeMultiplierText(int m_Multiplier)
		{
			m_TextMultiplierOnly.text = m_Multiplier.ToString();
		}

		public void OnPointerDown(PointerEventData _Data)
		{
			if (m_CanSwitchEquation == true)
			{
				// Moves to the next style and wraps from MultiplierOnly to Hidden. SetStyle hides
				// all presenters, so the new one appears only at the next ComputeText.
				int nb = ((int)m_Style + +1) % 5;
				Style newStyle = (Style)nb;
				SetStyle(newStyle.ToString());
			}
		}
	}
}
