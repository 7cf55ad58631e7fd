/*
 * Animates two root objects into one of three sign shapes, chosen by whether the GLESignTypes
 * value cast to int is negative, zero or positive, and places lip objects against them.
 * ComputeStyle either places the roots at once or queues a timed animation built by ComputeShape
 * on the shared action manager, which Update advances each frame. GetRootPos and GetRootRot give
 * the target local position and up direction for each root, and ComputeLips runs after every
 * advance so the lips follow the roots. The K, L and M keys queue half-second animations to Less,
 * Equals and Greater, and all child renderers are recolored each frame.
 */
using System.Linq;
using System.Collections.Generic;
using System;
using System.Linq.Expressions;
using UnityEngine;
using VALROVIA.Core.Math;

namespace TalreLin.School.Core.Tools.SignGLE 
{
	public class GLESignBase : MonoBehaviour
	{
		public GameObject m_RootUp = null;
		public GameObject m_RootDown = null;

		public GameObject m_LipUp = null;
		public GameObject m_LipDown = null;

		/// <summary>
		/// Shared queue of timed actions: it is started in Awake and advanced at the top of Update,
		/// so animations added by ComputeStyle or the key handlers play out over later frames.
		/// </summary>
		protected ActionMgr m_ActMgr = new ActionMgr();
		[SerializeField] protected Color m_Col = Color.black;

		protected GLESignTypes currentSign;
		public GLESignTypes CurrentSign { get { return currentSign; } }

		void Awake()
		{
			m_ActMgr.Start();
		}

		void Start()
		{
			SetColor(m_Col);
		}

		void Update() 
		{
			// Advancing the actions before ComputeLips means the lips use root positions already
			// moved this frame.
			m_ActMgr.Update();

			if (Input.GetKeyDown(KeyCode.K)) ActLeft();
			if (Input.GetKeyDown(KeyCode.L)) ActMiddle();
			if (Input.GetKeyDown(KeyCode.M)) ActRight();

			ComputeLips();

			// m_Col is reapplied every frame, so a change to it shows without another call.
			SetColor(m_Col);
		}

		protected void SetColor(Color _Col)
		{
			List<Renderer> ls = new List<Renderer>();

			List<Renderer> renderers = gameObject.GetComponentsInChildren<Renderer>().ToList();

			foreach(Renderer r in renderers)
			{
				r.material.color = _Col;
			}
		}

		public void ComputeStyle(GLESignTypes _sign, float _duration = 0f)
		{			
			currentSign = _sign;

			int style = (int) currentSign;

			// A duration of exactly zero snaps the roots and lips at once. Any other value hands
			// the move to the action manager, and the ComputeLips call in Update keeps the lips in
			// step while it plays.
			if (_duration == 0f)
			{
				m_RootUp.transform.localPosition = GetRootPos(style, true);
				m_RootDown.transform.localPosition = GetRootPos(style, false);

				// Forward stays +Z and only the up hint changes, so each root turns in the XY
				// plane; an up of (0.707, 0.707, 0) tilts it 45 degrees.
				m_RootUp.transform.localRotation = Quaternion.LookRotation(new Vector3(0f, 0f, 1f), GetRootRot(style, true));
				m_RootDown.transform.localRotation = Quaternion.LookRotation(new Vector3(0f, 0f, 1f), GetRootRot(style, false));

				ComputeLips();
			}
			else
			{
				m_ActMgr.Add(ComputeShape(_sign, _duration));
			}			
		}

