/*
 * Turns a number into a row of textured pieces, one group per texture slot, optionally turned a
 * quarter turn and joined by plus-sign prefabs. Compute resets rotation and children, splits the
 * value into per-slot counts with AppUtils.NbrV, then builds and places the pieces. It fires
 * m_OnComputedLGO and m_OnComputed before ComputePlus adds the signs, so listeners see the pieces
 * without them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.School.Core.Valuables.Scripts
{
    public class ValuableNums : Valuable
    {
		[SerializeField] private GameObject m_PlusPrefab;
		public bool                         m_Rot90;
        public bool							m_Ordonate = true;
		
		protected override void Compute( float _Value )
		{
            if (m_Rot90 == true)
                transform.rotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, -90.0f));
            else
                transform.rotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, 0.0f));

            Clear();
			m_Value = _Value;

			float			_temp = _Value;
			List<int>		lvalue = new List< int >();
			// Slots are walked from the last down, so lvalue[0] is what NbrV returns for
			// m_LTex.Count, and lvalue[k] is later drawn with CreateObj(k).
			for ( int i = m_LTex.Count - 1 ; i >= 0 ; i-- )
				lvalue.Add( AppUtils.NbrV( ref _temp, ( i + 1 ) ) );
			float idxChild = 0;
			List< GameObject > LGOToAttachByPlus = new List< GameObject >();
			if ( m_Ordonate == true )
			{
				var GO = new GameObject( m_Value.ToString(  ) );
                if (m_Rot90 == false)
                {
                    for (int i = 0; i < lvalue.Count; i++)
                    {
                        for (int j = 0; j < lvalue[i]; j++)
                        {
                            var go = CreateObj(i);
                            go.transform.parent = GO.transform;
                            // idxChild*0.1f is read before the post-increment, so the k-th piece
                            // sits at x = 1.1*k: 0, 1.1, 2.2.
                            go.transform.localPosition = new Vector3((idxChild * 0.1f) + idxChild++, 0, 0);
                            LGOToAttachByPlus.Add(go);
                        }
                    }
                }
                else
                {
                    float xSum = 0.0f;
                    for (int i = 0; i < lvalue.Count; i++)
                    {
                        for (int j = 0; j < lvalue[i]; j++)
                        {
                            // Piece width is (10 - i), added half before and half after so each
                            // piece is centred in its span; subtracting half of m_Value centres
                            // the row, e.g. one slot-0 piece for a value of 10 lands at 5 - 5 = 0.
                            xSum += (10 - i) * 0.5f;
                            var go = CreateObj(i);
                            go.transform.parent = GO.transform;
                            go.transform.localPosition = new Vector3(xSum - (m_Value * 0.5f), 0, 0);
                            xSum += (10 - i) * 0.5f;
                            LGOToAttachByPlus.Add(go);
                        }
                    }
                }
				SetParent( GO );
				m_LChild.Add( GO );
			}
			else
			{
				// Unordered pieces get no shared parent and no position, and LGOToAttachByPlus
				// stays empty, so no signs are added.
				for ( int i = 0 ; i < lvalue.Count ; i++ )
				{
					for ( int j = 0 ; j < lvalue[ i ] ; j++ )
					{
						m_LChild.Add( CreateObj( i ) );
					}
				}
			}
			if ( m_OnComputedLGO != null )
				m_OnComputedLGO( m_LChild );
			if ( m_OnComputed != null )
				m_OnComputed(  );

            ComputePlus(LGOToAttachByPlus);
		}

        protected virtual void ComputePlus(List< GameObject > LGOToAttachByPlus)
        {
            if (m_PlusPrefab != null && LGOToAttachByPlus.Count > 1)
            {
                // n pieces get n - 1 signs, each parented to the later piece of a pair.
                for (int i = 0; i < LGOToAttachByPlus.Count - 1; i++)
                {
                    GameObject go = instantiator.InstantiatePrefab(m_PlusPrefab);
                    go.transform.parent = LGOToAttachByPlus[(i + 1)].transform;
                    if (m_Rot90 == false)
                        go.transform.localPosition = new Vector3(-0.5f, 0.0f, -0.01f);
                    else
                        go.transform.localPosition = new Vector3(0.0f, -0.5f, -0.01f);
                }
            }
        }
    }
}
