using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;
using UnityEngine.Events;

namespace TalreLin.School.Activities.Square100Blitz_Quiz.Scripts
{
	/// <summary>
	/// Genration du deck de carton
	/// </summary>
	public class DeckMontessori : MonoBehaviour
	{
		/// <summary>
		/// Pour eviter la dependence d'instanciation de prefabs, on recupe les instantiator de Zenject
		/// </summary>
		[Inject]
		private IInstantiator instantiator;

		[SerializeField]
		private GameObject m_Root;

		/// <summary>
		/// Prefab Carton
		/// </summary>
		[SerializeField]
		private Carton m_CartonPrefab;

		/// <summary>
		/// Stock la list des touchable créé
		/// </summary>
		[SerializeField]
		List<Touchable> m_LTch = new List<Touchable>();

		/// <summary>
		/// Stock la List des cartons créé
		/// </summary>
		List<Carton> m_LCarton = new List<Carton>();

		/// <summary>
		/// Button OK
		/// </summary>
		[SerializeField]
		private BT_Event m_ButtonOK;

		/// <summary>
		/// Button Cancel
		/// </summary>
		[SerializeField]
		private BT_Event m_ButtonCancel;

		/// <summary>
		/// Button Cancel 200
		/// </summary>
		[SerializeField]
		private BT_Event m_ButtonCancel200;

		/// <summary>
		/// bool of m_UseButtonCancel , True if use button cancel
		/// </summary>
		private bool m_UseButtonCancel;

		/// <summary>
		/// Pannel apparaient en haut en cours de jeu 100
		/// </summary>
		[SerializeField]
		private GameObject m_BackgroundPannel100;

		[SerializeField]
		private GameObject m_BackgroundPannel100WithCancel;

		/// <summary>
		/// Pannel apparaient en haut en cours de jeu 200
		/// </summary>
		[SerializeField]
		private GameObject m_BackgroundPannel200;

		[SerializeField]
		private GameObject m_BackgroundPannel200WithCancel;

		/// <summary>
		/// Nombre de collone
		/// </summary>
		private int m_NbrCol = 5;

		/// <summary>
		/// Spacing entre tout les cartons pour le x
		/// </summary>
		public float m_Spacing = 2.3f;

		/// <summary>
		/// Scale Default of carton
		/// </summary>
		public Vector3 m_ScaleCarton = new Vector3(1.1f, 1.1f, 1f);

		/// <summary>
		/// true if must change gap between carton
		/// </summary>
		private bool m_MustChangeGap;

		/// <summary>
		/// Need for last carte have background pannel's scales same than camera orthogonalSize
		/// </summary>
		private void Start()
		{
			// Above an orthographic size of 12 the four top panels are enlarged by size / 12 in x
			// and y; at size 15 a scale of 1 becomes 1.25. All four take the 100 panel's scaled
			// value.
			if (Camera.main.orthographicSize > 12f)
			{
				Vector3 tBackgroundscale = m_BackgroundPannel100.transform.localScale;
				tBackgroundscale.x *= (float)Camera.main.orthographicSize / 12f;
				tBackgroundscale.y *= (float)Camera.main.orthographicSize / 12f;

				m_BackgroundPannel100.transform.localScale = tBackgroundscale;
				m_BackgroundPannel100WithCancel.transform.localScale = tBackgroundscale;
				m_BackgroundPannel200.transform.localScale = tBackgroundscale;
				m_BackgroundPannel200WithCancel.transform.localScale = tBackgroundscale;
			}
		}

		/// <summary>
		/// DO NOT USE THIS METHODS, level backgorund are now set up in the unity scene
		/// </summary>
		/// <param name="_size"></param>
		[System.Obsolete("Do not use SetScreenSpace")]
		public void SetScreenSpace(Vector3 _size)
		{
		}

