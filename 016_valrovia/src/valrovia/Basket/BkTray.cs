/*
 * Keeps one rectangular area of the basket for the items of one column power and line, with its
 * bounds stored relative to the basket's position. SetItemModel has to run before items are placed
 * or clamped, because it derives the inner bounds from the outer ones and builds the tray's
 * visual. CreateItem places new items inside those inner bounds, and Update, while the basket is
 * open, pulls every item that is not animating back inside them and within a depth range. In card
 * mode the items are hidden and a card showing their signed count stands in for them; that card
 * also plays the bounce and refusal effects.
 */
using UnityEngine;

namespace VALROVIA.Basket
{
	public class BkTrayBase
	{
		public enum AnswerState
		{
			NoAnswerHere = 0,
			WaitForReco,	// it means the value has not been recognized or not possibly recognized
			WaitForRecoHelp,// it means that the osef value has been recognized but we need 1 more for Help
			Done
		}
		public AnswerState m_AnswerState;
		public int m_NbFalseAnswer;             // tray with reaction for bad answer

		/// <summary>
		/// Holds the last card built by CreateCard; m_GOCard is the card the tray keeps and
		/// destroys.
		/// </summary>
		protected GameObject m_CreatedGOCard = null;

		public virtual void DoBounceFx() {}
		public virtual void DoNoNoFx() {}
	};

	public class BkTray : BkTrayBase
	{
		public GameObject m_GO;						// tray model

		protected Vector3 m_PosExtMin;				// extern limit of tray relative to basket
		protected Vector3 m_PosExtMax;				// extern limit of tray relative to basket
		protected Vector3 m_PosIntMin;				// intern limit of tray relative to basket
		protected Vector3 m_PosIntMax;				// intern limit of tray relative to basket

		/// <summary>
		/// Margin between the outer and inner bounds, in the same units as the positions;
		/// SetItemModel takes half of it off each side.
		/// </summary>
		protected Vector3 m_Separation;				// precomputed for convenance with size dice
		public int m_ColumnPower;					// Tray are the same as tray for calculation: 1hundred, 1ten, 1unit
		public int m_Line;
		private float m_ScaleTray = 1f;
			

		public BkTrayItemMgr m_TrayItemMgr = null;

		public GameObject m_GOCard;
		protected BkOption.VisuMode m_VisuMode;
	
		public bool m_CarryHasAddedTen = false;		// carry has done his job and is useless from here
		public bool m_CarryHasBeenUsed = false;

