/*
 * A menu panel that reads the table, the start multiplier and the max multiplier from three input
 * fields. It starts SuperPolice_LearningMode with those values, and it can also show or hide the
 * panel or load the scene "ScMultWarioWare".
 */
using UnityEngine;

namespace VALROVIA.MultWario.SuperPolice
{
	public class SuperPolice_Menu : MonoBehaviour
	{
        SuperPolice_LearningMode learningMode;
        [SerializeField]
        GameObject newGameUI;
        [SerializeField]
        UnityEngine.UI.InputField enterTable;
		[SerializeField]
		UnityEngine.UI.InputField enterStartMult;
		[SerializeField]
		UnityEngine.UI.InputField enterMaxMult;


        private void Awake()
        {
			learningMode = FindObjectOfType<SuperPolice_LearningMode>();
        }

		public void BtnStartNewGame()
		{
			// int.Parse throws on empty or non-numeric text. If it does, the panel is not hidden.
			learningMode.StartGame(int.Parse(enterTable.text), int.Parse(enterStartMult.text), int.Parse(enterMaxMult.text));
            newGameUI.SetActive(false);
		}

        public void BtnOpenNewGameUI()
        {
            newGameUI.SetActive(!newGameUI.active);
        }

        public void BtnGoToMainMenu()
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene("ScMultWarioWare", UnityEngine.SceneManagement.LoadSceneMode.Single);
        }
	}
}