		/// <summary>
		/// Generate the deck
		/// </summary>
		public void GenerateDefaultDeck()
		{
			// Units 0 to 9, then tens up to 200. GetRow and GetCol only place values of this
			// shape.
			int[] a = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 20, 30, 40, 50, 60, 70, 80, 90, 100, 110, 120, 130, 140, 150, 160, 170, 180, 190, 200 };
			GenerateDeck(a);
		}

		/// <summary>
		/// Generate the deck
		/// </summary>
		public void GenerateDeck(params int[] _lval)
		{
			GenerateDeck(_lval.ToList());
		}

		/// <summary>
		/// Generate the deck
		/// </summary>
		public void GenerateDeck(List<int> _lVal)
		{
			// The old cards are cleared before the lists, so a second call never stacks two decks.
			m_Root.ClearAllChild();

			m_LCarton.Clear();
			m_LTch.Clear();

			int tMax = 0;

			for (int i = 0; i < _lVal.Count; i++)
			{
				Carton c = instantiator.InstantiatePrefabForComponent<Carton>(m_CartonPrefab);
				c.SetValue(_lVal[i]);
				c.transform.SetParent(m_Root.transform);
				c.transform.localScale = m_ScaleCarton;
				m_LCarton.Add(c);
				// m_LTch stays index-aligned with m_LCarton; LimitDeck and AddOnClickCarton rely
				// on the same index addressing the same card.
				m_LTch.Add(c.gameObject.GetComponentRecu<Touchable>());
				if (_lVal[i] > tMax)
				{
					tMax = _lVal[i];
				}
			}

			// The hundred layout is used only when some value is above 100; an empty list keeps
			// tMax at 0 and uses the small layout.
			ComputePositions(tMax > 100);

			// The gap is applied on the next Update rather than here, once the new cards have run
			// a frame.
			m_MustChangeGap = true;
		}

		/// <summary>
		/// Limit Deck
		/// </summary>
		public void LimitDeck(int ValueMax)
		{
			for (int i = 0; i < m_LCarton.Count; i++)
			{
				// A ValueMax of -1 shows every card; otherwise only cards up to ValueMax stay
				// active.
				bool tMustDisplay = ValueMax == -1 || m_LCarton[i].Value <= ValueMax;
				m_LCarton[i].gameObject.SetActive(tMustDisplay);
				m_LTch[i].gameObject.SetActive(tMustDisplay);
			}

			// Hidden cards still get positions, but the background panel follows this flag.
			bool tUseHundred = ValueMax == -1 || ValueMax > 100;

			ComputePositions(tUseHundred);
		}

		private void Update()
		{
			// The flag makes the gap change run once per deck generation.
			if (m_MustChangeGap)
			{
				m_MustChangeGap = false;
				ChangeGapBetweencards(0.65f);
			}
		}

		/// <summary>
		/// Not Use it too much jam
		/// </summary>
		public void AddOnClickCarton<T>(System.Action<T> _func) where T : Component
		{
			for (int i = 0; i < m_LTch.Count; i++)
			{
				m_LTch[i].AddTouchUp(_func);
			}
		}

		public void AddOnValidate(UnityAction _func)
		{
			m_ButtonOK.m_EvtDown.AddListener(_func);
		}

		public void AddOnCancel(UnityAction _func)
		{
			m_ButtonCancel.m_EvtDown.AddListener(_func);
			m_ButtonCancel200.m_EvtDown.AddListener(_func);

			// A null listener marks the cancel button as unused, which selects the panels without
			// cancel in ComputePositions.
			m_UseButtonCancel = _func != null;
		}

