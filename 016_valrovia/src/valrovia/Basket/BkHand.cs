/*
 * Drives the group of basket items held under the pointer. Each frame it follows the mouse, picks
 * items up from compatible trays, cancels them against negative tray items, carries them in a
 * dice-like cluster and drops them when the click ends. On ClickDown, CreateHand picks the tray
 * under the pointer, or empties an active transfo into the hand, and fixes the compatible trays
 * and the current column. While the touch lasts, Update runs CollectNewItem, DoSubtractItem and
 * MoveLItem in that order, and the transfo manager is handed this object on each frame and on
 * release. Drops go through CreateReleaseHandAction, which gives the items to trays and queues
 * animations on m_ActionMgr.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace VALROVIA.Basket {

    public class BkHand
    {
        private MultiTouchMgr m_TouchMgr;

        // displayed object
        private GameObject m_GO;
        /// <summary>
        /// World position under the mouse, with z forced to 0.5 in front of the basket so the hand
        /// and its items draw over the trays.
        /// </summary>
        public Vector3 m_HandPos;

        /// <summary>
        /// Column whose items the hand carries; the bubble value is the item count times 10 raised
        /// to this column.
        /// </summary>
        public int m_CurrentColumn = 0;        

        /// <summary>
        /// Max10 caps pickup at 10 minus what the transfo above already holds; NoLimit skips the
        /// cap in CollectNewItem and makes ChangeHandToInf break every held item.
        /// </summary>
        public MaxInHand m_MaxInHand = MaxInHand.Max10;

        /// <summary>
        /// Items currently carried; they leave their tray on pickup and are handed back to a tray
        /// or destroyed before the list is cleared.
        /// </summary>
        public List<BkItemBase> m_LItem = new List<BkItemBase>();
        /// <summary>
        /// Trays the hand may take from, cancel against and drop into, set on ClickDown and
        /// refreshed each frame in MoveLItem.
        /// </summary>
        public List<BkTray> m_LCompatibleTray = new List<BkTray>();


        /// <summary>
        /// Easing rate for held items: each frame they cover speed×deltaTime of the gap, e.g. 0.25
        /// at 60 fps.
        /// </summary>
        private float m_HandSpeed = 15.0f;
        /// <summary>
        /// Pick-up and cancel radius passed to FindNearest.
        /// </summary>
        private float m_CollectionDist = 1.0f;

        // Attraction
        public enum State
        {
            None,
            WaitingAfterClic,
            MoveOnlyOne,
            MoveAttract
        }
        /// <summary>
        /// Only MoveAttract lets the hand collect and subtract; ClickDown sets it and the None
        /// touch state resets it.
        /// </summary>
        private State m_State = State.None;
        private Vector3 m_StartingClicPos;
        private float m_StartingClicTime;

        // bubble
        protected GameObject			m_HandModel;        
        private BkBubble m_BubbleInHand;
        /// <summary>
        /// Last count shown in the bubble; -1 makes the first change rebuild it, and 0 marks a
        /// hidden hand that must be switched on at the first item.
        /// </summary>
        private int m_ValueInBubble = -1;
        /// <summary>
        /// Bubble offset from the hand, reused when MoveBubble recenters it on the held items.
        /// </summary>
        private Vector3 m_PosTxtInBubble = new Vector3(-1.7f, 0.5f, -3.1f);

        private ActionMgr m_ActionMgr;

        public List<BkItemBase> m_LItemMoving = new List<BkItemBase>();

        public BkHand(MultiTouchMgr _TouchMgr)
        {
            m_TouchMgr = _TouchMgr;
                        
            m_ActionMgr = new ActionMgr();

            m_HandModel = GameObject.Find("BasketTool/Basket/Hand");
        }

        public enum MaxInHand
        {
            Max10, NoLimit
        }

        /// <summary>
        /// Per-frame driver, called by BkLevel before the transfo manager updates. Queued actions
        /// and dead-item pruning run even in card view; everything after the ShowCard check is
        /// skipped there.
        /// </summary>
        public void Update()
        {
            m_ActionMgr.Update();

            RemoveDestroyedItems();
            
            if (BkBasket2.Inst.GetVisuMode() == BkOption.VisuMode.ShowCard)
                return;

            // Screen point converted to world space, then depth is replaced rather than taken from
            // the camera.
            m_HandPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            m_HandPos.z = BkBasket2.Inst.GetPosition().z - 0.5f;
                         
            if (m_GO != null)
            {
                m_GO.transform.position = m_HandPos;                
            }
                                   
            if (m_TouchMgr.CurrentState == MultiTouchMgr.TouchState.None)
            {
                m_State = State.None;
            }
            else
            {
                if (m_TouchMgr.CurrentState == MultiTouchMgr.TouchState.ClickDown)
                {
                    CreateHand();

                    // A fresh click goes straight to attraction, so items are gathered from the
                    // first frame.
                    m_State = State.MoveAttract;
                    m_StartingClicPos = m_HandPos;
                    m_StartingClicTime = Time.time;
                }

                if (m_State == State.MoveOnlyOne)
                {
                    // In MoveOnlyOne, moving beyond the model's threshold restarts the timer;
                    // staying still longer than the attraction delay switches to MoveAttract.
                    if (Vector3.Distance(m_HandPos, m_StartingClicPos) > BkBasket2.Inst.GetCurrentModel().m_AttractionDistThreshold)
                    {
                        m_StartingClicPos = m_HandPos;
                        m_StartingClicTime  = Time.time;
                    }
                    else if (Time.time - m_StartingClicTime > BkBasket2.Inst.GetCurrentModel().m_AttractionDelay) 
                        m_State = State.MoveAttract;
                }

                // The bubble is rebuilt only when the count changes, so an unchanged hand does not
                // recreate it every frame.
                int NewValueInBubble = m_LItem.Count;

                // bubble
                if (m_ValueInBubble != NewValueInBubble)
                {
                    // empty hand
                    if (NewValueInBubble == 0) 
                    {
                        SetHandOnOff(false);
                    }                         
                    else 
                    {
                        if (m_ValueInBubble == 0) // idem
                        {
                            SetHandOnOff(true);
                        }       

                        // Value shown is count × 10^column, e.g. 3 items in column 2 give 300.
                        // Exactly 10 items instead show the icon of the next column, since ten
                        // make one unit there.
                        int val = NewValueInBubble * Mathf.RoundToInt(Mathf.Pow(10, m_CurrentColumn));

                        // bulle dizaine
                        if (NewValueInBubble == 10)
                        {
                            if (m_BubbleInHand != null)
                                GameObject.Destroy(m_BubbleInHand.gameObject);

                            m_BubbleInHand = BkBubbleMgr.Inst.CreateBubbleIcon(BkBasket2.Inst.GetCurrentModel().m_ModelNameStr, m_CurrentColumn+1, null);
                        }
                        else
                        {
                            if (m_BubbleInHand != null)
                                GameObject.Destroy(m_BubbleInHand.gameObject);

                            m_BubbleInHand = BkBubbleMgr.Inst.CreateBubbleInt(val, BkBasket2.Inst.GetCurrentModel().GetColor(), null);
                        }

						// The bubble is parented to the hand object so it follows it even before
						// MoveBubble places it.
						m_BubbleInHand.transform.parent = m_GO.transform;
						m_BubbleInHand.transform.localPosition = m_PosTxtInBubble;
                        m_BubbleInHand.SetLeftSideBubble(false);
                    }

                    m_ValueInBubble = NewValueInBubble;
                }

                CollectNewItem(m_HandPos);

                DoSubtractItem(m_HandPos);

                MoveLItem(m_HandPos);

                if (m_GO != null)
                    if (m_GO.activeInHierarchy)
                        MoveBubble();

                BkLevel.Inst.m_TransfoMgr.DoTransfoFx(this);
            
            } // multitouch

            if (m_TouchMgr.CurrentState == MultiTouchMgr.TouchState.ClickUp)
            {
                SetHandOnOff(false);
                // Resetting to 0 means the next pickup switches the hand back on through the
                // bubble branch.
                m_ValueInBubble = 0;

                // When the transfo manager consumes the release, the hand does not drop the items
                // itself.
                if (BkLevel.Inst.m_TransfoMgr.ReleaseHand(this)) return;
                
                ReleaseLItem();
            }
        
            // Runs every frame, with or without a touch, so the arrow is hidden as soon as its
            // conditions fail.
            UpdateShowArrowSubtract();
        }

        // create a hand
        public virtual GameObject CreateHandObject(Vector3 _Pos, float _Scale) 
		{
			// Returns null when the hand model was not found in the scene; callers then keep m_GO
			// null and skip positioning.
			GameObject res = null;
			
			if (m_HandModel)
			{                
                res = BkBasket2.Inst.instantiator.InstantiatePrefab( m_HandModel );
				res.transform.parent = BkModelBk.m_CreatedLevelDir.transform;
				res.transform.localPosition = _Pos;
				res.transform.localScale = new Vector3(_Scale, _Scale, _Scale);
			}
			
			return res;
		}

        void CreateHand()
        {
            if (m_GO == null)
            {
                m_GO = CreateHandObject(m_HandPos, 1.0f);
                SetHandOnOff(false);
            }

            // Zero makes the first collected item switch the hidden hand on in Update.
            m_ValueInBubble = 0;

            BkTransfo2 transfoClicked = BkLevel.Inst.m_TransfoMgr.FindTransfoInternal(m_HandPos);
            BkTray trCurrentTray;

            if (transfoClicked != null && transfoClicked.m_IsOn)
            {
                trCurrentTray = BkLevel.Inst.m_TrayMgr.GetTray(transfoClicked.m_ColumnPowerLow, 0);

                m_LItem.AddRange(transfoClicked.m_LItem);
                transfoClicked.m_LItem.Clear();
            }
            else
            {
                trCurrentTray = BkLevel.Inst.m_TrayMgr.FindTray(m_HandPos);
            }

            // With no tray, the compatible list is empty, so CollectNewItem and DoSubtractItem
            // find nothing and m_CurrentColumn keeps its previous value.
            if (trCurrentTray == null)
            {
                m_LCompatibleTray = new List<BkTray>();
                return;
            }
            
            m_LCompatibleTray = BkLevel.Inst.m_TrayMgr.FindLCompatibleTray(trCurrentTray);

            // trCurrentTray is known to be non-null here; a click elsewhere has already returned.
            m_CurrentColumn = trCurrentTray.m_ColumnPower;

            // Prepares the transfo effects for the column just picked, before DoTransfoFx runs
            // later in the same frame.
            BkLevel.Inst.m_TransfoMgr.PrepareTransfoFx(trCurrentTray.m_ColumnPower);
        }

        void CollectNewItem(Vector3 PosMouse)
        {
            if (m_State == State.MoveAttract)
            {
                // With the one-item option, collection happens only while the hand is empty.
                if (m_LItem.Count < 1 || !BkBasket2.Inst.GetOption().m_MaxOneItemInHand)
                {
                    bool CanCollectMore = true;

                    // The cap leaves room for items already waiting in the transfo above, e.g. 3
                    // there allow 7 in hand, so the pair never exceeds ten.
                    int maxItemInHand = 10;
                    BkTransfo2 transfoSup = BkLevel.Inst.m_TransfoMgr.GetTransfoSup(m_CurrentColumn);

                    if (transfoSup != null)
                    {
                        maxItemInHand -= transfoSup.m_LItem.Count;
                    }

                    if (BkBasket2.Inst.GetOption().m_MaxOneItemInHand) maxItemInHand = 1;

                    // Each pass takes at most one item, from the first tray that has one in range,
                    // then repeats until a pass finds nothing or the cap is reached; one frame can
                    // sweep up a whole cluster.
                    while (CanCollectMore) // as long as we collect something
                    {
                        CanCollectMore = false;

                        if (m_MaxInHand == MaxInHand.NoLimit || m_LItem.Count < maxItemInHand)
                        {
                            foreach (BkTray t in m_LCompatibleTray)
                            {
                                BkItemBase ibf = t.m_TrayItemMgr.FindNearest(PosMouse, m_CollectionDist, null);
                                // Zero or negative items and items still animating are not picked
                                // up; negative ones are handled by DoSubtractItem instead.
                                if (ibf != null && ibf.m_Value > 0 && !ibf.m_IsInAnimation)
                                {
                                    BkSoundMgr.Inst.PlaySound("HandCollect", 0.1f);
                                    t.m_TrayItemMgr.RemoveItem(ibf);
                                    // Physics is turned off so the item follows the hand instead
                                    // of falling.
                                    ibf.ActivatePhysic(false);
                                    ibf.m_IsInHand = true;

                                    ApItemApple apple = ibf as ApItemApple;
                                    if (apple != null) apple.SmallTilt(0);

                                    m_LItem.Add(ibf);
                                    CanCollectMore = true;
                                    break;
                                }
                            }
                        }
                    }
                }
            } // if (m_State == State.MoveAttract)
        }

        // return true if something is subtracted
        bool DoSubtract_OneItemSetToZero(BkItemBase tib, BkTray tr)
        {
            // Cancels a negative tray item against one held item: the tray item becomes a zero
            // copy, and both originals are destroyed. It needs at least one item in hand.
            if (tib != null && tib.m_Value < 0.0f && m_LItem.Count > 0)
            {
                // into zero
                BkItemBase zero = tib.CopyToZero(BkBasket2.Inst.GetCurrentModel());
                zero.SetIsInBasket(true);
                zero.ActivatePhysic(false);

                // z
                Vector3 locPos = zero.GetLocalPos();
                // Depth follows height, e.g. y = 2 gives z = -0.08, so lower zeros draw in front.
                locPos.z = -0.1f + locPos.y * 0.01f;

                zero.SetLocalPos( locPos );

                // With a null tray, PlaceItemInTray finds the tray from the zero's own position.
                PlaceItemInTray(zero, null);

                BkSoundMgr.Inst.PlaySound("SubToZero", 0.1f);

                tib.Destroy();

                tr.m_TrayItemMgr.RemoveItem(tib);

                // The first held item is the one spent, whichever held item was near the tray
                // item.
                m_LItem[0].Destroy();
                m_LItem.RemoveAt(0);
                
                return true;
            }

            return false;
        }

        /// <summary>
        /// For each compatible tray, at most one cancellation per frame: it first searches near
        /// each held item in order, then falls back to the mouse position.
        /// </summary>
        void DoSubtractItem(Vector3 PosMouse)
        {
            // subtract
            if (m_State == State.MoveAttract)
            {
                if (m_LItem.Count >= 1)
                {
                    foreach (BkTray t in m_LCompatibleTray)
                    {
                        bool HasDoneOne = false;

                        for (int i = 0; i < m_LItem.Count; i++)
                        {
                            BkItemBase tib = t.m_TrayItemMgr.FindNearest(m_LItem[i].GetPos(), m_CollectionDist, null);

                            if (DoSubtract_OneItemSetToZero(tib, t))
                            {
                                HasDoneOne = true;
                                break;
                            }
                        }

                        // nothing near the items in hand : use mouse position
                        if (!HasDoneOne)
                        {
                            BkItemBase tib = t.m_TrayItemMgr.FindNearest(PosMouse, m_CollectionDist, null);

                            DoSubtract_OneItemSetToZero(tib, t);
                        }
                    }
                }
            }
        }

        void UpdateShowArrowSubtract()
        {
            GameObject go = BkBasket2.Inst.m_ArrowToCarrySubstract;
            // Hidden first so that any failed condition below leaves it off.
            go.SetActive(false);

            if (BkBasket2.Inst.m_IsOpen 
                && BkBasket2.Inst.GetOption().m_ShowArrowToCarry         
                && !BkBasket2.Inst.CurrentIsAddition()
                && m_LItem.Count>0)
            {
                BkTransfo2 transfoInf = BkLevel.Inst.m_TransfoMgr.GetTransfoInf(m_CurrentColumn);

                // The arrow shows only over an active lower transfo that the transfo manager says
                // must open for the column below.
                if (transfoInf != null && transfoInf.m_IsOn
                    && BkBasket2.Inst.GetLevel().m_TransfoMgr.MustOpenTransfoInSubstraction(this, m_CurrentColumn-1))
                {
                    Vector3 tpos = transfoInf.GetPos();

                    // Only x is taken from the transfo; the arrow keeps its own height and depth.
                    Vector3 pos = go.transform.position;
                    pos.x = tpos.x;

                    go.SetActive(true);
                    go.transform.position = pos;
                }
            }
        }

        void MoveBubble()
        {
            if (m_BubbleInHand != null && m_LItem.Count > 0)
            {
                Vector3 pos = Vector3.zero;
                for (int i = 0; i<m_LItem.Count; i++)
                {
                    pos += m_LItem[i].transform.position;
                }
                // Average of the held items' positions, e.g. items at x = 0 and x = 2 put the
                // bubble at x = 1 plus the offset.
                pos = (1.0f / m_LItem.Count) * pos;

				m_BubbleInHand.transform.position = pos + m_PosTxtInBubble;
            }
        }

        public void MoveLItem(Vector3 PosMouse)
        {
            // Trays are refreshed first so the snap below uses the current compatible set.
            BkLevel.Inst.m_TrayMgr.UpdateLCompatibleTray(ref m_LCompatibleTray);

            // Outside a transfo, the target snaps to the nearest point of a compatible tray,
            // keeping the cluster over a legal drop zone.
            if (!BkLevel.Inst.m_TransfoMgr.IsInTransfo())
            {               
                PosMouse = BkTrayMgr.FindNearestCompatiblePos(m_LCompatibleTray, PosMouse);
            }

                Vector3 mypos, myDistPos, myNewPos, destination;
            bool InChest = BkLevel.Inst.m_TrayMgr.IsInOneChest(PosMouse);
            BkTray chestTray = BkLevel.Inst.m_TrayMgr.GetChest(0);
            // Cluster spread is a quarter of chest 0's inner height, e.g. height 4 gives radius 1
            // for PosInDice.
            float chestRaduis = (chestTray.GetGlobalInternMax().y - chestTray.GetGlobalInternMin().y)*0.25f;

            for (int i = 0; i < m_LItem.Count; i++)
            {         
                mypos = m_LItem[i].m_GO.transform.position;  
                // Each item's slot is its dice position around the target, pushed 4.1 toward the
                // camera.
                destination = PosMouse + BkHandFunc.PosInDice(i, m_LItem.Count, chestRaduis)+ new Vector3(0,0,-4.1f);  
                                                                                       
                myDistPos = destination - mypos;

                // When speed×deltaTime reaches 1 (frames longer than 1/15 s) items snap, so easing
                // never overshoots.
                if (m_HandSpeed * Time.deltaTime > 1)
                    myNewPos = destination;
                else
                    myNewPos = mypos + myDistPos * m_HandSpeed * Time.deltaTime;
                
                m_LItem[i].m_GO.transform.position = myNewPos;

                if (InChest)
                {
                    // Shaking tells the player the drop will land in a chest.
                    m_LItem[i].FX_Shake(Time.time);
                }
            }
        }

        void ReleaseLItem() 
        {           
            if (m_LItem.Count > 0)
            {
                // Nothing is released from an empty hand, so no sound or action is queued.
                CreateReleaseHandAction();
            }
		}
		
        // powers of ten
        public void ChangeHandToSup(int _NewColumn)
        {
            BkSoundMgr.Inst.PlaySound("cut", 0.4f);

            // Model type is taken from the absolute total before any item is removed.
            BkItemBase.ModelType modelType = BkItemBase.GetModelType( Mathf.Abs(CountValueInHand()) );

            // Integer division counts whole tens, e.g. 13 held items give 1: ten are destroyed and
            // the other 3 are released to a tray.
            int newNbItemInHand = CountItemInHand() / 10;

            for (int i = 0; i < newNbItemInHand * 10; i++)
            {
                BkBasketFunc.DestroyGameObject(m_LItem[i].m_GO);
            }
            m_LItem.RemoveRange(0, newNbItemInHand * 10);

            // The release empties m_LItem, so the new higher-column items below are the only ones
            // left in hand.
            ReleaseLItem();            

            BkTray trCurrentTray = BkLevel.Inst.m_TrayMgr.FindTray(m_HandPos);

            if (trCurrentTray != null)
            {
                m_LCompatibleTray = BkLevel.Inst.m_TrayMgr.FindLCompatibleTray(trCurrentTray);

                for (int j = 0; j < newNbItemInHand; j++)
                {
                    BkItemBase ib = BkBasket2.Inst.GetCurrentModel().CreateItem(BkModelBk.m_CreatedItemDir, Vector3.zero, _NewColumn, modelType);

                    ib.transform.position = m_HandPos;
                    ib.ActivatePhysic(false);
                    ib.SetIsInBasket(true);
                    m_LItem.Add(  ib  );
                }
            }            

            // The column moves up even when no tray is found and no new item is created.
            m_CurrentColumn += 1;                       
        }
        
        // 1 item
        public void ChangeHandToInf(int _NewColumn) 
        {
            // An empty hand has nothing to break, so the column is left unchanged.
            if(m_LItem.Count < 1) return;
            
            BkSoundMgr.Inst.PlaySound("cut", 0.4f);

            int newNbItemInHand = CountItemInHand();

            BkItemBase.ModelType modelType = BkItemBase.GetModelType(Mathf.Abs(CountValueInHand()));
            
            // NoLimit breaks every held item into ten, e.g. 3 items become 30. Max10 breaks only
            // the first and releases the rest, leaving ten in hand.
            if (m_MaxInHand == MaxInHand.NoLimit)
            {
                for (int i = 0; i < m_LItem.Count; i++)
                {
                    BkBasketFunc.DestroyGameObject(m_LItem[i].m_GO);
                }
                m_LItem.Clear();
            }
            else
            {
                BkBasketFunc.DestroyGameObject(m_LItem[0].m_GO);
                m_LItem.RemoveAt(0);

                // move 
                Vector3 p = BkLevel.Inst.m_TransfoMgr.GetLeftTransfoInf();
                // The remaining items are shifted to the left lower transfo's x before release, so
                // they drop over that column.
                for (int i = 0; i < m_LItem.Count; i++)
                {
                    Vector3 pos = m_LItem[i].transform.position;
                    pos.x = p.x;
                    m_LItem[i].transform.position = pos;
                }

                ReleaseLItem();

				// Only the one broken item is replaced by ten.
				newNbItemInHand = 1;
            }
                       
            BkTray trCurrentTray = BkLevel.Inst.m_TrayMgr.FindTray(m_HandPos);            

            if (trCurrentTray != null)
            {
                m_LCompatibleTray = BkLevel.Inst.m_TrayMgr.FindLCompatibleTray(trCurrentTray);

                for (int j = 0; j < newNbItemInHand; j++)
                {
                    for (int i = 0; i < 10; i++)
                    {
                        BkItemBase ib = BkBasket2.Inst.GetCurrentModel().CreateItem(BkModelBk.m_CreatedItemDir, m_HandPos, _NewColumn, modelType);

                        ib.transform.position = m_HandPos;
                        ib.ActivatePhysic(false);
                        ib.SetIsInBasket(true);

                        m_LItem.Add( ib  );
                    }
                }
            }            

            // Like ChangeHandToSup, the column changes even when no tray lay under the hand.
            m_CurrentColumn -= 1;
            
        }

        public void SetLItemScale(float _Sc)
        {
            for (int i = 0; i < m_LItem.Count; i++)
            {
                m_LItem[i].m_GO.transform.localScale = new Vector3(_Sc, _Sc, _Sc);
            }
        }

        public void ShowLItem(bool _b)
        {
            for (int i = 0; i < m_LItem.Count; i++)
            {
                m_LItem[i].m_GO.SetActive(_b);
            }
        }

        public void SetHandOnOff(bool _b)
        {
            if (m_GO)
            {
                m_GO.SetActive(_b);
            }
        }

        /// <summary>
        /// Sum of item values; it can be negative when negative items are held.
        /// </summary>
        public float CountValueInHand()
        {
            float ret = 0.0f;
            for(int i = 0; i<m_LItem.Count; i++)
            {
                ret += m_LItem[i].m_Value;
            }

            return ret;
        }

        public int CountItemInHand()
        {
            return m_LItem.Count;
        }

        public void RemoveDestroyedItems()
        {
            // Runs first in Update so later steps never touch items that were destroyed elsewhere.
            m_LItem.RemoveAll(i => !i.isAlive());
        }

        #region action "ReleaseLItem()" FinalActionMgr "ActionReorderTray"
        BkTray FindCurrentTray(Vector3 _Pos)
        {
            // Snaps to a compatible tray first, so a drop between trays lands in the nearest
            // allowed one.
            Vector3 NewPos = BkTrayMgr.FindNearestCompatiblePos(m_LCompatibleTray, _Pos);
            return BkLevel.Inst.m_TrayMgr.FindTray(NewPos);
        }

        public void PlaceItemInTray(BkItemBase _ib, BkTray trayItem)
        {
            // With no tray given, the item's own position picks the nearest compatible tray.
            if (trayItem == null)
            {
                Vector3 posIb = _ib.GetPos();
                Vector3 pos = BkTrayMgr.FindNearestCompatiblePos(m_LCompatibleTray, posIb);
                trayItem = BkLevel.Inst.m_TrayMgr.FindTray(pos);
            }
            trayItem.m_TrayItemMgr.AddItem(_ib);
            // Clearing the flag hands ownership back to the tray.
            _ib.m_IsInHand = false;
        }
        
        void CreateReleaseHandAction()
        {
            BkTray trayItem = FindCurrentTray(m_HandPos);

            // Chests get a single reorder action for the whole tray; other trays get one move
            // animation per item.
            if(trayItem is BkTrayChest)
            {
                BkSoundMgr.Inst.PlaySound("HandReleaseInChest", 0.2f);

                 int nbItemInHand = m_LItem.Count;

                if (BkBasket2.Inst.GetGuideMode() == BkOption.GuideMode.HelpCarry)
                {
                    int currChestNb = trayItem.m_TrayItemMgr.CountNbItem();

                    if(nbItemInHand + currChestNb > 9)
                    {
                        BkTray nextTray = BkLevel.Inst.m_TrayMgr.GetTray(trayItem.m_ColumnPower, 1);
                        for(int i = 0; i < currChestNb; ++i)
                        {
                            // Index 0 is taken each time because removal shifts the remaining
                            // items down.
                            BkItemBase movedItem = trayItem.m_TrayItemMgr.GetItem(0);
                            trayItem.m_TrayItemMgr.RemoveItem(movedItem);
                            nextTray.m_TrayItemMgr.AddItem(movedItem);
                        }

                        trayItem = nextTray;
                    }
                }
                
                // released from an hand :  could be a BkTrayChest or BkTrayRow
                for (int i = 0; i < nbItemInHand; i++)
                {
                    // the hand is finally empty
                    PlaceItemInTray(m_LItem[i], trayItem);
                }

                // Uses m_CurrentColumn as it is at release, i.e. before ChangeHandToSup or
                // ChangeHandToInf change it.
                BkActionReorderTray action = new BkActionReorderTray(trayItem, m_CurrentColumn, BkBasket2.Inst.GetCurrentModel());
                m_ActionMgr.Add(action);
            }
            else
            {
                BkSoundMgr.Inst.PlaySound("HandRelease", 0.2f);

                // action move                
                for (int i = 0; i < m_LItem.Count; i++)
                {
                    // the hand is finally empty
                    PlaceItemInTray(m_LItem[i], null);

                    // Each item is already in its tray; the action animates it from the hand
                    // position.
                    BkActionHandMoveAfterRelease action = new BkActionHandMoveAfterRelease(m_LItem[i], m_HandPos, m_LCompatibleTray);
                    m_ActionMgr.Add(action);
                }
            }

            // Cleared last, after every item has been handed to a tray.
            m_LItem.Clear();
        }
        #endregion
    }
}
