/*
 * A DrageableSpot specialised for Nums objects.
 */
using TalreLin.School.Core.Tools.Nums.Scripts;
using TalreLin.School.Core.Valuables.Scripts;
using UnityEngine;

public class NumsSpot : DrageableSpot<Nums>
{

}
