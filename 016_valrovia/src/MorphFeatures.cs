/*
 * Listens for recognitions from the OCR_NbrReco finder, passes each model, its bounds and
 * m_Duration to an NbrMorphMgr, advances that morph every frame in Update, and draws the morphed
 * strokes as thick lines in OnGUI.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(OCR_NbrReco))]
public class MorphFeatures : MonoBehaviour
{
	private NbrMorphMgr morph;
	private bool m_Display;

	public float m_Duration = 1f;

	public Color m_Color = Color.white;
	public Color m_FinishedColor = Color.white;

	[SerializeField]
	private OCR_NbrReco m_Finder;

	void Start()
	{
		morph = new NbrMorphMgr();
		m_Finder.OnFoundEvent += new OCR_NbrReco.OnFoundEventType(StartMorph);
		useGUILayout = false;
	}

	void Update()
	{
		morph.ManualUpdate();
	}

	public void StartMorph(NbrRecoOneModel _model, Rect _bounds)
	{
		m_Display = true;
		morph.StartMorph(_model, _bounds, m_Duration);
	}

	void EndMorph()
	{
		m_Display = false;
	}

	void OnGUI()
	{
		if (m_Display) {
			for (int i = 0; i < morph.MorphedFeatures.Count; i++) {
				List<NbrRecoPnt> pnt = morph.MorphedFeatures[i].m_LPnt;

				for (int j = 0; j < pnt.Count - 1; j++) {
					Vector2 p = (Vector2)pnt[j];
					Vector2 f = (Vector2)pnt[j + 1];
					// Screen.height minus y turns the points' y-up screen coordinates into the
					// GUI's y-down space.
					p.y = Screen.height - p.y;
					f.y = Screen.height - f.y;

					// Lines use m_Color while the manager reports morphing, and m_FinishedColor
					// once it has settled.
					NbrRecoGUIDraw.DrawLine(p, f, 5f, morph.IsMorphing ? m_Color : m_FinishedColor);
				}
			}
		}
	}
}
