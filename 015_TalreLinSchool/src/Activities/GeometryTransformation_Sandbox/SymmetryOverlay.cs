/*
 * Each frame, shows the grid that matches the current pen and the axis overlay that matches the
 * current symmetry type, by polling the static selections. At most one grid and one axis object
 * are active at a time.
 */
using UnityEngine;

namespace TalreLin.School.Activities.GeometryTransformation_Sandbox
{
	public class SymmetryOverlay : MonoBehaviour
	{
		[SerializeField] private MeshRenderer m_Grid0;
		[SerializeField] private MeshRenderer m_Grid1;

		[SerializeField] private MeshRenderer m_Axe0;
		[SerializeField] private MeshRenderer m_Axe1;
		[SerializeField] private MeshRenderer m_Axe2;
		[SerializeField] private MeshRenderer m_Axe3;
		[SerializeField] private MeshRenderer m_Axe4;
		[SerializeField] private MeshRenderer m_Axe5;
		[SerializeField] private MeshRenderer m_Axe6;

		// Use this for initialization
		void Start()
		{

		}

		// Update is called once per frame
		void Update()
		{
			// Pen 0 (32-pixel blocks) shows the first grid and pen 1 (8-pixel blocks) shows the
			// second. Any other pen shows no grid.
			m_Grid0.gameObject.SetActive(SymmetryPen.m_CurrentPen == 0);
			m_Grid1.gameObject.SetActive(SymmetryPen.m_CurrentPen == 1);

			// Each type has its own overlay; Nothing shows none.
			m_Axe0.gameObject.SetActive(SymmetryType.m_CurrentType == SymmetryType.Type.Center);
			m_Axe1.gameObject.SetActive(SymmetryType.m_CurrentType == SymmetryType.Type.Vertical);
			m_Axe2.gameObject.SetActive(SymmetryType.m_CurrentType == SymmetryType.Type.Horizontal);
			m_Axe3.gameObject.SetActive(SymmetryType.m_CurrentType == SymmetryType.Type.BothVH);
			m_Axe4.gameObject.SetActive(SymmetryType.m_CurrentType == SymmetryType.Type.Rotation6);
			m_Axe5.gameObject.SetActive(SymmetryType.m_CurrentType == SymmetryType.Type.Rotation12);
			m_Axe6.gameObject.SetActive(SymmetryType.m_CurrentType == SymmetryType.Type.SquarePaving);
        }
	}
}
