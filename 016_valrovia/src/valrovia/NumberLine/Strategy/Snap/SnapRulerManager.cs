/*
 * Wires every assigned snap ruler to shared state. In Start it pushes the number line's born
 * parameters to each ruler once and subscribes to strategy mode changes, forwarding each new mode
 * to all rulers.
 */
using UnityEngine;
using Zenject;

namespace VALROVIA.NumberLine.Strategy.Snap
{
    public class SnapRulerManager : MonoBehaviour
    {
        [Inject] private INumberLineController numberLineController = null;
        [Inject] private StrategyManager strategyManager = null;

        [SerializeField] private SnapRuler[] snapRulers = null;

        private void Start()
        {
            // Rulers only hear about modes that change after Start; a mode already active before
            // then is not pushed.
            strategyManager.onStrategyModeChange += StrategyModeChange;
            foreach(var snapRuler in snapRulers)
            {
                snapRuler.SetBornParameters(this.numberLineController.NumberLineBornParameters);
            }
        }


        void StrategyModeChange(StrategyMode mode)
        {
            foreach(var snapRuler in snapRulers)
            {
                snapRuler.SetSnapMode(mode);
            }
        }
    }
}
