/*
 * Holds one basket level: the tray manager, the transfo manager and the hand, reachable through
 * the static Inst set by the constructor. Create must run before Update and FixedUpdate do
 * anything, since both skip while m_TrayMgr is null. It sets the play-area bounds, then builds the
 * trays and the transfos from them. The other methods fill trays from decimal numbers, set chest
 * goals digit by digit, and derive carry or borrow goals and per-column digits from counts.
 */
using System;
using UnityEngine;

namespace VALROVIA.Basket
{
    public class BkLevel
    {
        public static BkLevel Inst;
        public BkTrayMgr m_TrayMgr;
        public BkTransfo2Mgr m_TransfoMgr;
        public BkHand m_Hand;
        /// <summary>
        /// Play-area corners set by Create and used for tray layout and column width.
        /// </summary>
        private Vector3 m_PosMin=new Vector3();
        private Vector3 m_PosMax=new Vector3();

        public BkLevel(MultiTouchMgr _TouchMgr)
        {
            m_Hand = new BkHand(_TouchMgr);
            // The last level constructed becomes the global instance.
            BkLevel.Inst = this;
        }        

        // called from BkEngine
        public void Update()
        {
            if(m_TrayMgr != null)
            {
                // The hand updates before the transfo manager, so the transfos see this frame's
                // held items.
                m_Hand.Update();

                m_TransfoMgr.Update(m_Hand);  
            }
        }

        // called from BkEngine
        public void FixedUpdate()
        {
            if(m_TrayMgr != null) m_TrayMgr.Update();
        }

        #region Level Functions        
        public void Clear()
        {
            // Only grandchildren are destroyed; the direct children of the created node stay as
            // containers.
            GameObject go = GameObject.Find("Basket/Created");
            for(int i=0; i<go.transform.childCount; i++)
            {
                Transform sub = go.transform.GetChild(i);
                for(int j = 0; j < sub.childCount; ++j)
                {
                    UnityEngine.Object.Destroy( sub.GetChild(j).gameObject );
                }
            }            
        }
        
        public void Create(int _NbColumn, int _NbLine)
		{
            // The area is shifted right: x runs from -0.6×max to max, e.g. width 10 gives -2.52 to
            // 4.2. A single column narrows it to 0.25 of the width.
            m_PosMax.x = BkBasket2.Inst.GetSize().x * 0.42f;

            m_PosMax.y = BkBasket2.Inst.GetSize().y * 0.5f;
            if (_NbColumn == 1) m_PosMax.x = BkBasket2.Inst.GetSize().x*0.25f;
            // limit for transfo!
            m_PosMax.z = 0;

            m_PosMin.x = -m_PosMax.x*0.6f;
            m_PosMin.y = -m_PosMax.y;
            m_PosMin.z = -4;
		
            // Old trays are cleared before new ones replace them.
            if (m_TrayMgr != null) m_TrayMgr.Clear();
			m_TrayMgr = new BkTrayMgr(_NbColumn, _NbLine, m_PosMin, m_PosMax);
			
			// transfo
			m_TransfoMgr = new BkTransfo2Mgr(m_TrayMgr);
			// One fewer transfo than columns is requested.
			m_TransfoMgr.CreateTransfo(_NbColumn-1, m_PosMin, m_PosMax, false);
		}
		
		public void AddItemInTray(int WhichColumn, int WhichLine, int Nb, bool _PutInOrder)
		{
			BkTray tr = m_TrayMgr.GetTray(WhichColumn, WhichLine);
			if (tr != null) tr.CreateItem(Nb, _PutInOrder);
		}
		
