/*
 * Toggles the result display. On start it finds the scene's WorldProblemMain and wires the solver
 * button to flip ShowResult, coloring the button green when on and gray when off.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace VALROVIA.WordProblem
{
    public class WorldProblemUI : MonoBehaviour
    {
        WorldProblemMain main;

        [SerializeField] Button solverButton;

        void Start()
        {
            main = FindObjectOfType<WorldProblemMain>();
            solverButton.onClick.AddListener(OnClickSetShowFormula);
        }

        private void OnClickSetShowFormula()
        {
            main.SetShowResult(!main.ShowResult);
            solverButton.image.color = main.ShowResult ? new Color(0, 0.9f, 0) : Color.gray;
        }
    }
}
