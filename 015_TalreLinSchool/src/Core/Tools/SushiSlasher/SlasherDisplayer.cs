/*
 * A sushi displayer that resizes its box collider to the displayed grid and hands any drag started
 * on its touchable to the slasher through Eject.
 */
using UnityEngine;
using TalreLin.School.Core.Tools.SushiSlasher;
using TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Displayer;
using UnityEngine.UI;

namespace TalreLin.School.Core.Tools.SushiSlasher
{
    public class SlasherDisplayer : SushiDisplayersHandler
    {
        [SerializeField]
        BoxCollider collider;
        [SerializeField]
        SushiSlasher slasher;
        [SerializeField]
        Touchable touchable;
        
        private void Awake()
        {
            touchable.m_DraggedStartTch += DragStart;
        }

		private void DragStart(Touchable _touchable)
		{
			slasher.Eject(_touchable);
		}
		public override void SetValue(int _multiplier, int _multiplicand)
		{
			base.SetValue(_multiplier, _multiplicand);
            // Example: multiplier 3 and multiplicand 4 give a 4×3 collider centred at (1.5, 1.5,
            // 0), so it spans x from -0.5 to 3.5 and y from 0 to 3.
            collider.size = new Vector3(_multiplicand, _multiplier, 1);
            collider.center = new Vector3(_multiplicand * .5f - 0.5f, _multiplier * .5f, 0);
		}

    }
}
