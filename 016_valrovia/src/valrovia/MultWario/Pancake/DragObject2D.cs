/*
 * Plain data record for one drag in progress: the object, its pointer offset, owning finger, axis
 * locks and sampled positions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace VALROVIA.MultWario.Pancake
{
    public class DragObject2D
    {

        public GameObject dragObject;

        public Vector2 offset;

        public int fingerId;

        public Constraints constraints;

        public List<Vector2> dragPosList = new List<Vector2>();

        [Flags]
        public enum Constraints {
            None = 0x0,
            FreezeX = 0x1,
            FreezeY = 0x2,
            /// <summary>
            /// All is FreezeX and FreezeY combined.
            /// </summary>
            All = 0x3
        }
    }
}
