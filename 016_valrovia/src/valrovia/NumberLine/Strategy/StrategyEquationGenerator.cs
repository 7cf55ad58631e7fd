/*
 * Base for components that turn a strategy into equation text, with or without a drag point;
 * subclasses use the injected hiders to decide which values become hideValue.
 */
using UnityEngine;
using Zenject;

namespace VALROVIA.NumberLine.Strategy {
    public abstract class StrategyEquationGenerator : MonoBehaviour, IStrategyEquationGenetator {
        
        [Inject] protected VALROVIA.NumberLine.HeadMarks.HeadMarkViewValueHider  headMarkViewValueHider;
        [Inject] protected NumberLineSplineValueHider numberLineSplineValueHider;
        
        protected string hideValue = "?";
        
        public abstract string GenerateEquation(StrategyData _strategy, NumberLinePoint dragPoint);
        public abstract string GenerateEquation(StrategyData _strategy);
    }
}
