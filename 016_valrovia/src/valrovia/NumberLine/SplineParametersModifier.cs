/*
 * Base component for editors of spline parameters. The parameters applier calls ModifyData only
 * while ModifierEnabled is true, and the serialized default is true.
 */
using UnityEngine;

namespace VALROVIA.NumberLine
{
    public abstract class SplineParametersModifier : MonoBehaviour, ISplineParametersModifier, IDataModifier<INumberLineSplineParameters>
    {
        public bool ModifierEnabled { 
            get => modifierEnabled; 
            set => modifierEnabled = value; }

        [SerializeField]
        protected bool modifierEnabled = true;

        public abstract void ModifyData(ref INumberLineSplineParameters _data);
    }
}
