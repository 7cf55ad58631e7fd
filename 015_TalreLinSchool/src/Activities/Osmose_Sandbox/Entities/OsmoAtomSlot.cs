/*
 * Declares an empty component with no fields or behaviour of its own.
 */
using UnityEngine;

namespace TalreLin.School.Activities.Osmose_Sandbox.Entities
{
  public class OsmoAtomSlot : MonoBehaviour
  {

  }
}
