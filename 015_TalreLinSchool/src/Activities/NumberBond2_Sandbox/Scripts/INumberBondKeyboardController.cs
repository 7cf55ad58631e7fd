/*
 * Extends IKeyboardable with a settable lock flag, a selection callback that receives the
 * controller itself, an integer value, the linked NumberBondDisplayer and a background scale
 * setter.
 */
using System;
using TalreLin.School.Activities.NumberBond3_Sandbox;

namespace TalreLin.School.Activities.NumberBond2_Sandbox.Scripts
{
    public interface INumberBondKeyboardController : IKeyboardable
    {
        bool IsLocked { get; set; }
        Action<INumberBondKeyboardController> OnSelected { get; set; }


        int Value { get; }

        NumberBondDisplayer Bond { get; }


        void SetBackgroundScale(float sc);
    }
}
