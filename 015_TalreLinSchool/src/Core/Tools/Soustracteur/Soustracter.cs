/*
 * Runs a subtraction tool made of two draggable reglettes, a measurer and a drop spot. Dropping a
 * Nums on the spot while none is attached makes it the lower number, clones it as an upper number
 * at 0, stores its value as the start value and hands both numbers to the upper reglette. Starting
 * to drag the other reglette moves the numbers to it and resets their values. Drag events refresh
 * the measurer labels and hide or show the opposite reglette, and Update keeps the arrows and
 * effect materials in step. Touching or dragging an attached number ends the session through
 * Detach, which unhooks, splits and ejects the numbers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TalreLin.School.Core.Tools.Nums.Scripts;
using TalreLin.School.Core.Tools.Mesurer;
using UnityEngine.Events;

namespace TalreLin.School.Core.Tools.Soustracteur
{
	using Nums = TalreLin.School.Core.Tools.Nums.Scripts.Nums;

	public class Soustracter : MonoBehaviour
	{
		[SerializeField] Mesurer.Mesurer m_Msr = null;

		[SerializeField] NumsSpot m_NSpot = null;
		[SerializeField] RegletteNums m_RgltUp = null;
		[SerializeField] RegletteNums m_RgltDown = null;

		[SerializeField] GameObject m_RootVl = null;

		public Nums m_NUp = null;
		public Nums m_NDown = null;
		public EventGO m_EvtNewNums;

		/// <summary>
		/// Value of the dropped Nums when attached. It is also the upper reglette's resting y and
		/// drag maximum, the measurer size and the value the lower number is reset to.
		/// </summary>
		float m_StartValue;

		/// <summary>
		/// Reglette currently holding the numbers. It is null between sessions, which also stops
		/// the per-frame work in Update.
		/// </summary>
		RegletteNums m_CurrentRglt;

		[SerializeField] Material m_MatFx = null;
		[SerializeField] Material m_MatNums = null;

		[SerializeField] GameObject m_UpFlecheUp = null;
		[SerializeField] GameObject m_UpFlecheDown = null;
		[SerializeField] GameObject m_DownFlecheUp = null;
		[SerializeField] GameObject m_DownFlecheDown = null;
		[SerializeField] GameObject m_FxExplosion = null;
		/// <summary>
		/// Materials made by SetFxMat_LL and owned here: Update scrolls them and Detach destroys
		/// them and clears the list.
		/// </summary>
		List<Material> m_LMatFx = new List<Material>();

		[global::Zenject.Inject] global::Zenject.IInstantiator instantiator;

		private void Awake()
		{
			// Both laser animations start here. Their renderers are switched on only in AttachNums
			// and off in Detach.
			m_LaserUp.PlayAnim(0.015f, true, 0, 1, 2, 3, 4, 5, 6);
			m_LaserDown.PlayAnim(0.015f, true, 0, 1, 2, 3, 4, 5, 6);

			m_NSpot.m_OnCompute += AttachNums;

			// Starting to drag one reglette resets the other, which hands the numbers over if the
			// other one held them.
			m_RgltUp.m_Dgbl.m_DraggedStart += ResetRglDown;
			m_RgltDown.m_Dgbl.m_DraggedStart += ResetRglUp;

			m_RgltUp.m_OnNewUp += NewUp;
			m_RgltUp.m_OnNewDown += NewDown;

			m_RgltDown.m_OnNewUp += NewUp;
			m_RgltDown.m_OnNewDown += NewDown;

			m_RgltUp.m_Dgbl.m_Dragged += RefreshText;
			m_RgltDown.m_Dgbl.m_Dragged += RefreshText;

			// Dragging one reglette hides or shows the opposite one.
			m_RgltUp.m_Dgbl.m_Dragged += RefreshRgltDown;
			m_RgltDown.m_Dgbl.m_Dragged += RefreshRgltUp;

			m_RgltUp.m_OnDownChange += NumDownUpdated;
			m_RgltUp.m_OnUpChange += NumUpUpdated;

			m_RgltDown.m_OnDownChange += NumDownUpdated;
			m_RgltDown.m_OnUpChange += NumUpUpdated;

			m_RgltUp.m_SmartMode = true;
		}

		void Update()
		{
			if (m_CurrentRglt != null)
			{
				UpdateFxMat();
				UpdateFleche();
			}
		}

		void UpdateFxMat()
		{
			for (int i = 0; i < m_LMatFx.Count; i++)
			{
				if(m_LMatFx[i] != null)
				{
					Vector2 currentOffset = m_LMatFx[i].GetTextureOffset("_DistortionMapRG");
					// The offset grows by the elapsed seconds and wraps at 10, so the value stays
					// small while the distortion keeps scrolling.
					currentOffset.x = (currentOffset.x + Time.deltaTime) % 10.0f;
					m_LMatFx[i].SetTextureOffset("_DistortionMapRG", currentOffset);
				}				
			}
		}

		void NumUpUpdated(Nums _n)
		{
			// Handles the upper value of either reglette. It rebuilds the number's stacked
			// representation only when nbMille is positive, the start value is positive and the
			// lower value is below 10 times nbMille.
			float m = m_StartValue;
			int nbMille = m.NbrV(10f);
			if (nbMille > 0 
				&& m > 0f 
				&& (int) m_NDown.Value < 10 * nbMille)
			{
				// Calcule le nombre de bande de 1000
				List<int> n = new List<int>();

				// Calcule l'unité d'après les centaines et le nombre composé
				int nbUnit = (int) m_StartValue - (int) _n.Value;
				// nbUnit cancels out, so unit is the upper value minus (start - 10 * nbMille). For
				// example, start 23 with nbMille 2 and an upper value of 5 gives unit 2.
				float unit = (int) _n.Value - ((int) m_StartValue - nbUnit - 10 * nbMille + nbUnit);
				// The list gets one 10 for each count returned for unit, then unit itself when
				// positive, then the remainder added below.
				int stackedCube = unit.NbrV(10f);
				for (int v = 0; v < stackedCube; v++)
				{
					n.Add(10);
				}
				if(unit > 0f)
				{
					n.Add((int) unit);
				}

				// Calcule le nombre de centaines + résiduels
				int centaine = (int)m_StartValue - nbUnit - (10 * nbMille) + nbUnit;
				n.Add(centaine);
				_n.ForceReprensentation(n.ToArray());
			}			
		}

		void NumDownUpdated(Nums _n)
		{
		}

		void UpdateFleche()
		{
			// Change la flèche de la réglette du haut
			if (m_UpFlecheUp.activeInHierarchy && m_RgltUp.transform.localPosition.y == m_StartValue)
			{
				m_UpFlecheUp.SetActive(false);
			}

			if (!m_UpFlecheUp.activeInHierarchy && m_RgltUp.transform.localPosition.y < m_StartValue)
			{
				m_UpFlecheUp.SetActive(true);
			}

			// Change la flèche descend de la réglette du haut
			if (m_UpFlecheDown.activeInHierarchy && m_RgltUp.transform.localPosition.y == 0)
			{
				m_UpFlecheDown.SetActive(false);
			}

			if (!m_UpFlecheDown.activeInHierarchy && m_RgltUp.transform.localPosition.y > 0)
			{
				m_UpFlecheDown.SetActive(true);
			}

			// Change la flèche montée de la réglette du bas
			if (m_DownFlecheUp.activeInHierarchy && m_RgltDown.transform.localPosition.y > m_StartValue - 1)
			{
				m_DownFlecheUp.SetActive(false);
			}
			if (!m_DownFlecheUp.activeInHierarchy && m_RgltDown.transform.localPosition.y <= m_StartValue - 1)
			{
				m_DownFlecheUp.SetActive(true);
			}

			// Change la flèche de la réglette du bas
			if (m_DownFlecheDown.activeInHierarchy && m_RgltDown.transform.localPosition.y == 0)
			{
				m_DownFlecheDown.SetActive(false);
			}

			if (!m_DownFlecheDown.activeInHierarchy && m_RgltDown.transform.localPosition.y > 0)
			{
				m_DownFlecheDown.SetActive(true);
			}
		}

		void NewUp(Nums _n)
		{
			m_NUp = NewNum_LL(_n);
		}

		void NewDown(Nums _n)
		{
			m_NDown = NewNum_LL(_n);
		}

		Nums NewNum_LL(Nums _n)
		{
            // DetachNum_LL removes exactly these three subscriptions, so each pair must stay
            // matched or the next session would get double calls.
            _n.m_Tch.m_TouchDownTch += ExploseNums;
			_n.m_Tch.m_DraggedTch += ExploseNums;
			_n.m_OnValueChangeVlb += RefreshMat;

			_n.transform.parent = transform;

			SetAvoidance(_n, true);

			m_EvtNewNums?.Invoke(_n.gameObject);

			return _n;
		}

		[SerializeField] SpriteSheet m_LaserUp = null;
		[SerializeField] SpriteSheet m_LaserDown = null;

		[SerializeField] AudioClip m_LaserClip;
		AudioSource m_LaserSoundFx = null;

		void AttachNums(Nums _ns)
		{ 
			// Ignored while a lower number is attached, so only one subtraction runs at a time.
			if (m_NDown == null)
			{
				m_LaserUp.m_Rnd.gameObject.SetActive(true);
				m_LaserDown.m_Rnd.gameObject.SetActive(true);

				// The looping laser sound is kept and reused. After Detach destroys its object,
				// Unity's null comparison is true, so a later session starts a new one.
				if (m_LaserSoundFx == null)
				{
					m_LaserSoundFx = SoundMgr.PlaySoundOnCam(m_LaserClip, 0.25f, true);
				}

				NewDown(_ns);
				// The upper number is a clone of the dropped one, so it carries the same
				// components, and it is then set to 0.
				m_NUp = instantiator.InstantiatePrefabForComponent<Nums>(m_NDown);
				m_NUp.SetValue(0, 1000);
				NewUp(m_NUp);
				m_NDown.transform.position = m_RootVl.transform.position;
				m_StartValue = m_NDown.Value;
				m_Msr.SetSize(m_StartValue);

				// The upper reglette always takes the numbers first, and both reglettes are reset
				// to the ranges for the new start value.
				m_CurrentRglt = m_RgltUp;
				m_CurrentRglt.AttachNums(m_NDown, m_NUp);
				ResetRglUp_LL();
				ResetRglDown_LL();

				m_Msr.DisplayAll(false);
				m_Msr.Display((int)m_StartValue, true);
			}
		}

		void ExploseNums(Touchable _n)
		{
			TalreLin.School.Core.Tools.Nums.Scripts.Nums touchedNums = _n.GetRoot().GetComponent<TalreLin.School.Core.Tools.Nums.Scripts.Nums>();
			// There is no explosion while the numbers sit untouched: the value equals the start,
			// the lower reglette is at 0 and the upper one is at the start. In that state a plain
			// touch does nothing, while a drag still detaches without effects.
			bool boom = true;
			if (touchedNums.Value == m_StartValue 
				&& m_RgltDown.transform.localPosition.y == 0f 
				&& m_RgltUp.transform.localPosition.y == m_StartValue)
			{
				boom = false;
			}

			if (!boom && !_n.IsDraged)
			{
				return;
			}

			if (boom)
			{
				SoundMgr.PlaySoundOnCam("Sounds/appear2", 0.5f, false);
				int nb = (int) touchedNums.Value;
				// Spawns one effect per unit of value, stacked 1 apart starting 0.5 above the
				// touched object; a value of 3 gives offsets 0.5, 1.5 and 2.5.
				for (int i = 0; i < nb; i++)
				{
					GameObject fx = instantiator.InstantiatePrefab(m_FxExplosion);
					fx.transform.position = _n.GetTransform().position + new Vector3(0f, 0.5f + i, 0f);
					fx.transform.rotation = m_FxExplosion.transform.rotation;
				}

				// DestroyImmediate makes the component compare equal to null at once. Detach's
				// null checks then skip it, so only the other number is split and ejected.
				DestroyImmediate(touchedNums);
				Destroy(_n.GetRoot().gameObject);
			}

			Detach();			
		}

		void Detach()
		{
			m_RgltUp.Detach(true); m_RgltDown.Detach(true);

			if (m_NUp != null)
			{
				DetachNum_LL(m_NUp);
			}
			if (m_NDown != null)
			{
				DetachNum_LL(m_NDown);
			}
			m_NUp = null; m_NDown = null;

			for (int i = 0; i < m_LMatFx.Count; i++)
			{
				if (m_LMatFx[i] != null)
				{
					Destroy(m_LMatFx[i]);
				}				
			}
			m_LMatFx.Clear();

			m_UpFlecheUp.SetActive(false);
			m_UpFlecheDown.SetActive(false);
			m_DownFlecheUp.SetActive(false);
			m_DownFlecheDown.SetActive(false);

			m_CurrentRglt = null;

			// Both drag bounds collapse to zero until the next session's resets set new ones.
			m_RgltUp.m_Dgbl.m_BornMin = new Vector3(0f, 0f, 0f);
			m_RgltUp.m_Dgbl.m_BornMax = new Vector3(0f, 0f, 0f);
			m_RgltDown.m_Dgbl.m_BornMin = new Vector3(0f, 0f, 0f);
			m_RgltDown.m_Dgbl.m_BornMax = new Vector3(0f, 0f, 0f);

			m_LaserUp.m_Rnd.gameObject.SetActive(false);
			m_LaserDown.m_Rnd.gameObject.SetActive(false);

			if (m_LaserSoundFx != null)
			{
				Destroy(m_LaserSoundFx.gameObject);
			}
		}

		void DetachNum_LL(Nums _n)
		{
			if (_n != null)
			{
				SetAvoidance(_n, false);

				_n.transform.parent = null;
                _n.m_Tch.m_TouchDownTch -= ExploseNums;
				_n.m_Tch.m_DraggedTch -= ExploseNums;
				_n.m_OnValueChangeVlb -= RefreshMat;
				_n.GetRnd().ApplyFunc(RestoreMat_LL);

				Reject(_n);
			}
		}

		void Reject(Nums _n)
		{
			if (_n != null)
			{
				List<Nums> l = _n.Split(false);
				for (int i = 0; i < l.Count; i++)
				{
					// Each piece from Split is shifted 1 left and i + 1 up so the pieces do not
					// overlap, and each is announced like a new number.
					l[i].transform.position += new Vector3(-1f, i + 1, 0f);
					m_EvtNewNums?.Invoke(l[i].gameObject);
				}
			}
		}

		void ResetNum()
		{
			m_NUp.SetValue(0, 1000);
			m_NDown.SetValue((int)m_StartValue, 1000);
		}

		void ResetRglt_LL(RegletteNums _rgltNew, RegletteNums _rgltOld, Action _ActRst)
		{
			// Acts only when the old reglette holds the numbers. The old reglette lets go, the
			// values go back to 0 and the start value, the new reglette takes the numbers, and
			// _ActRst repositions the old one.
			if (m_CurrentRglt == _rgltOld)
			{
				_rgltOld.Detach(false);
				ResetNum();

				m_CurrentRglt = _rgltNew;
				m_CurrentRglt.AttachNums(m_NDown, m_NUp);
				_ActRst();
			}
		}

		void ResetRglUp()
		{
			ResetRglt_LL(m_RgltDown, m_RgltUp, ResetRglUp_LL);
		}

		void ResetRglDown()
		{
			ResetRglt_LL(m_RgltUp, m_RgltDown, ResetRglDown_LL);
		}

		void ResetRglUp_LL()
		{
			// Rests at the start value with a range from 0 to the start value; start 8 allows y
			// from 0 to 8.
			m_RgltUp.transform.localPosition = new Vector3(0f, m_StartValue, 0f);
			m_RgltUp.m_Dgbl.m_Born = new Vector3(0f, 1f, 0f);
			m_RgltUp.m_Dgbl.m_BornMin = new Vector3(0f, 0f, 0f);
			m_RgltUp.m_Dgbl.m_BornMax = new Vector3(0f, m_StartValue, 0f);
			m_RgltUp.gameObject.SetActive(true);
		}

		void ResetRglDown_LL()
		{
			m_RgltDown.transform.localPosition = new Vector3(0f, 0f, 0f);
			m_RgltDown.m_Dgbl.m_Born = new Vector3(0f, 1f, 0f);
			m_RgltDown.m_Dgbl.m_BornMin = new Vector3(0f, 0f, 0f);
			// Mathf.Max keeps at least one unit of range for the lower reglette even when the
			// start value is 0.
			m_RgltDown.m_Dgbl.m_BornMax = new Vector3(0f, Mathf.Max(1f, m_StartValue), 0f);
			m_RgltDown.gameObject.SetActive(true);
		}

		void RefreshText()
		{
			if (m_NUp != null && m_NDown != null)
			{
				m_Msr.DisplayAll(false);
				m_Msr.Display((int)m_StartValue, true);

				// The current reglette's y, rounded to the nearest integer, is labelled in
				// addition to the start value; a rounded 0 gets no label.
				int v = Mathf.RoundToInt(m_CurrentRglt.transform.localPosition.y);
				if(v != 0)
				{
					m_Msr.Display(v, true);
				}
			}
		}

		void RefreshRgltUp()
		{
			RefreshRglt_LL(m_RgltDown, m_RgltUp, (int) m_StartValue);
		}

		void RefreshRgltDown()
		{
			RefreshRglt_LL(m_RgltUp, m_RgltDown, 0);
		}

		void RefreshRglt_LL(RegletteNums _rg1, RegletteNums _rg2, int _yPos)
		{
			// _rg2 hides while _rg1 sits exactly at _yPos and reappears once _rg1 leaves it. The
			// lower reglette hides while the upper one is at 0, and the upper one hides while the
			// lower one is at the start value.
			if(_rg1.transform.localPosition.y == _yPos)
			{
				_rg2.gameObject.SetActive(false);
			}
			else
			{
				if (!_rg2.gameObject.activeInHierarchy)
				{
					_rg2.gameObject.SetActive(true);
				}				
			}
		}

		void SetFxMat_LL(Renderer _rnd)
		{
			Texture mainTex = _rnd.GetMat().mainTexture;
			// Each renderer gets its own copy of the effect material with its original texture,
			// tracked in m_LMatFx for scrolling and later destruction.
			Material mat = Instantiate(m_MatFx);
			mat.mainTexture = mainTex;
			m_LMatFx.Add(mat);
			_rnd.material = mat;			
		}

		void RestoreMat_LL(Renderer _rnd)
		{
			Texture mainTex = _rnd.GetMat().mainTexture;
			// Puts in a fresh copy of the number material with the current texture; these copies
			// are not added to m_LMatFx.
			Material mat = Instantiate(m_MatNums);
			mat.mainTexture = mainTex;
			_rnd.material = mat;
		}

		void RefreshMat(Valuables.Scripts.ValuableBase _vlb)
		{
		}

		public void Reset()
		{
			// Both numbers are destroyed and nulled first, so Detach only tidies the tool and has
			// no numbers to split or eject.
			if (m_NUp != null)
			{
				Destroy(m_NUp.gameObject);
				m_NUp = null;
			}
			if (m_NDown != null)
			{
				Destroy(m_NDown.gameObject);
				m_NDown = null;
			}
			Detach();

			m_Msr.DisplayAll(false);
			m_Msr.SetSize(0);

			m_NUp = null;
			m_NDown = null;
		}

		void SetAvoidance(Nums _n, bool _value)
		{
			NumsAvoidance na = _n.gameObject.GetComponentRecu<NumsAvoidance>();
			if (na != null)
			{
				// Set to true while the number is attached and false once it is detached; numbers
				// without NumsAvoidance are left alone.
				na.m_IsKinematic = _value;
			}
		}
	}
}
