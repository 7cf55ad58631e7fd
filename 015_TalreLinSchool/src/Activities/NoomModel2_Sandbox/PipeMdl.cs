/*
 * Pipe whose created valuables carry the picture and text of an assigned item.
 */
using TalreLin.School.Core.Tools.Nums.Scripts;
using TalreLin.School.Core.Tools.Pipes;
using TalreLin.School.Core.Valuables.Scripts;
using UnityEngine;

namespace TalreLin.School.Activities.NoomModel2_Sandbox
{
	public class PipeMdl : PipeVlb
	{
		public ItemBase	m_ItemBase;
		public Renderer m_RndPicto;
		public TextMesh m_Text;

		protected override void Init ()
		{
			base.Init ();
		}

		/// <summary>
		/// When an item is assigned, every Nums the base pipe creates gets its texture and text;
		/// the result is used as Nums unchecked, so the base must return one.
		/// </summary>
		public override ValuableBase CreateT(float _count)
		{
			Nums n = base.CreateT (_count) as Nums;

			if (m_ItemBase != null) {
				n.SetTextureInNums (m_ItemBase.Tex2D, m_ItemBase.Text);
			}

			return n;
		}
	}
}
