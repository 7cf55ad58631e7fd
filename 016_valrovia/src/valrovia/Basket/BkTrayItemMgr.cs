/*
 * Owns the list of items in one tray. It counts them by the sign of their value, purges dead ones
 * and finds the nearest one to a point in the plane.
 */
using UnityEngine;
using System.Collections.Generic;

namespace VALROVIA.Basket
{
	public class BkTrayItemMgr
	{
		/// <summary>
		/// Starts with room for 256 items.
		/// </summary>
		private List<BkItemBase> m_LItem = new List<BkItemBase>(256);

		/// <summary>
		/// Unlike RemoveItem, this also destroys each item, not just its list entry.
		/// </summary>
		public void Clear()
		{
			for(int i = 0; i< m_LItem.Count ; i ++)
			{
				m_LItem[i].Destroy();
				m_LItem[i] = null;
			}
			m_LItem.Clear();
		}
		/// <summary>
		/// Unlike AddItem, this does not mark the item as being in the basket.
		/// </summary>
		public BkItemBase CreateItem(BkModelBase _Model , GameObject _Parent , 
			Vector3 Pos , int _ColumnPower , BkItemBase.ModelType _ModelType)
		{
			BkItemBase Created = _Model.CreateItem(_Parent , Pos , _ColumnPower , _ModelType);
			m_LItem.Add(Created);
			return Created;
		}
		public float CountValue()
		{
			float Value = 0;
			for(int i = 0; i< m_LItem.Count ; i ++)
			{
				Value += m_LItem[i].m_Value;
			}
			return Value;
		}
		public int CountNbItem()
		{
			return m_LItem.Count;
		}
		/// <summary>
		/// Each positive item adds one and each negative item takes one away; zero-valued items are
		/// ignored. Example: 3 positive and 1 negative give 2.
		/// </summary>
		public int CountNbItemSigned()
		{
			int Nb = 0;
			for(int i = 0; i< m_LItem.Count ; i ++)
			{
				if(m_LItem[i].m_Value > 0)
				{
					Nb += 1;
				}
				else if(m_LItem[i].m_Value < 0)
				{
					Nb -= 1;
				}
			}
			return Nb;
		}
		public int CountNbNegativItem()
		{
			int Nb = 0;
			for(int i = 0; i< m_LItem.Count ; i ++)
			{
				if(m_LItem[i].m_Value < 0)
				{
					Nb+=1;
				}
			}
			return Nb;
		}
		public int CountNbPositivItem()
		{
			int Nb = 0;
			for(int i = 0; i< m_LItem.Count ; i ++)
			{
				if(m_LItem[i].m_Value > 0)
				{
					Nb+=1;
				}
			}
			return Nb;
		}
		public BkItemBase GetItem(int i)
		{
			return m_LItem[i];
		}
		public void AddItem(BkItemBase IB)
		{
			IB.SetIsInBasket(true);
			m_LItem.Add(IB);
		}
		public void RemoveItem(BkItemBase _item)
		{
			m_LItem.Remove(_item);
		}
		public void ShowLItem(bool _b)
		{
			for(int i = 0; i< m_LItem.Count ; i ++)
			{
				m_LItem[i].m_GO.SetActive(_b);
			}
		}
		public void RemoveDestroyedItems()
		{
			m_LItem.RemoveAll(i => !i.isAlive());
		}
		/// <summary>
		/// _DistMax is compared with squared distances, so it is a squared radius: 4 accepts items
		/// within 2 units. On a tie the earlier item is kept, and null is returned when nothing is
		/// closer.
		/// </summary>
		public BkItemBase FindNearest(Vector2 _HandPos , float _DistMax , BkItemBase _IgnoreItem = null)
		{
			float DisQ = _DistMax;
			BkItemBase PreChosen = null;
			for(int a = 0; a< m_LItem.Count ; a ++)
			{
				if(m_LItem[a] != _IgnoreItem)
				{
					Vector3 PI = m_LItem[a].GetPos();
					float dx = PI.x - _HandPos.x;
					float dy = PI.y - _HandPos.y;
					float DIQ = dx * dx + dy * dy;
					if(DIQ < DisQ)
					{
						PreChosen = m_LItem[a];
						DisQ = DIQ;
					}
				}
			}
			return PreChosen;
		}
	}
}