		/// <summary>
        /// Populate line
		/// </summary>
		/// <param name="WhichLine"></param>
		/// <param name="Nb"></param>
		public void AddItemInLine(int WhichLine, int Nb, bool _DoPacks, bool _PutInOrder)
		{
			int r = Nb;
			if (_DoPacks)
			{
				for(int i=0; i<m_TrayMgr.m_NbColumn; i++) 
				{                   
                    // Each column gets one decimal digit from the lowest up, e.g. 352 puts 2, 5
                    // and 3 in columns 0 to 2; digits above the last column are not added.
                    int val = r % 10;
                    r /= 10;

					AddItemInTray(i, WhichLine, val, _PutInOrder);
				}
            }
			else
			{				
				// Without packs, the whole count goes into column 0 as loose units.
				AddItemInTray(0, WhichLine, Nb, _PutInOrder); 
			}
		}
		
		/// <summary>
		/// Version spéciale pour les soustractions
		/// En effet les retenues ont été enlevés lors de l'affichage, il faut donc spécifier directement la valeur comptée.
		/// </summary>
		/// <param name="WhichLine"></param>
		/// <param name="NbPerColumn"></param>
		public void AddItemInLine(int WhichLine, int[] NbPerColumn, bool _PutInOrder)
		{
			// Only columns present in both the tray grid and the array are filled.
			int l = m_TrayMgr.m_NbColumn<NbPerColumn.Length ? m_TrayMgr.m_NbColumn : NbPerColumn.Length;
			for(int i=0; i<l; i++) 
			{
				int val = NbPerColumn[i];			
					
				AddItemInTray(i, WhichLine, val, _PutInOrder);
			}
		}

        public void SetGoalValue(int _V)
        {
            int p = 1;
            for (int i = 0; i < m_TrayMgr.m_NbColumn; i++)
            {
                // Chest i gets decimal digit i of the goal, e.g. 352 gives 2, 5, 3.
                m_TrayMgr.GetChest(i).SetGoalValue((_V / p) % 10);
                p *= 10;
            }
        }

        public int GetGoalTransfo(int _Column, bool _IsAddition)
        {
            int power = 1;

            int goal = 0;

            // For addition the result is the carry out of this column: the original counts of
            // columns 0..Column weighted by powers of ten, divided by the next power, e.g. 13
            // units in column 0 give 1.
            if (_IsAddition)
            {
                for (int i = 0; i <= _Column; i++)
                {
                    int n = m_TrayMgr.CountOriginalNbInColumn(i);
                    goal += n * power;

                    power *= 10;
                }

                return goal / power;
            }

            for (int i = 0; i <= _Column; i++)
            {
                int n = m_TrayMgr.CountNbInColumn(i);
                goal += n * power;
                power *= 10;
            }

            // For subtraction the result is 1 when the current weighted total up to this column is
            // negative, i.e. a borrow is needed.
            if(goal < 0) return 1; else return 0;
        }

        public float GetCollumnWidth()
        {
            // e.g. a span of 6.72 over 3 columns gives 2.24 per column.
            return (m_PosMax.x - m_PosMin.x) / m_TrayMgr.m_NbColumn;
        }

        public int GetOriginalNumber(int _Collumn, int _Line, bool _AcceptSup10)
        {
            int nbLine = m_TrayMgr.m_NbLine;
            BkCounter cnt = BkBasket2.Inst.GetCurrentCounter();

            // The last line always starts empty.
            if (_Line == nbLine-1) return 0;

            // The second-to-last line can ask for the raw unknown count of the column instead of a
            // digit.
            if (_Line == nbLine-2 && _AcceptSup10) // >10
            {
                return cnt.GetNbUnknownInColumn(_Collumn);
            }

            int final = 0;
            if (nbLine == 2) // ajout soust
            {
                final = cnt.GetTotalUnknown();
            }
            else if(_Line == 0)
            {
                final = cnt.GetNb();
            }
            else
            {
                final = cnt.GetTotalUnknown();
            }

            // The total is divided by this column's factor and reduced to its last decimal digit.
            int colToBase10 = Basket.BkTrayMgr.ColumnBase10(_Collumn);
            
            // Negative totals keep their sign, e.g. -352 with a factor of 10 gives -5.
            if (final < 0) return -((-final / colToBase10) % 10);
            return (final / colToBase10) % 10;
        }
		#endregion
    }
}