		protected virtual ActionBase ComputeShape(GLESignTypes _sign, float _duration)
		{
			// currentSign changes when the animation is built, before it has played.
			currentSign = _sign;

			int style = (int) currentSign;

			ActionSerie ActSerie = new ActionSerie();
			ActionParallel ActPar = new ActionParallel();

			// Start values are read from the transforms now, when the action is built, not when it
			// begins to run.
			ActionInterpolateVec3 ActIntUp = new ActionInterpolateVec3(Ease.Linear, m_RootUp.transform.localPosition, GetRootPos(style, true), _duration);
			ActIntUp.m_UpdateValue += () =>
			{
				m_RootUp.transform.localPosition = ActIntUp.GetValue();
			};

			ActionInterpolateVec3 ActIntDown = new ActionInterpolateVec3(Ease.Linear, m_RootDown.transform.localPosition, GetRootPos(style, false), _duration);
			ActIntDown.m_UpdateValue += () =>
			{
				m_RootDown.transform.localPosition = ActIntDown.GetValue();
			};

			// Linear interpolation of the up vector gives non-unit vectors midway, which
			// LookRotation takes as an up hint; halfway from (0, 1, 0) to (0.707, 0.707, 0) is
			// (0.354, 0.854, 0).
			ActionInterpolateVec3 ActIntRotUp = new ActionInterpolateVec3(Ease.Linear, m_RootUp.transform.up, GetRootRot(style, true), _duration);
			ActIntRotUp.m_UpdateValue += () =>
			{
				m_RootUp.transform.localRotation = Quaternion.LookRotation(new Vector3(0f, 0f, 1f), ActIntRotUp.GetValue());
			};

			ActionInterpolateVec3 ActIntRotDown = new ActionInterpolateVec3(Ease.Linear, m_RootDown.transform.up, GetRootRot(style, false), _duration);
			ActIntRotDown.m_UpdateValue += () =>
			{
				m_RootDown.transform.localRotation = Quaternion.LookRotation(new Vector3(0f, 0f, 1f), ActIntRotDown.GetValue());
			};

			ActPar.AddAction(ActIntUp);
			ActPar.AddAction(ActIntDown);
			ActPar.AddAction(ActIntRotUp);
			ActPar.AddAction(ActIntRotDown);

			ActSerie.AddAction(ActPar);

			return ActSerie;
		}

		protected Vector3 GetRootPos(int _style, bool _up)
		{
			Vector3 pos = Vector3.zero;

			// Only the sign of _style matters: negative moves to x -1.25, zero stacks the roots at
			// y 0.75 and -0.75, and positive moves to x 1.25. In both side cases the up root sits
			// at y -0.1 and the down root at y 0.1.
			if (_style < 0)
			{
				pos = new Vector3(-1.25f, _up ? -0.1f : 0.1f, 0f);
			}
			else if (_style == 0)
			{
				pos = new Vector3(0f, _up ? 0.75f : -0.75f, 0f);
			}
			else if (_style > 0)
			{
				pos = new Vector3(1.25f, _up ? -0.1f : 0.1f, 0f);
			}

			return pos;
		}

		protected Vector3 GetRootRot(int _style, bool _up)
		{
			Vector3 rot = Vector3.zero;

			// sin and cos of 45 degrees are both about 0.7071, so the side styles tilt the two
			// roots' up axes 45 degrees in opposite directions, while style 0 keeps the plain up
			// axis.
			float a = 45f;
			float sin = Mathf.Sin(a * Mathf.Deg2Rad);
			float cos = Mathf.Cos(a * Mathf.Deg2Rad);

			if (_style < 0)
			{
				rot = new Vector3(_up ? -sin : sin, cos, 0f);
			}
			else if (_style == 0)
			{
				rot = new Vector3(0f, 1f, 0f);
			}
			else if (_style > 0)
			{
				rot = new Vector3(_up ? sin : -sin, cos, 0f);
			}

			return rot;
		}

		protected void ComputeLips()
		{
			// Each lip goes to the negated x of its root, so a root at x 1.25 puts its lip at
			// local x -1.25.
			float x = m_RootUp.transform.localPosition.x;
			m_LipUp.transform.localPosition = new Vector3(-x, 0f, 0f);

			float xDown = m_RootDown.transform.localPosition.x;
			m_LipDown.transform.localPosition = new Vector3(-xDown, 0f, 0f);
		}

		protected void ActLeft()
		{
			m_ActMgr.Add(ComputeShape(GLESignTypes.Less, 0.5f));
		}

		protected void ActRight()
		{
			m_ActMgr.Add(ComputeShape(GLESignTypes.Greater, 0.5f));
		}

		protected void ActMiddle()
		{
			m_ActMgr.Add(ComputeShape(GLESignTypes.Equals, 0.5f));
		}
	}

	public static class GLESignTypesExtensions
	{
		public static string ToSymbol(this GLESignTypes sign)
		{
			// Less and Greater get their own symbols; Equals and any other value fall back to "=".
			string res = "=";
			switch (sign)
			{
				case GLESignTypes.Less:
					res = "<";
					break;
				case GLESignTypes.Greater:
					res = ">";
					break;
				default:
					res = "=";
					break;
			}

			return res;
		}
	}	
}
