/*
 * Keeps the expression board in step with the registered sushis: each sushi the injected manager
 * registers or unregisters is passed to the board when it carries an ISushiExpressionable
 * component, and ignored otherwise.
 */
using UnityEngine;
using Zenject;
using TalreLin.School.Core.Tools.Nums.Sushi.Scripts.SushiExpression;

namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts.SushiExpression
{
    public class SushiExpressionManager : MonoBehaviour
    {
        [Inject]
        private SushiManager sushiManager;

        [SerializeField]
        ExpressionBoardController expressionBoardController;

        void Awake()
        {
            sushiManager.OnSushiRegistered += AddSushi;
            sushiManager.OnSushiUnRegistered += RemoveSushi;
        }

        private void AddSushi(Sushi sushi)
        {
            // Looks the component up on the sushi's own GameObject only.
            ISushiExpressionable sushiExpressionable = sushi.GetComponent<ISushiExpressionable>();
            if(sushiExpressionable != null)
            {
                expressionBoardController.AddExpressionable(sushiExpressionable);
            }
        }

        private void RemoveSushi(Sushi sushi)
        {
            ISushiExpressionable sushiExpressionable = sushi.GetComponent<ISushiExpressionable>();
            if (sushiExpressionable != null)
            {
                expressionBoardController.RemoveExpressionable(sushiExpressionable);
            }
        }

        void OnDestroy()
        {
            // The manager may already be destroyed at teardown, so handlers are removed only while
            // it still exists.
            if(sushiManager)
            {
                sushiManager.OnSushiRegistered -= AddSushi;
                sushiManager.OnSushiUnRegistered -= RemoveSushi;
            }
        }
    }
}
