/*
 * Builds a two-step series that drops a GameObject from the top edge of the main camera's view
 * straight down onto a target position.
 */
using UnityEngine;
using VALROVIA.Core.Math;

public static class ActionUtils
{
    public static ActionBase ActGOFall(GameObject _go, Vector3 _endPos, float _speed = 1f, Ease _inter = Ease.Linear)
    {
        ActionSerie s = new ActionSerie();
        Vector3 StartPos = _endPos;
        Vector3 EndPos = _endPos;
        // The start keeps the target's x and z, taking its height from the world point at the top
        // of the viewport.
        StartPos.y = Camera.main.ViewportToWorldPoint(new Vector3(0, 1, 0)).y;

        var distance = Vector3.Distance(StartPos, EndPos);

        var _speedCoef = 0.1f;

        // The duration scales with distance: 10 units at speed 1 gives 1 second.
        float DeltaTime = distance * _speedCoef / _speed;

        ActionDelegate ActDel = new ActionDelegate();
        // The first step teleports the object to the start height; the interpolation then moves it
        // on each update and skips the move if the object is gone.
        ActDel.StartActionEvent += delegate { _go.transform.position = StartPos; };
        ActionInterpolateVec3 ActInt = new ActionInterpolateVec3(_inter, StartPos, EndPos, DeltaTime);

        ActInt.m_UpdateValue += delegate
        {
            if (_go != null)
            {
                _go.transform.position = ActInt.GetValue();
            }
        };

        s.AddAction(ActDel);
        s.AddAction(ActInt);
        return s;
    }
}
