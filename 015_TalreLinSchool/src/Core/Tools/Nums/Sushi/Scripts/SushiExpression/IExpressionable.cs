/*
 * Exposes an expression string and a position, and raises OnExpressionUpdated with itself as the
 * argument.
 */
using System;
using UnityEngine;

namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts.SushiExpression
{
    public interface IExpressionable
    {
        string Expression { get; }
        Vector3 Position { get; }
        event Action<IExpressionable> OnExpressionUpdated;
    }
}
