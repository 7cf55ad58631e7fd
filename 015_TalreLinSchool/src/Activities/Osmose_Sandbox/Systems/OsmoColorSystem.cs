/*
 * Colors digit labels and atoms by the signed position of their digit, driven by add/remove events
 * from the number, digit and atom entity models. Nonnegative positions take a color from
 * integerColors and negative ones from decimalColors. When a number is added, the system
 * subscribes to its value changes. On each change it recolors every digit label and the atoms
 * under that digit's Atoms transform. An atom added on its own finds its digit by walking up the
 * transform hierarchy.
 */
using System.Collections.Generic;
using TalreLin.Entities;
using TalreLin.Entities.Attributes;
using TalreLin.School.Activities.Osmose_Sandbox.Entities;
using TalreLin.School.Utilities;
using UnityEngine;
using VALROVIA.Core.Math;

namespace TalreLin.School.Activities.Osmose_Sandbox.Systems {
	public class OsmoColorSystem : EntitySystem {

		[Enject]
		EntityModel<OsmoAtom> atoms;

		[Enject]
		EntityModel<OsmoDigit> digits;

		[Enject]
		EntityModel<OsmoNumber> numbers;

		[SerializeField]
		private List<Color> integerColors;

		[SerializeField]
		private List<Color> decimalColors;


		public override void Start() {
			base.Start();

			numbers.OnEntityAdded 		+= OnNumberAdded;
			numbers.OnEntityRemoved 	+= OnNumberRemoved;

			digits.OnEntityAdded 		+= OnDigitAdded;
			digits.OnEntityRemoved 		+= OnDigitRemoved;

			atoms.OnEntityAdded 		+= OnAtomAdded;
			atoms.OnEntityRemoved 		+= OnAtomRemoved;
		}


		private void OnDigitAdded(OsmoDigit d) {
			d.SetTextColor(GetColor(d.Digit));
		}


		private void OnDigitRemoved(OsmoDigit d) {
		}


		private void OnNumberAdded(OsmoNumber n) {
			// Unsubscribed in OnNumberRemoved, so removed numbers stop being recolored.
			n.ValueChange += OnNumberValueChanged;

			n.Digits.ForEach(d => {
				d.SetTextColor(GetColor(d.Digit));
			});
		}


		private void OnNumberRemoved(OsmoNumber n) {
			n.ValueChange -= OnNumberValueChanged;
		}


		private void OnNumberValueChanged(OsmoNumber n) {
			foreach(OsmoDigit digit in n.Digits) {
				// color digit
				digit.SetTextColor(GetColor(digit.Digit));

				// color digit atoms
				foreach(Transform atom in digit.Atoms.transform) {
					// Only direct children of the Atoms transform are visited, and each takes its
					// digit's color.
					atom.GetComponent<OsmoAtom>().SetColor(GetColor(digit));
				}
			}
		}


		private void OnAtomAdded(OsmoAtom atom) {
			OsmoDigit digit = GetDigit(atom);

			// Atoms with no OsmoDigit ancestor keep their current color.
			if(digit) {
				atom.SetColor(GetColor(digit.Digit));
			}
		}


		private void OnAtomRemoved(OsmoAtom atom) {
		}


		/// <summary>
		/// Nonnegative positions index integerColors, clamped to the last entry, so with three
		/// colors positions 2 and 5 both give integerColors[2]. Negative positions shift by one, so
		/// -1 gives decimalColors[0] and -2 gives decimalColors[1]. Each list needs at least one
		/// color for its side.
		/// </summary>
		public Color GetColor(int digit) {
			if (digit >= 0) {
				int i = Mathf.Clamp(digit, 0, integerColors.Count - 1);

				return integerColors[i];
			} else {
				int i = Mathf.Clamp(System.Math.Abs(digit) - 1, 0, decimalColors.Count - 1);

				return decimalColors[i];
			}
		}


		public Color GetColor(OsmoDigit digit) {
			return GetColor(digit.Digit);
		}


		/// <summary>
		/// The search starts at the atom's parent, not the atom itself, and returns null when no
		/// ancestor carries an OsmoDigit.
		/// </summary>
		private OsmoDigit GetDigit(OsmoAtom atom) {
			Transform parent = atom.transform.parent;

			while(parent && parent.GetComponent<OsmoDigit>() == null) {
				parent = parent.transform.parent;
			}

			if(!parent) {
				return null;
			}
			return parent.GetComponent<OsmoDigit>();
		}
	}
}
