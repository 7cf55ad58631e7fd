/*
 * Styles a number label. Refresh pushes the serialized colors and outline width onto the
 * TextMeshPro text and the background material, and it runs at Start and after every Configure.
 * Configure and GetConfig pass those four style values through a CentiNumConfig, so a style read
 * from one label can be applied to another. CanConfig tells callers which config type this label
 * accepts.
 */
using TalreLin.Slate;
using TalreLin.School.Utilities;
using TMPro;
using UnityEngine;


namespace TalreLin.School.Core.Tools.Centinette
{
	public class CentiNum : MonoBehaviour, IConfigurable
	{
		[SerializeField] private Renderer m_RndBack;
		[SerializeField] private SpriteRenderer m_RndBack2;
		[SerializeField] private TextMeshPro textMesh;
		[SerializeField] private Color m_BGCol = Color.white;
		[SerializeField] private Color m_OutlineCol = Color.white;
		[SerializeField] private Color m_FontlCol = Color.white;
		[SerializeField] private float m_OutlineWidth = 1f;

		void Start () 
		{
			Refresh();
		}

		public void SetText(string _txt)
		{
			// The report message names the object and its parent, so a missing text component can
			// be found in the hierarchy.
			BugFix.ReportIf(textMesh == null, $"CentiNum.SetText null textMeshPro component. GameObjectName:{gameObject.name}  parentName:{transform.parent.name}  _txt:{_txt}");
			textMesh.text = _txt;
		}

		public void ShowBackground(bool _b)
		{
			if (this.m_RndBack2 != null)
				m_RndBack2.enabled = _b;
		}

		public void Refresh()
		{
			textMesh.outlineColor = m_OutlineCol;
			textMesh.outlineWidth = m_OutlineWidth;
			textMesh.color = m_FontlCol;
			m_RndBack.GetMat().color = m_BGCol;
		}

		public bool CanConfig(IConfig _conf)
		{
			return _conf is CentiNumConfig;
		}

		public void Configure(IConfig _config)
		{
			// Expects a config that passed CanConfig; Name is not copied.
			CentiNumConfig config = _config as CentiNumConfig;
			m_BGCol = config.BGCol;
			m_FontlCol = config.FontCol;
			m_OutlineCol = config.OutlineCol;
			m_OutlineWidth = config.OutlineWidth;

			Refresh();
		}

		public IConfig GetConfig()
		{
			return new CentiNumConfig
			{
				BGCol = this.m_BGCol,
				OutlineCol = this.m_OutlineCol,
				OutlineWidth = this.m_OutlineWidth,
				FontCol = this.m_FontlCol
			};
		}
	}


	public class CentiNumConfig : IConfig
	{
		public string Name { get; set; }
		public Color FontCol { get; set; }
		public Color OutlineCol { get; set; }
		public float OutlineWidth { get; set; }
		public Color BGCol { get; set; }

		public CentiNumConfig()
		{
			Name = "";
			FontCol = Color.white;
			OutlineCol = Color.black;
			OutlineWidth = 0f;
			BGCol = Color.black;
		}
	}
}
