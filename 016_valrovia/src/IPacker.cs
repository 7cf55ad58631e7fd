/*
 * Declares packing a list of GameObjects, with an optional position map.
 */
using System.Collections.Generic;
using UnityEngine;

public interface IPacker
{
    void Pack(List<GameObject> _LGO, Dictionary<GameObject, Vector3> _dPos = null);
}
