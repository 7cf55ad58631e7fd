/*
 * A serializable UnityEvent carrying a Sushi, so listeners set in the Inspector can receive it.
 */
using System;
using TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Merger;
using UnityEngine;

namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Interactors
{
    [Serializable]
    public class EventSushi : UnityEngine.Events.UnityEvent<Sushi>
    {
    }
}
