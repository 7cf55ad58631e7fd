/*
 * Declares an empty abstract MonoBehaviour base shared by the click and drag components.
 */
using UnityEngine;

namespace VALROVIA.UIUtils
{
    public abstract class InteractionBase : MonoBehaviour { }
}
