/*
 * Builds a character from the options chosen in the UI. Each Set call edits one shared
 * PersoShapeConfig and runs UpdateConf. If the shape name is unchanged, UpdateConf reconfigures
 * the current character; otherwise it builds a new one with PersoShapeCreator under m_RootPerso
 * and adds drag and tag components. Dragging a character out hands it on through m_EvtNewPerso and
 * builds a fresh one, which pops in through the ActionMgr ticked in Update. Configure decides
 * which option buttons appear, packs them in a row, and sets which tags the character reports.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using VALROVIA.Core;
using Zenject;
using TalreLin.School.Core;

namespace TalreLin.School.Core.Tools.PersoShape
{
	public class PersoLab : MonoBehaviour, IConfigurable
	{
		[Inject]
		private 			IInstantiator instantiator;

		/// <summary>
		/// This single config is reused for every character and passed to the creator on each
		/// rebuild.
		/// </summary>
		private	readonly	PersoShapeConfig		m_CurrentConfig = new PersoShapeConfig();
		[SerializeField]
		private				PersoShapeBase			m_CurrentPerso;

		[SerializeField]
		private 			GameObject				m_RootPerso;

		[SerializeField]
		private				RendererAnchor		 m_RA;

		[SerializeField]
		private 			PersoShapeCreator		m_PsC;

		[SerializeField]
		private				GameObject				m_BTShape;

		[SerializeField]
		private				GameObject				m_BTColor;

		[SerializeField]
		private				GameObject				m_BTBras;

		[SerializeField]
		private				GameObject				m_BTJambe;

		[SerializeField]
		private				GameObject				m_BTFace;

		[SerializeField]
		private				GameObject				m_BTRuban;

		[SerializeField]
		private 			RendererAnchor			m_RAPad;

		public				EventCpt				m_EvtNewPerso;

		/// <summary>
		/// The action manager drives the pop-in animation and must be ticked every frame.
		/// </summary>
		private readonly ActionMgr m_ActMgr = new ActionMgr();



		// Use this for initialization
		void Start () 
		{
			m_ActMgr.Start();
			m_CurrentConfig.Col = Color.white;
			m_CurrentConfig.Bras = false;
			m_CurrentConfig.Face = false;
			m_CurrentConfig.Mode = PersoShapeConfig.NORMAL;
			m_CurrentConfig.Ruban = false;
			// The default name must match a prefab name in the creator's list.
			m_CurrentConfig.Name = "carre";

			UpdateConf();
		}

		void Update ()
		{
			m_ActMgr.Update();
		}


		public void SetColor(Color _col)
		{
			m_CurrentConfig.Col = _col;
			UpdateConf();
		}

		public void SetBras(bool _value)
		{
			m_CurrentConfig.Bras = _value;
			UpdateConf();
		}

		public void SetJambe(string _mode)
		{
			m_CurrentConfig.Mode = _mode;
			UpdateConf();
		}

		public void SetRuban(bool _value)
		{
			m_CurrentConfig.Ruban = _value;
			UpdateConf();
		}

		public void SetVisage(bool _value)
		{
			m_CurrentConfig.Face = _value;
			UpdateConf();
		}

		public void SetShape(string _value)
		{
			m_CurrentConfig.Name = _value;
			UpdateConf();
		}


		private void UpdateConf()
		{
			// PersoShapeBase.Configure renames its GameObject to the config Name. An equal name
			// therefore means the same prefab, which can simply be reconfigured.
			if(m_CurrentPerso == null || m_CurrentConfig.Name != m_CurrentPerso.name)
			{
					// This stays true only when there was no character before, so the pop-in
					// animation plays for a new character after a drag, not for a shape swap.
					bool hadNoPerso = true;

					if(m_CurrentPerso != null)
					{
						hadNoPerso = false;
						// Destroy takes effect at the end of the frame, so the old character is
						// detached first to leave m_RootPerso right away.
						m_CurrentPerso.transform.parent = null;
						Destroy(m_CurrentPerso.gameObject);
					}

					m_CurrentPerso = m_PsC.Create(m_CurrentConfig,false);

					
					m_CurrentPerso.transform.parent = m_RootPerso.transform;
					m_CurrentPerso.transform.localPosition = Vector3.zero;
					m_CurrentPerso.transform.localScale = Vector3.one;

					
					Touchable curTch 	= instantiator.InstantiateComponent<Dragable>(m_CurrentPerso.gameObject);
					PersoTags tags		= instantiator.InstantiateComponent<PersoTags>(m_CurrentPerso.gameObject);
					ConfigurePersoTags(tags);


					// The start of a drag releases this character from the lab through Reset.
					curTch.m_DraggedStart += Reset;
					
					m_RA.Compute();

					if(hadNoPerso)
					{
						// A new character starts at scale zero, and ActPop grows it to full size.
						m_CurrentPerso.transform.localScale = Vector3.zero;
						m_ActMgr.Add(ActPop());
					}
			}
			else
			{
				m_CurrentPerso.Configure(m_CurrentConfig);
			}
		}

		private void ConfigurePersoTags(PersoTags _pt)
		{
			_pt.m_TagShape 	= m_BTShape.activeInHierarchy;
			_pt.m_TagFace 	= m_BTFace.activeInHierarchy;
			_pt.m_TagColor 	= m_BTColor.activeInHierarchy;
			_pt.m_TagBras 	= m_BTBras.activeInHierarchy;
			_pt.m_TagJambe 	= m_BTJambe.activeInHierarchy;
			_pt.m_TagRuban 	= m_BTRuban.activeInHierarchy;
		}

		/// <summary>
		/// The visible buttons are packed left to right at x = 0, 1, 2… For example, with only
		/// color and face shown, color sits at 0 and face at 1.
		/// </summary>
		private void ComputeBtPos()
		{
			List<GameObject> lBt = new List<GameObject>();
			if(m_BTShape.activeInHierarchy)
				lBt.Add(m_BTShape);
			if(m_BTColor.activeInHierarchy)
				lBt.Add(m_BTColor);
			if(m_BTFace.activeInHierarchy)
				lBt.Add(m_BTFace);
			if(m_BTRuban.activeInHierarchy)
				lBt.Add(m_BTRuban);
			if(m_BTJambe.activeInHierarchy)
				lBt.Add(m_BTJambe);
			if(m_BTBras.activeInHierarchy)
				lBt.Add(m_BTBras);

			for(int i = 0; i < lBt.Count; i++)
			{
				lBt[i].transform.localPosition = new Vector3(i,0,0);
			}

			m_RAPad.Compute();
		}

		/// <summary>
		/// This unsubscribes so later drags of the released character do not reset the lab again.
		/// Clearing m_CurrentPerso makes UpdateConf build a new character with the pop-in.
		/// </summary>
		private void Reset()
		{
			m_CurrentPerso.gameObject.GetComponent<Dragable>().m_DraggedStart -= Reset;
			m_CurrentPerso.transform.parent = null;

			if(m_EvtNewPerso != null)
				m_EvtNewPerso.Invoke(m_CurrentPerso);

			m_CurrentPerso = null;
			UpdateConf();
		}

		private ActionBase ActPop()
		{
			ActionSerie actSerie = new ActionSerie();
			// The scale goes from 0 to 1 over 0.6 with a BackOut ease, and the update callback
			// writes each value to the current character.
			ActionInterpolateVec3 ActInt = new ActionInterpolateVec3(VALROVIA.Core.Math.Ease.BackOut, Vector3.zero,Vector3.one,0.6f, null);
			ActInt.m_UpdateValue += ()=>
			{
				m_CurrentPerso.transform.localScale = ActInt.GetValue();
			};

			actSerie.AddAction(ActInt);

			return actSerie;
		}

		public bool CanConfig(IConfig _conf)
		{
			return _conf is PersoLabConfig;
		}

		/// <summary>
		/// The flags in a PersoLabConfig show or hide each option button, then the row is re-packed
		/// and the current character's tags are brought in line.
		/// </summary>
		public void Configure(IConfig _config)
		{
			PersoLabConfig pl = _config as PersoLabConfig;

			m_BTShape.SetActive(pl.Shape);
			m_BTColor.SetActive(pl.Color);
			m_BTFace.SetActive(pl.Face);
			m_BTBras.SetActive(pl.Bras);
			m_BTJambe.SetActive(pl.Jambe);
			m_BTRuban.SetActive(pl.Ruban);

			ComputeBtPos();

			if(m_CurrentPerso != null)
			{
				PersoTags tags		= m_CurrentPerso.gameObject.GetComponentRecu<PersoTags>();
				if(tags != null)
				{
					ConfigurePersoTags(tags);
				}
			}

		}

		public IConfig GetConfig()
		{
			// A new PersoLabConfig has every flag false and a null Name.
			return new PersoLabConfig();
		}


	}


	public class PersoLabConfig : IConfig
	{
		public string Name {get;set;}

		public PersoLabConfig()
		{
			
		}

		public PersoLabConfig(bool _shape, bool _face, bool _Color, bool _bras, bool _jambe,bool _ruban)
		{
			Shape 	= _shape;
			Face 	= _face;
			Color 	= _Color;
			Bras 	= _bras;
			Jambe 	= _jambe;
			Ruban 	= _ruban;
		}

		public bool Shape 	{get;set;}
		public bool Face 	{get;set;}
		public bool Color 	{get;set;}
		public bool Bras 	{get;set;}
		public bool Jambe 	{get;set;}
		public bool Ruban 	{get;set;}
	}
}
