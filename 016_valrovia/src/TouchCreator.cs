/*
 * Builds UnityEngine.Touch values, which have no public setters, by writing their private fields
 * through reflection. The FieldInfo lookups run once in the static constructor and are reused by
 * every CreateTouch call.
 */
using System.Reflection;
using UnityEngine;

/// <summary>
/// How create a Touch Object. We cannot instanciate it so we us magic
/// </summary>
public static class TouchCreator {
    static readonly FieldInfo Touch_deltaTime;
    static readonly FieldInfo Touch_tapCount;
    static readonly FieldInfo Touch_phase;
    static readonly FieldInfo Touch_deltaPosition;
    static readonly FieldInfo Touch_fingerId;
    static readonly FieldInfo Touch_position;
    const BindingFlags flag = BindingFlags.NonPublic | BindingFlags.Instance;

    static Touch touchObj;

    static TouchCreator() {
        var type = typeof(UnityEngine.Touch);
        // These names must match Unity's internal field names, and GetField returns null for a
        // name it cannot find.
        Touch_deltaTime = type.GetField("m_TimeDelta", flag);
        Touch_tapCount = type.GetField("m_TapCount", flag);
        Touch_phase = type.GetField("m_Phase", flag);
        Touch_deltaPosition = type.GetField("m_PositionDelta", flag);
        Touch_fingerId = type.GetField("m_FingerId", flag);
        Touch_position = type.GetField("m_Position", flag);
    }

    public static Touch CreateTouch( int fingerId, int tapCount, Vector2 position, Vector2 deltaPos, float timeDelta,TouchPhase phase) {
        // Boxing copies the default Touch into a heap object so SetValue changes that copy;
        // unboxing at the end returns it with all six fields written.
        object obj = touchObj;
        Touch_deltaTime.SetValue(obj, timeDelta);
        Touch_tapCount.SetValue(obj, tapCount);
        Touch_phase.SetValue(obj, phase);
        Touch_deltaPosition.SetValue(obj, deltaPos);
        Touch_fingerId.SetValue(obj, fingerId);
        Touch_position.SetValue(obj, position);
        return (Touch)obj;
    }
}
