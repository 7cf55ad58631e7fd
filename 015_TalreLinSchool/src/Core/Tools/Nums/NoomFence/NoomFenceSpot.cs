/*
 * Binds the generic draggable spot to fence mergeables; it adds no behaviour of its own.
 */
using UnityEngine;

namespace TalreLin.School.Core.Tools.Nums.NoomFence
{
    public class NoomFenceSpot : DrageableSpot<NoomFenceMergeable>
    {

    }
}