		public BkTray(Vector3 _PosMin , Vector3 _PosMax , int _ColumnPower , int _Line)
		{
			m_PosExtMin = _PosMin;
			m_PosExtMax = _PosMax;
			m_ColumnPower = _ColumnPower;
			m_Line = _Line;
			// Starts from the basket's current mode; SetVisuMode changes it later.
			m_VisuMode = BkBasket2.Inst.GetVisuMode();

			m_TrayItemMgr = new BkTrayItemMgr();
		}
		public void Update()
		{
			if(BkBasket2.Inst.IsOpen() == true)
			{
				ControlPosition();
			}
		}
		/// <summary>
		/// Example: y = 50 gives z = -1.5; the chest override uses -1 in place of -2, so chest
		/// items sit one unit further in z.
		/// </summary>
		public virtual void SetZFromPos(ref Vector3 Pos)
		{
			Pos.z = -2 + Pos.y * 0.01f;			// z is function of position for Dice
		}
		public void CreateItem(int NbSigned , bool _PutInOrder)
		{
			BkModelBase CurrentModel = BkBasket2.Inst.GetCurrentModel();
			int Nb = Mathf.Abs(NbSigned);

			if(BkTutoMgr.Instance != null)
			{
				BkTutoMgr.Instance.m_TutoClicListPosition_Counting.CleanTarget();
			}
			// Half the smaller inner side, e.g. an inner area 4 wide and 3 high gives 1.5.
			float SizeMinPlace = Mathf.Min(m_PosIntMax.y - m_PosIntMin.y , m_PosIntMax.x - m_PosIntMin.x) * 0.5f;
			for(int i = 0; i< Nb ; i++)
			{
				Vector3 PosRandom = Vector3.zero;
				// The ordered layout is used only for fewer than 10 items; larger counts are
				// scattered at random over the inner area.
				if(_PutInOrder == true && Nb < 10)
				{
					float SizePlace = SizeMinPlace;
					if(NbSigned < 0)
					{
						// Negative counts are laid out 1.5 times wider, with the same spacing for
						// every item: 1.5 instead of 1.
						SizePlace *= 1.5f;
					}
					PosRandom = BkHandFunc.PosInDice(i , Nb , SizePlace) + new Vector3(0f,0f,-0.1f-4f);
					// Moves the layout offset to the centre of the inner area.
					PosRandom += (m_PosIntMax + m_PosIntMin) * 0.5f;
				}
				else
				{
					PosRandom.x = Random.Range(m_PosIntMin.x , m_PosIntMax.x);
					PosRandom.y = Random.Range(m_PosIntMin.y , m_PosIntMax.y);
				}
				SetZFromPos(ref PosRandom);
				// Negative items end up 2 units further in z than positive ones at the same
				// height.
				if(NbSigned < 0) PosRandom.z += 2f;
				// All items of one call share the model type chosen from the sign of NbSigned.
				BkItemBase Item = CurrentModel.CreateItem(BkModelBk.m_CreatedItemDir , PosRandom , m_ColumnPower ,
					BkItemBase.GetModelType(NbSigned));
				m_TrayItemMgr.AddItem(Item);

				if(BkTutoMgr.Instance != null)
				{
					BkTutoMgr.Instance.m_TutoClicListPosition_Counting.SetTarget(Item.transform);
				}
				Item.ActivatePhysic(false);
			}
			if(BkTutoMgr.Instance != null)
			{
				// never make the chest not clickable...
				BkTutoMgr.Instance.m_TutoClicListPosition_Counting.SetTarget(GameObject.Find("TrayChest(Clone)").transform);
			}

		}
		/// <summary>
		/// x from the outer min, y 0.75 below the outer top, z one less than the outer max z; e.g.
		/// outer max (5, 4, 0) gives y = 3.25, z = -1.
		/// </summary>
		public Vector3 GetTransfoPosition()
		{
			Vector3 Pos = m_PosExtMin;
			Pos.y = m_PosExtMax.y - 0.75f;			// align abovethe base	planche
			Pos.z = m_PosExtMax.z - 1f;
			return Pos;
		}
		public Vector3 GetLocalExternMin() { return m_PosExtMin; }
		public Vector3 GetLocalExternMax() { return m_PosExtMax; }
		public Vector3 GetLocalInternMin() { return m_PosIntMin; }
		public Vector3 GetLocalInternMax() { return m_PosIntMax; }
		/// <summary>
		/// Recomputed on each call, so the result follows the basket when it moves.
		/// </summary>
		public Vector3 GetGlobalInternMin()
		{
			Vector3 PosBasket = BkBasket2.Inst.GetPosition();
			return m_PosIntMin + PosBasket;
		}
		public Vector3 GetGlobalInternMax()
		{
			Vector3 PosBasket = BkBasket2.Inst.GetPosition();
			return m_PosIntMax + PosBasket;
		}
		public Vector3 GetGlobalExternMin()
		{
			Vector3 PosBasket = BkBasket2.Inst.GetPosition();
			return m_PosExtMin + PosBasket;
		}
		public Vector3 GetGlobalExternMax()
		{
			Vector3 PosBasket = BkBasket2.Inst.GetPosition();
			return m_PosExtMax + PosBasket;
		}
		public float GetExternWidth() { return m_PosExtMax.x - m_PosExtMin.x; }
		public float GetExternHeight() { return m_PosExtMax.y - m_PosExtMin.y; }
		public float GetInternWidth() { return m_PosIntMax.x - m_PosIntMin.x; }
		public float GetInternHeight() { return m_PosIntMax.y - m_PosIntMin.y; }
		/// <summary>
		/// Min edges are inclusive and max edges exclusive; only x and y are tested.
		/// </summary>
		public bool ContainsInGlobalIntern(Vector2 V)
		{
			Vector3 PosBasket = BkBasket2.Inst.GetPosition();
			return (m_PosIntMin.x + PosBasket.x <= V.x &&
					m_PosIntMin.y + PosBasket.y <= V.y && 
					m_PosIntMax.x + PosBasket.x > V.x && 
					m_PosIntMax.y + PosBasket.y > V.y);
		}
		public bool ContainsInGlobalExtern(Vector2 V)
		{
			Vector3 PosBasket = BkBasket2.Inst.GetPosition();
			return (m_PosExtMin.x + PosBasket.x <= V.x &&
					m_PosExtMin.y + PosBasket.y <= V.y && 
					m_PosExtMax.x + PosBasket.x > V.x && 
					m_PosExtMax.y + PosBasket.y > V.y);
		}
		/// <summary>
		/// Each axis is clamped on its own and z is left as it is, so a point off a corner snaps to
		/// that corner.
		/// </summary>
		public Vector3 FindNearestGlobalInternPos(Vector3 V)
		{
			if(ContainsInGlobalIntern((Vector2)V) == true)
			{
				return V;
			}
			Vector3 Vnearest = V;
			Vector3 Pmin = GetGlobalInternMin();
			Vector3 Pmax = GetGlobalInternMax();
			if(Vnearest.x > Pmax.x) 			Vnearest.x = Pmax.x;
			if(Vnearest.x < Pmin.x) 			Vnearest.x = Pmin.x;
			if(Vnearest.y > Pmax.y) 			Vnearest.y = Pmax.y;
			if(Vnearest.y < Pmin.y) 			Vnearest.y = Pmin.y;
			return Vnearest;
		}
		public void ControlPosition()
		{
			// Dead items are purged first so the loop never reads an item that is no longer alive.
			m_TrayItemMgr.RemoveDestroyedItems();
			int Nb = m_TrayItemMgr.CountNbItem();
			for(int i = 0; i< Nb ; i++)
			{
				BkItemBase I = m_TrayItemMgr.GetItem(i);
				if(!I.m_IsInAnimation)					// otherwise it's to mode animation
				{
					Vector3 PosItem = I.GetPos();
					bool HasChange = false;
					// z is kept at most 0.01 and at least one unit beyond the camera's near clip
					// plane.
					if(PosItem.z > 0)					// between 0 and m_NearClippingZPos
					{
						PosItem.z = 0.01f;
						HasChange = true;
					}
					if(PosItem.z < Camera.main.transform.localPosition.z + Camera.main.nearClipPlane + 1)				// between 0 and m_NearClippingZPos
					{
						PosItem.z = Camera.main.transform.localPosition.z + Camera.main.nearClipPlane + 1;
						HasChange = true;
					}
					// The Vector3 is narrowed to a Vector2 here, so depth plays no part in the
					// test.
					if(ContainsInGlobalIntern(PosItem) == false)
					{
						PosItem = FindNearestGlobalInternPos(PosItem);
						HasChange = true;
					}
					if(HasChange)
					{
						I.SetPos(PosItem);
					}
					
				}
			}
		}

