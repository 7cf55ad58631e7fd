/*
 * Pushes a bracket's root away from overlapping number blocks. This happens only while neither
 * bracket arrow is dragged, the block itself is not dragged, and the block's root has an enabled
 * NumsAvoidance.
 */
using UnityEngine;

using TalreLin.School.Core.Tools.Nums.Scripts;

namespace TalreLin.School.Activities.NoomModel2_Sandbox.bracket
{
	public class BracketNoomAvoider : MonoBehaviour
	{
		#region Attributes
		[SerializeField] private Transform rootTransform;
		[SerializeField] private Dragable leftArrowDragable;
		[SerializeField] private Dragable rightArrowDragable;
		#endregion

		#region MonoBehaviour API
		private void OnTriggerStay(Collider ovarlappingCollider)
		{
			// Ignoring collider when dragging this bracket
			if (leftArrowDragable.IsDraged || rightArrowDragable.IsDraged)
			{
				return;
			}

			if (enabled)
			{
				// Only colliders on the Nums layer are considered, and only those with no parent
				// or a parent tagged Nums.
				if ((ovarlappingCollider.transform.parent == null) || (ovarlappingCollider.transform.parent.tag == "Nums"))
				{
					if (ovarlappingCollider.gameObject.layer == LayerMask.NameToLayer("Nums"))
					{
						var tchNum = ovarlappingCollider.gameObject.GetComponentRecu<Touchable>();

						NumsAvoidance avoidanceNum = null;
						if (tchNum != null)
						{
							avoidanceNum = tchNum.GetRoot().GetComponentRecu<NumsAvoidance>();
						}

						if (avoidanceNum != null && avoidanceNum.enabled && tchNum != null && !tchNum.IsDraged)
						{
							// Points from the block to the bracket, jittered by up to half a unit
							// per axis so that equal positions still separate. Each x and y is
							// then replaced by its sign, so every frame moves the root exactly one
							// unit on both axes.
							Vector3 diff = transform.position - ovarlappingCollider.transform.position;
							diff.x += Random.Range(-0.5f, 0.5f);
							diff.y += Random.Range(-0.5f, 0.5f);
							diff.z = 0f;
							diff = diff.normalized;
							diff = diff * Time.deltaTime * 10f;
							diff.x = 1f * Mathf.Sign(diff.x);
							diff.y = 1f * Mathf.Sign(diff.y);

							rootTransform.position += diff;
						}
					}
				}
			}
		}
		#endregion
	}
}
