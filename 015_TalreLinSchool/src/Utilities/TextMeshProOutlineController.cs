/*
 * Gathers the TextMeshPro components on this object and, when applyOnChilds is set, those on its
 * children, inactive ones included, then attaches an OutlineWidthDisabler to each one's
 * GameObject. SetOutlineWidth runs from Awake when onAwake is set and again, with width 0, each
 * time the G key goes down.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

namespace TalreLin.School.Utilities
{
	public class TextMeshProOutlineController : MonoBehaviour
	{
		[SerializeField] private float outlineWidth;
		[SerializeField] private bool onAwake = true;
		[SerializeField] private bool applyOnChilds = true;

		void Awake()
		{
			if (onAwake)
			{
				SetOutlineWidth(outlineWidth);
			}
		}

		private void Update()
		{
			if (Input.GetKeyDown(KeyCode.G))
			{
				SetOutlineWidth(0f);
			}  
		}
        
		public void SetOutlineWidth(float width)
		{
			outlineWidth = width;

			List<TextMeshPro> textMeshPros = gameObject.GetComponents<TextMeshPro>().ToList();
			if (applyOnChilds)
			{
				textMeshPros.AddRange(gameObject.GetComponentsInChildren<TextMeshPro>(true));
			}

			foreach (TextMeshPro textMeshPro in textMeshPros)
			{
				textMeshPro.gameObject.AddComponent<OutlineWidthDisabler>();
			}
		}
	}
}
