using UnityEngine;

namespace VALROVIA.Basket
{
	public class BkTrayChest : BkTray
	{
		public enum Movement
		{
			Opening,
			Closing,
			Stable
		};
		/// <summary>
		/// State moves from NotReady to Opened when the chest opens, to Full when it closes holding
		/// its goal, and on to LetterWritten once that is set.
		/// </summary>
		public enum State			// Opened and !Full =>> you have to put item inside
		{							// Opened and Full   =>> need to compute calculation
									// closed and Full   =>> What you have to do
			NotReady,				// closed and !full  =>> what else??
			Opened,
			Full,
			LetterWritten
		};

		public State m_State;							// to open chest
		public Movement m_Movement;						// to open chest

		private int m_GoalValue;						// to automatically compute closing

		public float m_ScaleChest = 1;			// no chest -> no scale


		/// <summary>
		/// The chest scale comes from the caller, unlike the base tray, which derives its scale
		/// from its bounds.
		/// </summary>
		public BkTrayChest(Vector3 _PosMin , Vector3 _PosMax , float _Scale , int _ColumnPower , int _Line) : base(_PosMin , 
			_PosMax , _ColumnPower , _Line)
		{
			m_State = State.NotReady;
			m_Movement = Movement.Stable;
			m_ScaleChest = _Scale;
		}
		//-------------------------------------------------------------------
		// State
		public void SetGoalValue(int _V)
		{
			m_GoalValue = _V;
		}
		public int GetGoalValue()
		{
			return m_GoalValue;
		}
		//-------------------------------------------------------------------
		// GFX
		
		public override GameObject CreateTrayQuad(GameObject _TrayChestModel , Vector3 _PMin , Vector3 _PMax)
		{
			GameObject Created = null;
			if(_TrayChestModel)
			{
				Created = BkBasket2.Inst.instantiator.InstantiatePrefab(_TrayChestModel);
				Created.transform.parent = BkModelBk.m_CreatedLevelDir.transform;
				Vector3 Pos = (_PMax + _PMin) * 0.5f;
				Pos.z = _PMax.z;
				Created.transform.localPosition = Pos;
				Vector3 Scale = new Vector3(m_ScaleChest , m_ScaleChest , 1);
				
				Created.transform.localScale = Scale;
			}
			return Created;
		}
		public override void SetZFromPos(ref Vector3 Pos)
		{
			// The chest uses a z offset 1 unit higher than ordinary trays.
			Pos.z = -1 + Pos.y * 0.01f;					// z is function of position for Dice
		}
		public void DoShine(bool _b)
		{
			if(m_GO)
			{
				BkSlotBox slotBox = m_GO.GetComponentInChildren<BkSlotBox>();
				slotBox.DoShine(_b);
			}
		}
		//-------------------------------------------------------------------
		//
		public void OpenChest(bool _BOpenClose)
		{
			if(_BOpenClose)
			{
				m_State = State.Opened;
			}
			else
			{
				// A chest that is already Full keeps that state when it closes again.
				if(m_State != State.Full)			// Full and closed is what we want
				{
					if(ComputeIsFull())
					{
						m_State = State.Full;
					}
					else {
						m_State = State.NotReady;
					}
				}
			}
			// Assumes m_GO exists and has a BkSlotBox; items become visible only while the chest
			// is open.
			m_GO.GetComponentInChildren<BkSlotBox>().Open(_BOpenClose);
			m_TrayItemMgr.ShowLItem(_BOpenClose);
		}
		public void HideChest()
		{
			if(m_GO)
			{
				m_GO.SetActive(false);
			}
		}
		public bool IsLetterWritten()
		{
			return m_State == State.LetterWritten;
		}
		public void SetLetterWritten()
		{
			m_State = State.LetterWritten;
		}
		/// <summary>
		/// Full means the chest holds exactly its goal, the whole column, including items in the
		/// hand when the hand is on this column, is in the chest, and the column has no negative
		/// items.
		/// </summary>
		public bool ComputeIsFull()
		{
			if(m_GoalValue != m_TrayItemMgr.CountNbItem()) return false;
			int Nb = BkLevel.Inst.m_TrayMgr.CountNbInColumn(m_ColumnPower);
			if(BkLevel.Inst.m_Hand.m_CurrentColumn == m_ColumnPower)		// verif is not necessary if we see item in hand
			{
				Nb += BkLevel.Inst.m_Hand.CountItemInHand(); 
			}
			if(m_TrayItemMgr.CountNbItem() != Nb) return false;
			if(BkLevel.Inst.m_TrayMgr.CountNbNegativInColumn(m_ColumnPower) != 0) return false;
			return true;
		}
		public bool CanPutItemInside()
		{
			return m_State == State.Opened;
		}
		/// <summary>
		/// Card mode only hides the items here; the chest never creates a card.
		/// </summary>
		public override void SetVisuMode(BkOption.VisuMode _ST)
		{
			m_VisuMode = _ST;
			if(m_VisuMode == BkOption.VisuMode.ShowElt)
			{
				m_TrayItemMgr.ShowLItem(true);
				BkLevel.Inst.m_Hand.ShowLItem(true);
				if(m_GOCard != null)
				{
					GameObject.Destroy(m_GOCard);			// visu on card
				}
				m_GOCard = null;
			}
			else
			{
				m_TrayItemMgr.ShowLItem(false);
			}
		}
		/// <summary>
		/// The chest bounces its model instead of a card.
		/// </summary>
		public override void DoBounceFx()
		{
			if(m_GO)
			{
				BkAutoBounce B = m_GO.GetComponentInChildren<BkAutoBounce>();
				B.StartBounce();
			}
		}
	}
}
