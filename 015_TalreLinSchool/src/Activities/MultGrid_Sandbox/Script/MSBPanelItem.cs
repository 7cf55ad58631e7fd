/*
 * Builds a 10 by 10 grid of MSBItem cells on a panel and edits it with pointer strokes. Pointer
 * down chooses a draw action from the pressed cell, the mode and the toggles. Drag applies that
 * action to every cell crossed, recording each one in m_P2Mgr. When the drag ends in apple mode,
 * if the recorded cells outline a rectangle, the inside is filled too. In apple mode, groups are
 * handled by an MSBGroupMgr on the same object; in the other mode, cells show numbers. The count
 * methods are polled by other components.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Zenject;
using TalreLin.School.Core;
using TalreLin.School.Activities;
using TalreLin.Commands;
using TalreLin.School.Core.Tools;
using TalreLin.School.Core.Activities.Sandbox;

namespace TalreLin.School.Activities.MultGrid_Sandbox.Script{
    public class MSBPanelItem: MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler, IPointerDownHandler, IPointerUpHandler {

        public enum StateDraw {
            AddItem,
            RemoveItem,
            AddBroken,
            RemoveBroken,
            AddGroup, 
            RemoveGroup
        }

        /// <summary>
        /// True means sprites and groups; false means numbered cells, with the press stamped with
        /// the drag id.
        /// </summary>
        [SerializeField]
        bool                        m_IsModeApple = true;
		[SerializeField]
		MSBItem                     m_ItemModel;
		[SerializeField]
		Transform                   m_ItemDirectory;
        [SerializeField]
        Toggle                      m_ToggleItem;
        [SerializeField]
        Toggle                      m_ToggleGroup;
        [SerializeField]
        Toggle                      m_ToggleBreak;

		/// <summary>
		/// Indexed as i + j * 10, where i is the column and j is the row from the bottom.
		/// </summary>
		List<MSBItem>               m_LItem = new List<MSBItem>(100);
		int                         m_WidthItem = 10;
        int                         m_HeightItem = 10;
        /// <summary>
        /// Goes up on each press in number mode and is stamped on the pressed cell, so DrawPoint
        /// skips that cell for the rest of the drag.
        /// </summary>
        int                         m_LastDragCounterID = 0;

        [Inject]
        private                     IInstantiator instantiator;

        /// <summary>
        /// Holds the cells of the current stroke. OnPointerDown resets it and DrawPoint adds to it.
        /// </summary>
        MSBP2Mgr                    m_P2Mgr = new MSBP2Mgr();
        StateDraw                   m_StateDraw;
        bool                        m_LItemCreationDone = false;
        Vector2                     m_LastMousePosition;
        bool                        m_IsDragging = false;


        private float m_SizePanelW;
        private float m_SizePanelH;
        private MSBGroupMgr m_GroupMgr;

        /// <summary>
        /// Half extents of the grid in world units, measured from the world origin.
        /// </summary>
        Vector2 m_RadiusPannel;
        Vector2 m_SizeItem;

	/// <summary>
	/// Scales the panel size by the camera's orthographic size over 600. For example, a size of 5
	/// and a 600 by 600 rect give a radius of 5 by 5 and items 1 unit wide, which is 10 items
	/// across.
	/// </summary>
	void Start() {
            RectTransform lRect = GetComponent<RectTransform>();
            m_RadiusPannel.x = Camera.main.orthographicSize * lRect.rect.width / 600;
            m_RadiusPannel.y = Camera.main.orthographicSize * lRect.rect.height / 600;
            m_SizeItem.x = m_SizeItem.y = m_RadiusPannel.y / 5;

            m_GroupMgr = GetComponent<MSBGroupMgr>();



        }

		/// <summary>
		/// The items are created on the first frame rather than in Start, after m_SizeItem is
		/// known. The group manager is initialised once those items exist. After that, groups are
		/// tested on every frame in apple mode.
		/// </summary>
		void Update() {
            if (!m_LItemCreationDone) {
                Start_LItem();
                if (m_IsModeApple) {
                    m_GroupMgr.Init(this);
                }
            }
            if (m_IsModeApple) {
                m_GroupMgr.TestAllGroup();
            }
		}
 
 
        /// <summary>
        /// The model is activated only while cloning so that the clones start active, then hidden
        /// again. Each clone k goes to column k % 10 and row k / 10. Resetting the counter makes
        /// the next cell turned Alive be numbered 1.
        /// </summary>
        void Start_LItem () {
            m_LItemCreationDone = true;
			m_ItemModel.SetSize(m_SizeItem);
		    m_ItemModel.gameObject.SetActive(true);
			for(int k = 0 ; k < 100 ; k++){
				MSBItem lItem = instantiator.InstantiatePrefabForComponent<MSBItem>(m_ItemModel);
				lItem.ShowText(! m_IsModeApple);
                lItem.SetState(MSBItem.State.Invisible);
				lItem.transform.localPosition = ComputePos(k%m_WidthItem,k/m_WidthItem);
				lItem.transform.parent = m_ItemDirectory;
				m_LItem.Add(lItem);
			}
		    m_ItemModel.gameObject.SetActive(false);
            MSBItem.m_Counter = 1;
        }

        /// <summary>
        /// Samples 11 evenly spaced screen points from the new position back to the old one and
        /// converts each to a cell. It starts with the new cell and skips a cell equal to the
        /// previous one, so a fast drag still visits every cell in between.
        /// </summary>
        List<Vector2> TraceBetweenPoints(Vector2 OldPoint, Vector2 NewPoint) {
            ComputePijFromScreenPos(OldPoint);
            Vector2 lNew = ComputePijFromScreenPos(NewPoint);

            List<Vector2> ldata = new List<Vector2>();
            ldata.Add(lNew);

            Vector2 delta = OldPoint - NewPoint;
            Vector3 tmppos;
            Vector2 datapos;

            for (int k = 0; k < 11; k++) {
                tmppos = NewPoint + delta * k / 10;
                datapos = ComputePijFromScreenPos(tmppos);
                if (datapos == OldPoint) {
                    break;
                }
                if (datapos == ldata[ldata.Count - 1]) {
                    continue;
                }
                ldata.Add(datapos);
            }
            return ldata;
        }

        /// <summary>
        /// Records the cell in the stroke before applying the current action to it.
        /// </summary>
        void DrawPoint(Vector2 Pij) {

		    m_P2Mgr.Add(Pij);

			MSBItem lItem = GetItem(Pij);
		
		    // In number mode, the cell stamped at pointer down is left alone, so the press is not
		    // applied twice during the drag.
		    if(! m_IsModeApple) {
                if (lItem != null && lItem.m_LastDragID != m_LastDragCounterID) {
                    if (m_StateDraw == StateDraw.AddItem) {
                        lItem.SetState(MSBItem.State.Alive);
                    }

                    if (m_StateDraw == StateDraw.AddBroken) {
                        if (lItem.GetState() == MSBItem.State.Alive) {
                            lItem.SetState(MSBItem.State.Broken);
                        }
                    }
                    if (m_StateDraw == StateDraw.RemoveBroken) {

                        if (lItem.GetState() == MSBItem.State.Broken) {
                            lItem.SetState(MSBItem.State.Alive);
                        }
                    }
                }
		    }
		    else  {
			    if(m_StateDraw == StateDraw.AddItem){
				    lItem.SetState(MSBItem.State.Alive);
			    }
			    if(m_StateDraw == StateDraw.RemoveItem){
				    lItem.SetState(MSBItem.State.Invisible);
			    }
				if(lItem.GetState() != MSBItem.State.Invisible){
                    if (m_StateDraw == StateDraw.AddBroken) {
                        lItem.SetState(MSBItem.State.Broken);
                    }
                    if (m_StateDraw == StateDraw.RemoveBroken) {
                        lItem.SetState(MSBItem.State.Alive);
                    }
                    if (m_StateDraw == StateDraw.AddGroup) {
                        m_GroupMgr.TryExtendCurrentGroup(Pij);
                    }
                    if (m_StateDraw == StateDraw.RemoveGroup) {
                        m_GroupMgr.Clear(Pij);
                    }
                }
		    }
        }

        /// <summary>
        /// Applies the action along the path since the last event and then stores the new position
        /// for the next one.
        /// </summary>
        void IDragHandler.OnDrag(PointerEventData eventData) {
            ComputePijFromScreenPos(eventData.position);
            List<Vector2> LldataTraceBetweenPoint = TraceBetweenPoints(m_LastMousePosition, eventData.position);

            for (int k = 0; k < LldataTraceBetweenPoint.Count; k++){
                DrawPoint(LldataTraceBetweenPoint[k]);
            }
            m_LastMousePosition = eventData.position;
        }
        /// <summary>
        /// Starts a new stroke at the pressed cell and fixes the action for the whole drag.
        /// </summary>
        void IPointerDownHandler.OnPointerDown(PointerEventData eventData) {
            m_IsDragging = false;
            Vector2 Pij = ComputePijFromScreenPos(eventData.position);
            m_LastMousePosition = eventData.position;

		    MSBItem lItem = GetItem(Pij);
		    m_P2Mgr.Init(Pij);

		    MSBItem.State lState = lItem.GetState();

            // In number mode each press cycles the cell: Invisible becomes Alive, Alive becomes
            // Broken, and Broken becomes Alive again.
            if (! m_IsModeApple) {
                m_LastDragCounterID++;
                if (lItem != null) {

                    lItem.m_LastDragID = m_LastDragCounterID;

                    if (lItem.GetState() == MSBItem.State.Invisible) {
                        m_StateDraw = StateDraw.AddItem;
                        lItem.SetState(MSBItem.State.Alive);
                    }else {
                        if (lItem.GetState() == MSBItem.State.Alive) {
                            m_StateDraw = StateDraw.AddBroken;
                            lItem.SetState(MSBItem.State.Broken);
                        } else {
                            m_StateDraw = StateDraw.RemoveBroken;
                            lItem.SetState(MSBItem.State.Alive);
                        }
                    }
                }
            }
            else {
                // In apple mode the toggles are checked in order: items, then break, then group.
                if (m_ToggleItem.isOn) {
                    if (lState == MSBItem.State.Invisible) {
                        m_StateDraw = StateDraw.AddItem;
                        lItem.SetState(MSBItem.State.Alive);
                        return;
                    } 
                    m_StateDraw = StateDraw.RemoveItem;
                    lItem.SetState(MSBItem.State.Invisible);
                    return;
                }
			    if(m_ToggleBreak.isOn){
				    // Pressing an Invisible cell selects AddBroken without changing that cell, so
				    // only visible cells crossed later are broken.
				    if(lState == MSBItem.State.Invisible || lState == MSBItem.State.Alive){
					    m_StateDraw = StateDraw.AddBroken;
					    if (lState == MSBItem.State.Alive) {
						    lItem.SetState(MSBItem.State.Broken);
					    }
				    } else {
					    m_StateDraw = StateDraw.RemoveBroken;
					    lItem.SetState(MSBItem.State.Alive);
				    }
			    }
                else if (m_ToggleGroup.isOn) {
                    if (m_GroupMgr.IsInOneGroup(Pij)) {
                        m_StateDraw = StateDraw.RemoveGroup;
                        m_GroupMgr.Clear(Pij);
                    } 
                    else {
                        m_StateDraw = StateDraw.AddGroup;
                        m_GroupMgr.StartGroup(Pij);
                    }
                }
            }
        }

        /// <summary>
        /// Applies the group action to the cell under the pointer when the drag starts.
        /// </summary>
        void IBeginDragHandler.OnBeginDrag(PointerEventData eventData) {
            m_IsDragging = true;
            if (m_IsModeApple) {
                Vector2 Pij = ComputePijFromScreenPos(eventData.position);
                if (m_StateDraw == StateDraw.AddGroup) {
                    m_GroupMgr.TryExtendCurrentGroup(Pij);
                }
                if (m_StateDraw == StateDraw.RemoveGroup) {
                    m_GroupMgr.Clear(Pij);
                }
            }
        }
        /// <summary>
        /// Fills the inside of the stroke only when the stroke outlines a rectangle. The outline
        /// cells were already handled by DrawPoint.
        /// </summary>
        void IEndDragHandler.OnEndDrag(PointerEventData eventData) {
            if (m_IsModeApple)
            {
                if (m_StateDraw == StateDraw.AddGroup)
                {
                    if (m_P2Mgr.ComputeIsARect())   {
                        FillRect_Group(m_P2Mgr, true);
                    }
                    m_GroupMgr.ShowInfo();
                }
                if (m_StateDraw == StateDraw.RemoveGroup) {
                    if (m_P2Mgr.ComputeIsARect()) {
                        FillRect_Group(m_P2Mgr, false);
                    }
                    m_GroupMgr.RewriteAllGroupInfo();
                }
                if (m_StateDraw == StateDraw.AddItem && m_P2Mgr.ComputeIsARect()) {
                    FillRect(m_P2Mgr, MSBItem.State.Alive, MSBItem.State.Invisible);
                }
                // Runs two passes so that both Alive and Broken cells become Invisible.
                if (m_StateDraw == StateDraw.RemoveItem && m_P2Mgr.ComputeIsARect()) {
                    FillRect(m_P2Mgr, MSBItem.State.Invisible, MSBItem.State.Alive);
                    FillRect(m_P2Mgr, MSBItem.State.Invisible, MSBItem.State.Broken);
                }
                if (m_StateDraw == StateDraw.AddBroken && m_P2Mgr.ComputeIsARect()) {
                    FillRect(m_P2Mgr, MSBItem.State.Broken, MSBItem.State.Alive);
                }
                if (m_StateDraw == StateDraw.RemoveBroken && m_P2Mgr.ComputeIsARect()) {
                    FillRect(m_P2Mgr, MSBItem.State.Alive, MSBItem.State.Broken);
                }
            }
        }

        /// <summary>
        /// A plain click on a cell with AddGroup still shows the group info, because OnEndDrag does
        /// this only for drags.
        /// </summary>
        void IPointerUpHandler.OnPointerUp(PointerEventData eventData) {
            if (!m_IsDragging && m_StateDraw == StateDraw.AddGroup) {
                m_GroupMgr.ShowInfo();
            }
            if (m_StateDraw == StateDraw.RemoveGroup) {
                m_GroupMgr.RewriteAllGroupInfo();
            }
        }

        /// <summary>
        /// Covers only the cells strictly inside the bounds and changes only cells currently in
        /// _StateTarget. For example, Left 2, Right 5, Bottom 1, Top 4 visits i from 3 to 4 and j
        /// from 3 to 2, which is a 2 by 2 block.
        /// </summary>
        void FillRect(MSBP2Mgr _P2Mgr, MSBItem.State _State, MSBItem.State _StateTarget){
    		for(int j = _P2Mgr.Top - 1; j > _P2Mgr.Bottom; j--) {
    			for(int i = _P2Mgr.Left + 1; i < _P2Mgr.Right; i++) {
    				if(GetItem(i,j).GetState() == _StateTarget) {
    					GetItem(i,j).SetState(_State);
    				}
    			}
    		}
        }

        /// <summary>
        /// Uses the same strictly inside range as FillRect, adding or clearing group membership
        /// cell by cell.
        /// </summary>
        void FillRect_Group(MSBP2Mgr _P2Mgr, bool _Add) {
            for (int i = _P2Mgr.Left + 1; i < _P2Mgr.Right; i++) {
                for (int j = _P2Mgr.Bottom + 1; j < _P2Mgr.Top; j++) {
                    if (_Add) {
                        m_GroupMgr.TryExtendCurrentGroup(new Vector2(i, j));
                    } else {
                        m_GroupMgr.Clear(new Vector2(i, j));
                    }
                }
            }
        }

        /// <summary>
        /// Counts every cell that is not Invisible, which includes Broken cells.
        /// </summary>
        public int CountTotal() {
		    int n = 0;
		    for(int k = 0 ; k < m_LItem.Count ;  k++) {
			    if (m_LItem[k].GetState() != MSBItem.State.Invisible) {
			        n++;
			    }
		    }
		    return n;
        }
		public int CountBroken() {
			int n = 0;
			for(int k = 0 ; k < m_LItem.Count ;  k++) {
				if (m_LItem[k].GetState() == MSBItem.State.Broken) {
					n++;
				}
			}
			return n;
		}
		/// <summary>
		/// Returns 0 when the component has no MSBGroupMgr.
		/// </summary>
		public int CountInGroup() {
		    if (m_GroupMgr == null) {
		        return 0;
		    }
		    return m_GroupMgr.CountInGroup();
		}

		public float GetItemSize() {
            return m_SizeItem.x;
		}

		/// <summary>
		/// Rounds to a cell, so the coordinates must already lie between 0 and 9.
		/// </summary>
		public MSBItem GetItem(Vector2 Pij){
			int i = Mathf.RoundToInt(Pij.x);
			int j = Mathf.RoundToInt(Pij.y);
			return m_LItem[i + j * m_WidthItem];
		}
		public MSBItem GetItem(int i, int j){
			return m_LItem[i + j * m_WidthItem];
		}
		public MSBItem GetItem(MSBP2Mgr.P2 P){
			return m_LItem[P.i + P.j * m_WidthItem];
		}
		/// <summary>
		/// Gives the centre of cell (i, j). With a radius of 5, i = 0 gives x = -5 + 0.5 * 10 / 10
		/// = -4.5. A z of -1 places the items in front.
		/// </summary>
		public Vector3 ComputePos( int i , int j){
			return new Vector3(-m_RadiusPannel.x + (i+0.5f) * 2 * m_RadiusPannel.x / m_WidthItem, -m_RadiusPannel.y + (j+0.5f) * 2 * m_RadiusPannel.y / m_HeightItem, -1);
		}
		/// <summary>
		/// Inverts ComputePos and clamps to the 10 columns. For example, x = -4.5 with a radius of
		/// 5 gives 0.5 * 10 / 10 - 0.5, which is 0.
		/// </summary>
		int ComputeI(Vector3 Pos) {
		    return Mathf.RoundToInt(Mathf.Clamp((Pos.x + m_RadiusPannel.x) * m_WidthItem / (2 * m_RadiusPannel.x) - 0.5f, 0, 9));
		}
		int ComputeJ(Vector3 Pos) {
		    return Mathf.RoundToInt(Mathf.Clamp((Pos.y + m_RadiusPannel.y) * m_HeightItem / (2 * m_RadiusPannel.y) - 0.5f, 0, 9));
		}
		Vector2 ComputePij(Vector3 Pos){
			return new Vector2(ComputeI(Pos), ComputeJ(Pos));
		}
		/// <summary>
		/// Converts the screen point through the main camera before mapping it to a cell, so the
		/// result always lies inside the grid.
		/// </summary>
		Vector2 ComputePijFromScreenPos(Vector3 PMouse){
			Vector3 lPos = Camera.main.ScreenToWorldPoint(PMouse);
			return new Vector2(ComputeI(lPos), ComputeJ(lPos));
		}

		/// <summary>
		/// Rebuilds the grid instead of hiding cells, which also restarts the numbering at 1 and
		/// clears the groups.
		/// </summary>
		public void ClearAllItem(){
			for(int k = 0 ; k < m_LItem.Count ; k++){
				m_LItem[k].SetState(MSBItem.State.Invisible);
				Destroy(m_LItem[k].gameObject);
			}
		    m_LItem.Clear();
   		    Start_LItem();
            ClearAllGroup();
            MSBItem.m_Counter = 1;
		}

        public void ClearAllBroken() {
            for (int k = 0; k < m_LItem.Count; k++) {
                if (m_LItem[k].GetState() == MSBItem.State.Broken) {
                    m_LItem[k].SetState(MSBItem.State.Alive);
                }
            }
        }

		public void ClearAllGroup(){
		    if (m_IsModeApple) {
                m_GroupMgr.ClearAllGroup();
            }
		}

		/// <summary>
		/// Rebuilds the grid so that the new items take the new ShowText setting.
		/// </summary>
		public void ChangeMode() {
		    m_IsModeApple = ! m_IsModeApple;
		    ClearAllItem();
		}

        public void Fill25() {
            FillPercent(5, 5);
        }
        public void Fill50() {
            FillPercent(5, 10);
        }
        public void FillAll() {
            FillPercent(10, 10);
        }

        /// <summary>
        /// Sets the bounds one cell outside the wanted block because FillRect's loops exclude them.
        /// Fill25 gives Bottom 4 and Top 10, which is rows 9 to 5 and columns 0 to 4, so 25 cells
        /// at the top left. FillAll gives rows 9 to 0, which is all 100 cells.
        /// </summary>
        public void FillPercent(int _NbLine, int _NbColumn) {
		    ClearAllItem();
		    for(int k = 0 ; k < m_LItem.Count ; k++){
		        Destroy(m_LItem[k].gameObject);
		    }
		    m_LItem.Clear();
            Start_LItem();
		    MSBP2Mgr lP2Mgr = new MSBP2Mgr();
		    lP2Mgr.Bottom = 10-_NbLine-1;
		    lP2Mgr.Top = 10;
		    lP2Mgr.Left = -1;
		    lP2Mgr.Right = _NbColumn;
            FillRect(lP2Mgr, MSBItem.State.Alive, MSBItem.State.Invisible);
        }
	}
}
