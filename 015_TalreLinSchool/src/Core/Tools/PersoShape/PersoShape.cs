/*
 * Models one character made of a sprite plus arm, face and ribbon attachments. Each of the three
 * modes pairs a sprite with a skeleton object. Its children BrasGauche, BrasDroit, Face and Ruban
 * give the transforms copied onto the attachment roots, and then the collider is refit to m_Fond's
 * render bounds. Configure applies a PersoShapeConfig, and GetConfig reads the current state back
 * into one.
 */
using UnityEngine;
using Zenject;
using VALROVIA.Core;
using TalreLin.School.Core;
using TalreLin;

namespace TalreLin.School.Core.Tools.PersoShape
{
	public class PersoShapeBase : MonoBehaviour, IConfigurable
	{
		public				Sprite				m_SpriteNormal;

		public				Sprite				m_SpriteHaut;

		public				Sprite				m_Sprite3D;

		public				SpriteRenderer		m_Spr;

		public				GameObject 			m_RootBrasL;

		public				GameObject 			m_RootBrasR;

		public				GameObject 			m_RootFace;

		public				GameObject 			m_RootRuban;

		public				GameObject 			m_SkelNormal;

		public				GameObject 			m_SkelHaut;

		public				GameObject 			m_Skel3D;

		public				Animator			m_Anim;

		public				BoxCollider			m_BoxCollider;

		public				GameObject 			m_Bras;

		public				GameObject 			m_Face;

		public				GameObject 			m_Ruban;

		public				GameObject 			m_Fond;

		public				string 				m_ShapeName = "";

		private				string 				m_CurrentMode = PersoShapeConfig.NORMAL;

		public				Color				m_Col = Color.white;

		/// <summary>
		/// The first argument is the destination.
		/// </summary>
		private void CopyTransform(GameObject _to, GameObject _from)
		{
			_to.transform.localPosition 	= _from.transform.localPosition;
			_to.transform.localRotation 	= _from.transform.localRotation;
			_to.transform.localScale 		= _from.transform.localScale;
		}

		public void ComputeSkel(GameObject _skel)
		{
			// These copy transforms from the skeleton onto the roots; CopyToSkel copies the other
			// way. Each child must exist under the skeleton, or Find returns null.
			CopyTransform(m_RootBrasL,_skel.transform.Find("BrasGauche").gameObject);
			CopyTransform(m_RootBrasR,_skel.transform.Find("BrasDroit").gameObject);
			CopyTransform(m_RootFace,_skel.transform.Find("Face").gameObject);
			CopyTransform(m_RootRuban,_skel.transform.Find("Ruban").gameObject);
		}

		public void CopyToSkel(GameObject _skel)
		{
			CopyTransform(_skel.transform.Find("BrasGauche").gameObject,m_RootBrasL);
			CopyTransform(_skel.transform.Find("BrasDroit").gameObject,m_RootBrasR);
			CopyTransform(_skel.transform.Find("Face").gameObject,m_RootFace);
			CopyTransform(_skel.transform.Find("Ruban").gameObject,m_RootRuban);
		}

		private void SetMode(GameObject _skel, Sprite _sprite)
		{
			m_Spr.sprite = _sprite;

			ComputeSkel(_skel);

			ComputeCollider();
		}

		public void SetMode(string _mode)
		{
			// An unknown mode string falls back to normal and is recorded as NORMAL.
			switch(_mode)
			{
				case PersoShapeConfig.NORMAL:
					SetModeNormal();
					break;
				case PersoShapeConfig.HAUT:
					SetModeHaut();
					break;
				case PersoShapeConfig.TROIS_D:
					SetMode3D();
					break;
				default:
					SetModeNormal();
					break;
			}
		}

		public void SetModeNormal()
		{
			SetMode(m_SkelNormal,m_SpriteNormal);
			m_CurrentMode = PersoShapeConfig.NORMAL;
		}

		public void SetModeHaut()
		{
			SetMode(m_SkelHaut,m_SpriteHaut);
			m_CurrentMode = PersoShapeConfig.HAUT;
		}

		public void SetMode3D()
		{
			SetMode(m_Skel3D,m_Sprite3D);
			m_CurrentMode = PersoShapeConfig.TROIS_D;
		}

		public void SetColor(Color _col)
		{
			m_Col = _col;
			m_Spr.color = _col;
		}

		private void ComputeCollider()
		{
			// Step 1 Box
			Bounds bdsRnd = m_Fond.BoundsRender();

			// Step 2 divide by parent scale
			Vector3 size = bdsRnd.size;
			// BoxCollider size is in local units, so the world bounds are divided by the lossy
			// scale. For example, 2 world units under a lossy scale of 0.5 gives a size of 4.
			size.x /= transform.lossyScale.x;
			size.y /= transform.lossyScale.y;
			size.z /= transform.lossyScale.z;

			m_BoxCollider.size = size;

			// Step 3, check center offset

			Vector3 center = transform.InverseTransformPoint(bdsRnd.center);
			m_BoxCollider.center =  center;
		}

		#region IConfigurable implementation

		public bool CanConfig (IConfig _conf)
		{
			return _conf is PersoShapeConfig;
		}

		public void Configure (IConfig _config)
		{
				PersoShapeConfig psc = _config as PersoShapeConfig;

				m_Bras.SetActive(psc.Bras);
				m_Face.SetActive(psc.Face);
				m_Ruban.SetActive(psc.Ruban);

				SetMode(psc.Mode);

				SetColor(psc.Col);

			// The GameObject is renamed to the config Name, which PersoLab compares to decide
			// between a rebuild and a reconfigure.
			name = psc.Name;
		}

		public IConfig GetConfig ()
		{
			return new PersoShapeConfig()
			{
				Name 		= m_SpriteNormal.name,
				Bras 		= m_Bras.activeInHierarchy,
				Face 		= m_Face.activeInHierarchy,
				Ruban 		= m_Ruban.activeInHierarchy,
				Mode 		= m_CurrentMode,
				Col 		= m_Col
			};
		}
		#endregion
	}

	public class PersoShapeConfig : global::IConfig
	{
		/// <summary>
		/// These mode strings are the cases SetMode matches, and PersoTags checks HAUT for its leg
		/// tag.
		/// </summary>
		public const string NORMAL 		= "normal";

		public const string HAUT 		= "haut";

		public const string TROIS_D 	= "3D";

		public string 	Name		{get;set;}
		public bool		Bras 		{get;set;}
		public bool 	Face 		{get;set;}
		public bool		Ruban 		{get;set;}

		public string	Mode 		{get;set;}

		public Color 	Col 		{get;set;}
	}
}