		/// <summary>
		/// Get Row for number
		/// </summary>
		private int GetRow(int whichCarton, bool useHundred)
		{
			//1-5
			if (whichCarton > 0 && whichCarton <= 5)
			{
				// Rows are counted from the bottom: 0 holds 6-9 and 0, 1 holds 1-5, and the tens
				// sit above them.
				return 1;
			}

			//0 , 6-9
			if (whichCarton == 0 || (whichCarton >= 6 && whichCarton <= 9))
			{
				return 0;
			}

			//10-50 : 60 - 100
			if (whichCarton >= 10 && whichCarton <= 50)
			{
				// Without hundreds, 10-50 sit on row 3 above 60-100 on row 2. With hundreds they
				// move up to rows 5 and 4 so 110-200 can take rows 3 and 2.
				if (!useHundred)
				{
					return 3;
				}
				else
				{
					return 5;
				}
			}
			else if (whichCarton >= 60 && whichCarton <= 100)
			{
				if (!useHundred)
				{
					return 2;
				}
				else
				{
					return 4;
				}
			}

			//100-150 : 160 - 200
			if (whichCarton >= 110 && whichCarton <= 150)
			{
				return 3;
			}
			else if (whichCarton >= 160)
			{
				return 2;
			}

			// Values outside the known set, such as 55, fall back to row 2.
			return 2;
		}

		/// <summary>
		/// Get Col for number
		/// </summary>
		private int GetCol(int whichCarton)
		{
			//1-5
			if (whichCarton > 0 && whichCarton <= 5)
			{
				return whichCarton - 1;
			}

			//6-9
			if (whichCarton >= 6 && whichCarton <= 9)
			{
				return whichCarton - 6;
			}
			else if (whichCarton == 0)
			{
				// Zero takes the fifth column of row 0, after 6-9 in columns 0-3.
				return 4;
			}

			//10-50 : 60 - 100
			if (whichCarton >= 10 && whichCarton <= 200)
			{
				// Tens cycle through five columns: 10 gives 0, 50 gives 4, 60 gives 0, 110 gives
				// 0. A value like 15 still lands on column 0.
				return ((whichCarton / 10 - 1) % 5);
			}

			// Reached only for values below 0 or above 200, where the column can leave the 0-4
			// range.
			return (whichCarton / 10 - 6);
		}

		public void ComputePositions(bool useHundred = false)
		{
			// Exactly one of the four panels is active, chosen by the hundred layout and whether a
			// cancel listener is set.
			m_BackgroundPannel100.SetActive(!useHundred && !m_UseButtonCancel);
			m_BackgroundPannel200.SetActive(useHundred && !m_UseButtonCancel);

			m_BackgroundPannel100WithCancel.SetActive(!useHundred && m_UseButtonCancel);
			m_BackgroundPannel200WithCancel.SetActive(useHundred && m_UseButtonCancel);

			for (int i = 0; i < m_LCarton.Count; i++)
			{
				int row = GetRow(Mathf.RoundToInt(m_LCarton[i].Value), useHundred);
				int col = GetCol(Mathf.RoundToInt(m_LCarton[i].Value));

				// Rows from 2 up get an extra half unit gap from the unit rows below them.
				float rowOffset = row >= 2 ? 0.5f : 0f;

				float deltaHundredY = useHundred ? 1.14f : 0;
				float hundredOffsetY = useHundred ? 2.5f : 1.5f;
				// Column 2 is centred at x = 0. In the small layout row 0 sits at y = -2.25 and
				// row 3 at y = 2.75.
				Vector3 tPosition = new Vector3((col - 2) * m_Spacing, (row - hundredOffsetY) * 1.5f + rowOffset + deltaHundredY, 0f);
				m_LCarton[i].transform.localPosition = tPosition;
			}
		}

		/// <summary>
		/// Pour changer l'ecart entre les cartons
		/// </summary>
		/// <param name="_gap">valeur par defaut 0.65f</param>
		public void ChangeGapBetweencards(float _gap)
		{
			for (int i = 0; i < m_LCarton.Count; i++)
			{
				m_LCarton[i].ChangeGapBetweencards(_gap);
				Vector3 tRatio = Vector3.one;
				tRatio.y = 1.2f;
				// Single-digit cards get a collider twice as wide, with every collider 1.2 times
				// taller.
				if (m_LCarton[i].IntValue < 10)
				{
					tRatio.x = 2f;
				}

				m_LCarton[i].ComputeCollider(tRatio);
			}
		}
	}
}
