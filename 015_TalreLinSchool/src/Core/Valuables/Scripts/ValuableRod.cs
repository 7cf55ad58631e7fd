/*
 * Builds a row of Nums rods for a value. Compute asks AppUtils.NbrV for a count per size from 10
 * down to 1 and creates that many Nums set to that size. It strips their colliders, rigidbodies
 * and avoidance components, lines them up along x, then updates the anchor and fires the computed
 * callbacks.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.School.Core.Valuables.Scripts
{
    public class ValuableRod : Valuable
    {
        [SerializeField] private Tools.Nums.Scripts.Nums   m_NumsPrefab;
        [SerializeField]  private RendererAnchor            m_RA;

        public List<Tools.Nums.Scripts.Nums>    m_LNums = new List< Tools.Nums.Scripts.Nums >();
        public List<Tools.Nums.Scripts.Nums> LNums => m_LNums;
		
		protected override void Compute( float _Value )
		{
        	Clear();

            m_LNums.Clear();

			m_Value = _Value;

			float      	      _temp  = _Value;
			List< int > 	      lvalue = new List< int >();
			for ( int i = 9 ; i >= 0 ; i-- )
				lvalue.Add( AppUtils.NbrV( ref _temp, ( i + 1 ) ) );
			
			float idx = 0;
			float idxT = 0;
			for ( int i = 0 ; i < lvalue.Count ; i++ )
			{
				for ( int j = 0 ; j < lvalue[ i ] ; j++ )
				{
                    var num = instantiator.InstantiatePrefabForComponent<Tools.Nums.Scripts.Nums>(m_NumsPrefab);
                    // lvalue[i] came from NbrV(..., 10 - i), and lvalue.Count - i is that same
                    // size.
                    num.SetValue(lvalue.Count - i, 1000f);
                    num.gameObject.DestroyAll<BoxCollider>();
                    num.gameObject.DestroyAll<Rigidbody>();
                    num.gameObject.DestroyAll<Tools.Nums.Scripts.NumsAvoidance>();
                    num.gameObject.DestroyAll<Tools.Nums.Scripts.ModelNumsAvoidance>();

					SetParent( num.gameObject );

                    m_LChild.Add(num.gameObject);
					m_LNums.Add(num);
					// idxT grows by 0.1 before each use, so rods sit at x = 0.1, 1.2, 2.3: one
					// unit plus a 0.1 gap apart.
					idxT += 0.1F;
                    num.transform.localPosition = new Vector3(idx + idxT, 0f, 0f);	
					idx++;
				}
			}
            
			m_RA.Compute(  );

			if ( m_OnComputedLGO != null )
				m_OnComputedLGO( m_LChild );
			if ( m_OnComputed != null )
				m_OnComputed(  );
		}
    }
}
