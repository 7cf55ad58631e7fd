/*
 * Keeps a row of floating text labels in step with the fence values shown in the scene: one term
 * label per value, plus a sign label between each pair of neighbouring terms. AddTerm registers a
 * label and subscribes to that fence's merge events. LateUpdate then re-sorts the terms left to
 * right, moves each label to its fence, and rebinds each sign to the term on its right. During a
 * merge, the absorbed term and its sign are removed, and the surviving term shows the combined
 * text until the merge completes. Terms far enough apart are shown as separate expressions.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TalreLin.School.Core.Tools.Nums.NoomFence {
	public class NoomFenceExpressionManager : MonoBehaviour {
		[SerializeField] NoomFenceExpressionTextLabel noomFenceExpressionTextLabelPrefab;
		[Header("how far apart two terms need to be to be considersed a separate expression")]
		public float expressionsSeparationDistance = 7f;

		/// <summary>
		/// Every frame these are re-sorted by their fence's x position, which is the order the
		/// signs are paired with.
		/// </summary>
		private List<NoomFenceExpressionTextLabel> terms = new List<NoomFenceExpressionTextLabel>();
		/// <summary>
		/// Kept at one fewer than terms: signs[i - 1] sits between terms[i - 1] and terms[i].
		/// </summary>
		private List<NoomFenceExpressionTextLabel> signs = new List<NoomFenceExpressionTextLabel>();
		private List<NoomFenceMergeable> termNoomFenceMergeables = new List<NoomFenceMergeable>();

		/// <summary>
		/// A sign is only created from the second term on, so three terms get two signs.
		/// </summary>
		public void AddTerm(NoomFenceExpressionTextLabel newTerm) {
			terms.Add(newTerm);

			newTerm.transform.SetParent(this.transform);
			newTerm.transform.localPosition = Vector3.zero;
			newTerm.transform.localScale = Vector3.one;
			newTerm.UpdateTextFromValuable();

			NoomFenceMergeable nfm = newTerm.Valuable.gameObject.GetComponentRecu<NoomFenceMergeable>();
			nfm.mergeStarts += HandleStartMerge;
			nfm.mergeComplete += HandleMergeComplete;
			termNoomFenceMergeables.Add(nfm);

			if (terms.Count > 1) {
				CreateSignForTerm(newTerm);
			}

			UpdateTermsAndSignsPosition();
		}

		public void DestroyExpressionLabelForObject(GameObject objectToDestroy) {
			// SingleOrDefault throws if more than one label is bound to the same object, so each
			// object may have at most one term and one sign.
			NoomFenceExpressionTextLabel term = terms.SingleOrDefault(x => x.Valuable.gameObject == objectToDestroy.gameObject);
			NoomFenceExpressionTextLabel sign = signs.SingleOrDefault(x => x.Valuable.gameObject == objectToDestroy.gameObject);

			if (term) {
				RemoveTermAndSign(term, sign);
			}
		}

		public bool HasTermForValuable(Valuables.Scripts.ValuableBase valuable) {
			return terms.Any(x => x.Valuable == valuable);
		}

		/// <summary>
		/// Fires when one fence starts absorbing another. If the absorbed fence has a sign label,
		/// its text joins the two terms. Otherwise a negative term joins with no sign and a
		/// non-negative one with "+". Example: "3" absorbing a term "2" whose sign reads "+" shows
		/// "3+2" until HandleMergeComplete.
		/// </summary>
		private void HandleStartMerge(NoomFenceMergeable targetFence, NoomFenceMergeable megedInFence) {
			NoomFenceExpressionTextLabel thisTerm = terms.SingleOrDefault(x => x.Valuable.gameObject == targetFence.gameObject);
			NoomFenceExpressionTextLabel mergedInTerm = terms.SingleOrDefault(x => x.Valuable.gameObject == megedInFence.gameObject);

			NoomFenceExpressionTextLabel thisSign = signs.SingleOrDefault(x => x.Valuable.gameObject == targetFence.gameObject);
			NoomFenceExpressionTextLabel signForMergedInFence = signs.SingleOrDefault(x => x.Valuable.gameObject == megedInFence.gameObject);

			if (mergedInTerm != null) {
				string sign = "+";

				if (signForMergedInFence != null) {
					sign = signForMergedInFence.GetRichTextValue();
				} else if (mergedInTerm.Valuable.Value < 0f) {
					sign = "";
				}

				RemoveTermAndSign(mergedInTerm, signForMergedInFence);
				// Stops the value-change handler so the joined text is not overwritten while the
				// merge runs.
				thisTerm.StopAutoUpdateWhenValueChanges();
				thisTerm.OverrideValueDuringOperation(thisTerm.GetRichTextValue() + sign + mergedInTerm.GetRichTextValue());
			}
		}

		private void RemoveTermAndSign(NoomFenceExpressionTextLabel termToRemove, NoomFenceExpressionTextLabel signToRemove) {
			NoomFenceMergeable nfm = termToRemove.Valuable.gameObject.GetComponentRecu<NoomFenceMergeable>();
			if (nfm != null) {
				nfm.mergeStarts -= HandleStartMerge;
				nfm.mergeComplete -= HandleMergeComplete;
			}

			// Removes the value-change handler before the label is destroyed.
			termToRemove.StopAutoUpdateWhenValueChanges();

			terms.Remove(termToRemove);
			Destroy(termToRemove.gameObject);

			if (signToRemove != null) {
				signs.Remove(signToRemove);
				Destroy(signToRemove.gameObject);
			}

			RemoveExcessSigns();
		}

		/// <summary>
		/// Removes signs from the front until signs.Count equals terms.Count - 1. Example: one term
		/// and two signs gives numToRemove = 2 - 0 = 2. If there are too few signs, numToRemove is
		/// zero or negative and nothing happens.
		/// </summary>
		private void RemoveExcessSigns() {
			// if there's two signs with only one term, there's an extra sign. #TooManySigns
			if (terms.Count > 0 && signs.Count + 1 != terms.Count) {
				int numToRemove = signs.Count - (terms.Count - 1);

				for (int i = 0; i < numToRemove; i++) {
					NoomFenceExpressionTextLabel toRemove = signs[0];
					signs.Remove(toRemove);
					Destroy(toRemove.gameObject);
				}
			}
		}

		private void HandleMergeComplete(NoomFenceMergeable targetFence) {
			NoomFenceExpressionTextLabel thisTerm = terms.SingleOrDefault(x => x.Valuable.gameObject == targetFence.gameObject);

			// Turns the value-driven text back on and refreshes it once, since the value may have
			// changed while the text was frozen.
			thisTerm.AutoUpdateWhenValueChanges();
			thisTerm.UpdateTextFromValuable();
		}

		private void CreateSignForTerm(NoomFenceExpressionTextLabel newTerm) {
			NoomFenceExpressionTextLabel newLabel = Instantiate(noomFenceExpressionTextLabelPrefab);
			signs.Add(newLabel);

			newLabel.gameObject.name = "signLabel";
			newLabel.transform.SetParent(this.transform);
			newLabel.transform.localPosition = Vector3.zero;
			newLabel.transform.localScale = Vector3.one;

			// The binding is temporary; UpdateTermsAndSignsPosition rebinds every sign to its
			// current right-hand term each frame.
			newLabel.Valuable = newTerm.Valuable;
			newLabel.UpdateSignFromValuable();
		}

		void FollowNoomFencePosition(NoomFenceExpressionTextLabel term) {
			term.FollowNoomFencePosition();
		}

		/// <summary>
		/// LateUpdate runs after every Update, so labels follow fences that moved this frame.
		/// </summary>
		void LateUpdate() {
			UpdateTermsAndSignsPosition();
		}

		/// <summary>
		/// Unity reports destroyed objects as == null, so labels whose fence is gone are dropped.
		/// The loops run backwards so removals don't skip entries.
		/// </summary>
		private void CleanUpLabelsForDestroyedValuables() {
			for (int i = terms.Count - 1; i >= 0; i--) {
				if (terms[i].Valuable == null) {
					NoomFenceExpressionTextLabel toRemove = terms[i];
					terms.Remove(toRemove);
					Destroy(toRemove.gameObject);
				}
			}

			for (int i = signs.Count - 1; i >= 0; i--) {
				if (signs[i].Valuable == null) {
					NoomFenceExpressionTextLabel toRemove = signs[i];
					signs.Remove(toRemove);
					Destroy(toRemove.gameObject);
				}
			}
		}

		private void UpdateTermsAndSignsPosition() {
			CleanUpLabelsForDestroyedValuables();
			terms = terms.OrderBy(x => x.Valuable.transform.position.x).ToList();

			foreach (NoomFenceExpressionTextLabel term in terms) {
				FollowNoomFencePosition(term);
			}

			int numTerms = terms.Count;
			if (numTerms < 1) {
				return; // early out :)
			}

			// the first term always shows its negative sign, the other terms only when they are separate
			terms[0].ShowNegativeSign = true;
			// Each sign is placed halfway between its two terms. When the gap reaches
			// expressionsSeparationDistance, the sign is hidden and the right term carries its own
			// minus sign.
			for (int i = 1; i < numTerms; i++) {
				signs[i - 1].Valuable = terms[i].Valuable;
				signs[i - 1].UpdateSignFromValuable();

				float distBtwnTerms = terms[i].transform.position.x - terms[i - 1].transform.position.x;
				float signX = terms[i - 1].transform.position.x + (distBtwnTerms / 2f);

				signs[i - 1].transform.SetX(signX); // we can just, use the terms[i - 1] position because they're just the diff between two terms

				bool termsAreSeparate = GapBetweenTerms(terms[i], terms[i - 1]) >= expressionsSeparationDistance;
				signs[i - 1].gameObject.SetActive(!termsAreSeparate);
				terms[i].ShowNegativeSign = termsAreSeparate;
			}
		}

		/// <summary>
		/// Estimates each fence's half-width as floor((|value| - 1) / 10 / 2) + 0.5. Example: a
		/// value-5 fence at x = 0 has its front edge at 0.5, and a value-5 fence at x = 8 has its
		/// back edge at 7.5. The gap is 7, so at the default distance of 7 the two count as
		/// separate.
		/// </summary>
		private float GapBetweenTerms(NoomFenceExpressionTextLabel rightTerm, NoomFenceExpressionTextLabel leftTerm) {
			float rightTermBackEdge = rightTerm.transform.position.x - Mathf.Floor(((Mathf.Abs(rightTerm.Valuable.Value) - 1) / 10f) / 2) - 0.5f;
			float leftTermFrontEdge = leftTerm.transform.position.x + Mathf.Floor(((Mathf.Abs(leftTerm.Valuable.Value) - 1) / 10f) / 2) + 0.5f;
			return rightTermBackEdge - leftTermFrontEdge;
		}
	}
}
