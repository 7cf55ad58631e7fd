/*
 * Groups the scene references of one bond arrangement; NbrBondSbx2.SelectLayout copies every field
 * into its own and activates only this object.
 */
using UnityEngine;

namespace TalreLin.School.Activities.NumberBond2_Sandbox.Scripts
{
	public class BondLayout : MonoBehaviour
	{
		public Renderer m_Line;

		public BondDsp m_TextLeft;
		public BondDsp m_TextRight;
		public BondDsp m_TextMain;

		public GameObject m_Chevron;

		public Renderer m_Link1, m_Link2, m_Link3;

		public bool m_LayoutVertical = true;
	}
}
