/*
 * Exposes a TextMesh's text through a setter and getter.
 */
using UnityEngine;
namespace TalreLin.School.Activities.NoomModel2_Sandbox
{
	public class PictoLetter : MonoBehaviour
	{
		[SerializeField] TextMesh m_Text;

		public void SetText (string _txt)
		{
			m_Text.text = _txt;
		}

		public string GetText()
		{
			return m_Text.text;
		}
	}
}
