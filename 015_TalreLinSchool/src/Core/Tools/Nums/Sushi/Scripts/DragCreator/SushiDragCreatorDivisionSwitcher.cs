/*
 * Switches a SushiDragCreator between multiplication and division mode: it swaps the icon sprite,
 * passes the flag to the creator, resets the creator and spins the gear a half-turn.
 */
using UnityEngine;
using DG.Tweening;

namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts.DragCreator
{
    public class SushiDragCreatorDivisionSwitcher : MonoBehaviour
    {

        [SerializeField]
        private SushiDragCreator sushiDragCreator;

        [SerializeField]
        private SpriteRenderer iconRenderer;
        [SerializeField]
        private Sprite multiplicationIcon;
        [SerializeField]
        private Sprite divisionIcon;
        [SerializeField]
        private Transform gear;

        /// <summary>
        /// Starts false, so Awake changes nothing when the creator is also in multiplication mode,
        /// and the icon keeps its scene sprite.
        /// </summary>
        private bool divisionMode = false;
        private void Awake()
        {
            SetDivisionMode(sushiDragCreator.DivisionMode);
        }

        public void ToggleDivisionMode()
        {
            SetDivisionMode(!divisionMode);
        }

        public void SetDivisionMode(bool divisionMode)
        {
            if (this.divisionMode != divisionMode)
            {
                this.divisionMode = divisionMode;
                iconRenderer.sprite = (divisionMode ? divisionIcon : multiplicationIcon);
                sushiDragCreator.DivisionMode = divisionMode;
                sushiDragCreator.ResetCreator();

                // Completes any gear spin still running before starting a new 0.5 s half-turn,
                // whose completion snaps the gear back to identity rotation.
                gear.transform.DOComplete();
                gear.transform.DOLocalRotate(new Vector3(0, 0, 180f), 0.5f).OnComplete(() => { gear.transform.localRotation = Quaternion.identity; });
            }
        }
    }
}
