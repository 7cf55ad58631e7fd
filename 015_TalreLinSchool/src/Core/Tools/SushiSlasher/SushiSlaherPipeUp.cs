/*
 * Exposes the anchor where the slasher parks a sushi before cutting.
 */
using UnityEngine;

namespace TalreLin.School.Core.Tools.SushiSlasher
{
    public class SushiSlaherPipeUp : MonoBehaviour
    {
        [SerializeField]
        private GameObject anchorPoint = default;
        
        public GameObject AnchorPoint => anchorPoint;
    }
}
