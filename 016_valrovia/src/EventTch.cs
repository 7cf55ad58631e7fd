/*
 * Serializable UnityEvent carrying a Touchable, so its listeners can be set in the Inspector.
 */
using UnityEngine;

[System.Serializable]
public class EventTch : UnityEngine.Events.UnityEvent<Touchable> {}
