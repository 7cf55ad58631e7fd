/*
 * Shows a value as a subtraction "a - b" whose result is that value, written into a TextMesh
 * instance.
 */
using System;
using UnityEngine;

namespace TalreLin.School.Core.Valuables.Scripts
{
    public class ValuableSoustraction : Valuable
    {
		public bool 					m_Double;
		public float					m_Base = -1;
        public GameObject m_TextPrefab;

        protected override void Compute( float _Value )
        {
            Clear();
            m_Value = _Value;
			
			var szSoustraction = GetSzSoustraction((decimal) m_Value);

            var textGO = instantiator.InstantiatePrefab( m_TextPrefab );
            textGO.GetComponent< TextMesh >(  ).text = szSoustraction;

            m_LChild.Add( textGO );
            
            SetParent( textGO );

			if ( m_OnComputedLGO != null )
				m_OnComputedLGO( m_LChild );
			if ( m_OnComputed != null )
				m_OnComputed(  );
		}
		
		private string GetSzSoustraction( decimal _value )
		{
			// By default a is the value times a random factor from 1.1 to 2.1, capped at
			// m_ValueMax and rounded to decimalPrecision, and b = a - value, e.g. 4 with factor
			// 1.5 gives "6 - 2". m_Base replaces b; m_Double, checked last, overrides both with 2v
			// - v.
			var v1 = Math.Round( Math.Min( ( decimal ) m_ValueMax, _value * ( decimal ) UnityEngine.Random.Range( 1.1F, 2.1F ) ), decimalPrecision );
			var v2 = v1 - _value;
			if ( m_Base > -1 )
			{
				v1 = _value + ( decimal ) m_Base;
				v2 = ( decimal ) m_Base;
			}
			if ( m_Double )
			{
				v1 = _value * ( decimal ) 2.0F;
				v2 = _value ;
			}
			
			return v1.ToString(  ) + " - " + v2.ToString(  );
		}
    }
}