		public virtual void SetItemModel(GameObject _TrayModel)
		{
			Vector3 VSep = BkBasket2.Inst.GetCurrentModel().GetSeparationAtScaleOne(m_ColumnPower);
			Vector3 VSize = BkBasket2.Inst.GetCurrentModel().GetItemSize(m_ColumnPower);
			m_Separation = VSep;
			// Example: separation 0.1 at scale one, outer width 10 and item width 0.5 give 1.5, so
			// the inner area starts 0.75 inside each side.
			m_Separation.x *= (m_PosExtMax.x - m_PosExtMin.x);
			m_Separation.y *= (m_PosExtMax.y - m_PosExtMin.y);		// precomputed for convenance with size dice
			m_Separation.x += VSize.x;
			m_Separation.y += VSize.y;

			m_PosIntMin = m_PosExtMin + m_Separation * 0.5f;
			m_PosIntMax = m_PosExtMax - m_Separation * 0.5f;
			m_GO = CreateTrayQuad(_TrayModel , m_PosIntMin , m_PosIntMax);
		}

		public virtual GameObject CreateTrayQuad(GameObject _TrayModel , Vector3 _PMin , Vector3 _PMax)
		{
			GameObject Created = null;
			if(_TrayModel)
			{
				Created = BkBasket2.Inst.instantiator.InstantiatePrefab(_TrayModel);
				Created.transform.parent = BkModelBk.m_CreatedLevelDir.transform;
				Vector3 Pos = (_PMax + _PMin) * 0.5f;
				Pos.z = _PMax.z;
				Created.transform.localPosition = Pos;
				float w = _PMax.x - _PMin.x;
				float h = _PMax.y - _PMin.y;
				
				// tricky, tray mast be show if even the chest give high constraint
				m_ScaleTray = Mathf.Min(w , h);

				Vector3 Scale = new Vector3(m_ScaleTray * 1.7f , m_ScaleTray * 1.7f , 1);
				Created.transform.localScale = Scale;
			}
			return Created;
		}
		/// <summary>
		/// ShowElt shows the tray's and the hand's items and drops the card; any other mode hides
		/// the items and builds a card from a count.
		/// </summary>
		public virtual void SetVisuMode(BkOption.VisuMode _ST)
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
				int NbInTray;
				if(BkBasket2.Inst.CurrentIsAddition())
				{
					// For an addition the card shows the level's original number for this column
					// and line, not what is in the tray.
					NbInTray = BkLevel.Inst.GetOriginalNumber(m_ColumnPower,m_Line,false);
				}
				else
				{
					NbInTray = m_TrayItemMgr.CountNbItemSigned();
				}
				m_GOCard = CreateCard(NbInTray);
				// Needs m_GO to exist and to have a child named "grill".
				m_GO.transform.Find("grill").gameObject.SetActive(false);
			}
		}
		public void ClearCard()
		{
			GameObject.Destroy(m_GOCard);
			m_GOCard = null;
		}
		/// <summary>
		/// Non-negative counts get a white card, negative ones a black card with the absolute
		/// value, e.g. -3 gives a black card showing 3.
		/// </summary>
		public GameObject CreateCard(int NbSigned)
		{
			// First create card
			GameObject CreatedCard;
			Color ColorLight = BkBasket2.Inst.GetCurrentModel().GetColorLight();
			if(NbSigned >= 0)
				CreatedCard = BkCardMgr.Inst.CreateWhiteCard(NbSigned , ColorLight , true);
			else
				CreatedCard = BkCardMgr.Inst.CreateBlackCard(-NbSigned , ColorLight , true);
			
			// locate
			Vector3 Pmin = GetGlobalInternMin();
			Vector3 Pmax = GetGlobalInternMax();
			Vector3 Scale = Pmax - Pmin;
			// The card is square, twice the smaller inner side: an inner area 3 by 2 gives a 4 by
			// 4 card.
			Scale.x = Scale.y = Mathf.Min(Scale.x , Scale.y) * 2f;
			Scale.z = 1f;
			//---------
			Vector3 Pos = (Pmin + Pmax) * 0.5f;
			Pos.z = Pmax.z - 1;							// volontairement differre car sol est + loin que planche
			CreatedCard.transform.position = Pos;
			
			//---------
			CreatedCard.transform.localScale = Scale;
			// In card mode a plain tray hides the card's "fnd_card_pos" child; a chest keeps it.
			if((BkBasket2.Inst.GetVisuMode() == BkOption.VisuMode.ShowCard) && 
				!(this is BkTrayChest))
			{
				CreatedCard.transform.Find("fnd_card_pos").gameObject.SetActive(false);
			}

			m_CreatedGOCard = CreatedCard;
			return CreatedCard; // to be able to destroy on next new card
		}
		public void ChangeCardTo(int _NbSigned)
		{
			// The new card is made before the old one is destroyed, then replaces it in m_GOCard.
			GameObject CreatedCard = CreateCard(_NbSigned);
			GameObject.Destroy(m_GOCard);		// remove original card if exist
			m_GOCard = CreatedCard;
		}

		/// <summary>
		/// Does nothing without a card; otherwise the card needs a BkAutoBounce among its children.
		/// </summary>
		public override void DoBounceFx()
		{
			if(m_GOCard)
			{
				BkAutoBounce B = m_GOCard.GetComponentInChildren<BkAutoBounce>();
				B.StartBounce();
			}
		}
		public override void DoNoNoFx()
		{
			if(m_GOCard)
			{
				BkAutoBounce B = m_GOCard.GetComponentInChildren<BkAutoBounce>();
				B.StartNoNo();
			}
		}
	};
}
