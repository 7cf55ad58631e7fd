/*
 * Menu button handlers: toggle the new-game panel, start a learning session from the table and the
 * start and end multipliers typed into its fields, or load the ScMultWarioWare scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace VALROVIA.MultWario.Pancake
{
    public class Pancake_Menu : MonoBehaviour
    {
        Pancake_LearningMode learningMode;

        [SerializeField] GameObject newGameMenu;
        [SerializeField] InputField enterTable;
        [SerializeField] InputField enterStartMultiplier;
        [SerializeField] InputField enterEndMultiplier;

        void Awake()
        {
            learningMode = FindObjectOfType<Pancake_LearningMode>();
        }

        public void BtnStartNewGame()
        {
            int num;
            // A non-integer table entry returns here and leaves the panel open. The multiplier
            // fields use int.Parse, which throws on non-integer text.
            if (!int.TryParse(enterTable.text, out num)) return;

            int startM = int.Parse(enterStartMultiplier.text);
            int endM = int.Parse(enterEndMultiplier.text);
            learningMode.StartNewGame(num, startM, endM);
            newGameMenu.SetActive(false);
        }

        public void BtnOpenNewGameMenu()
        {
            newGameMenu.SetActive(!newGameMenu.active);
        }

        public void BtnGoToMainMenu()
        {
            SceneManager.LoadScene("ScMultWarioWare");
        }
    }
}
