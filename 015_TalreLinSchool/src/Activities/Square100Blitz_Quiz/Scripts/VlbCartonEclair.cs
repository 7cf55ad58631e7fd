using UnityEngine;
using TalreLin.School.Core.Valuables.Scripts;
using Zenject;

namespace TalreLin.School.Activities.Square100Blitz_Quiz.Scripts
{
	/// <summary>
	/// Valuable que contiens un indexeur affiche une valeur. pour avoir plus de détails, regarder le script des prefabs de vlb to use.
	/// </summary>
	public class VlbCartonEclair : Valuable
	{
		/// <summary>
		/// Prefab of teh Box with display for sum values
		/// </summary>
		[SerializeField]
		private CartonCompteur m_CtCmpt;

		/// <summary>
		/// Instance carton Compteur
		/// </summary>
		private CartonCompteur m_CtCmptInstance;

		/// <summary>
		/// Call on computed vlb
		/// </summary>
		/// <param name="_Value">valeurs du vlb</param>
		protected override void Compute(float _Value)
		{
			//On supprime l'ensemble des fils
			Clear();

			//Affectation de la valeur
			m_Value = _Value;

			//On créé l'objet tempon qui regroupe l'ensemble.
			GameObject tGameTempon = new GameObject(m_Value.ToString());
			// Each value gets its own holder object named after the value, registered in m_LChild
			// so Clear() removes it on the next Compute.
			tGameTempon.transform.parent = this.transform;
			tGameTempon.transform.localPosition = Vector3.zero;
			tGameTempon.transform.localScale = Vector3.one;

			//Création de la box

			m_CtCmptInstance = instantiator.InstantiatePrefabForComponent<CartonCompteur>(m_CtCmpt);
			m_CtCmptInstance.m_IsOpen = true;
			// The counter takes an integer, so a fractional value is rounded, with 2.5 becoming 2.
			m_CtCmptInstance.SetValue(Mathf.RoundToInt(_Value));
			m_CtCmptInstance.transform.parent = tGameTempon.transform;
			m_CtCmptInstance.transform.localPosition = Vector3.zero;
			m_CtCmptInstance.transform.localScale = Vector3.one;

			// Listeners are called only after the child list holds the new holder.
			m_LChild.Add(tGameTempon);

			//Evenement
			if (m_OnComputedLGO != null)
				m_OnComputedLGO(m_LChild);

			if (m_OnComputed != null)
				m_OnComputed();
		}

		/// <summary>
		/// Pour changer l'ecart entre les cartons
		/// </summary>
		/// <param name="_gap">valeur par defaut 0.65f</param>
		public void ChangeGapBetweencards(float _gap)
		{
			// This uses the counter made by the last Compute and needs Compute to have run first.
			m_CtCmptInstance.ChangeGapBetweencards(_gap);
		}
	}
}
