/*
 * Unity component holding the scene's sushi in a settable list and returning that same list, not a
 * copy, as the model's sushi sequence.
 */
using TalreLin.School.Core.Tools.Nums.Sushi.Scripts;
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.School.Activities.Sushi_Sandbox {
	public class SushiSandboxModel : MonoBehaviour, ISushiModel {
		public List<Core.Tools.Nums.Sushi.Scripts.Sushi> SushisInScene { get; set; } = new List<Core.Tools.Nums.Sushi.Scripts.Sushi>();

		public IEnumerable<Core.Tools.Nums.Sushi.Scripts.Sushi> GetSushis() {
			return SushisInScene;
		}
	}
}
