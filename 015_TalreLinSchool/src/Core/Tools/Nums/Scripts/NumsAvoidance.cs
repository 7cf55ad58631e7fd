/*
 * While its trigger overlaps another Nums rod, nudges this rod away from it on every physics step,
 * either smoothly or in grid steps.
 */
using TalreLin.School.Core;
using UnityEngine;

namespace TalreLin.School.Core.Tools.Nums.Scripts
{
	public class NumsAvoidance : MonoBehaviour
	{
		public bool m_IsKinematic;
		public Vector3 m_Grid = Vector3.zero;
		private void Awake()
		{
		}

		private void Update()
		{
		}

		private void OnTriggerStay(Collider _col)
		{
			if (!enabled) { return; }
			// Both objects must be unparented or under a Nums-tagged parent, the other must be on
			// the Nums layer, this one not kinematic, and the other's Touchable root must have an
			// enabled NumsAvoidance and not be dragged.
			if (transform.parent == null || transform.parent.tag == "Nums")
			{
				if (_col.transform.parent == null || _col.transform.parent.tag == "Nums")
				{
					if (_col.gameObject.layer == LayerMask.NameToLayer("Nums"))
					{
						if (!m_IsKinematic)
						{
							var t = _col.gameObject.GetComponentRecu<Touchable>();
							NumsAvoidance numsAvoidance = null;
							if (t != null)
							{
                                numsAvoidance = t.GetRoot().GetComponentRecu<NumsAvoidance>();
							}

							if (numsAvoidance != null && numsAvoidance.enabled)
							{
								if (t != null)
								{
									if (!t.IsDraged)
									{
										// Points away from the other object, adds ±0.5 jitter on x
										// and y, flattens z, normalises, then scales to 10 units
										// per second.
										Vector3 diff = transform.position - _col.transform.position;
										diff.x += Random.Range(-0.5f, 0.5f);
										diff.y += Random.Range(-0.5f, 0.5f);
										diff.z = 0;
										diff = diff.normalized;
										diff = diff * Time.deltaTime * 10;
										// A non-zero grid replaces that component with a fixed
										// step in the push direction; Mathf.Sign of 0 is 1, so a
										// grid z always steps toward +z.
										if (m_Grid.x != 0)
										{
											diff.x = m_Grid.x * Mathf.Sign(diff.x);
										}
										if (m_Grid.y != 0)
										{
											diff.y = m_Grid.y * Mathf.Sign(diff.y);
										}
										if (m_Grid.z != 0)
										{
											diff.z = m_Grid.z * Mathf.Sign(diff.z);
										}
										transform.position += diff;
									}
								}
							}
						}
					}
				}
			}
		}
	}
}
