/*
 * Wires the attached Button so each click adds the serialized addNum to the drag point's current
 * number-line point through StrategyDragPoint.CurrentPointAddNumber.
 */
using TalreLin;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace VALROVIA.NumberLine.Strategy {
    
    [RequireComponent(typeof(Button))]
    public class StrategyAddNumberButton : MonoBehaviour {
        [SerializeField] private StrategyDragPoint dragPoint;
        [SerializeField] private float addNum;

        private Button button;
        void Start() {
            button = GetComponent<Button>();
            button.onClick.AddListener(OnClickAddNumber);
        }

        void OnClickAddNumber() {
            // The drag point ignores this while it is disabled, mid-tween or has no point.
            dragPoint.CurrentPointAddNumber(addNum);
        }

    }
}
