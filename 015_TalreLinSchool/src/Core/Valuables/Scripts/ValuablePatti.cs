/*
 * Shows a whole number as Patti objects holding up to five fingers each, two per row. SetValue
 * rounds the value into Compute, which adds one Patti per group of five and one for the remainder,
 * places them, packs them under m_Root and updates the anchor. Each Patti carries an XRay-layer
 * copy.
 */
using UnityEngine;

namespace TalreLin.School.Core.Valuables.Scripts
{
	public class ValuablePatti : ValuableBase
	{
		[SerializeField] private Patti		        m_PattiPrefab;
        [SerializeField] private Patti              m_PattiXrayPrefab;
		[SerializeField] private GameObject	        m_Root;
		[SerializeField] private RendererAnchor	    m_RA;
		
		public override void SetValue( float _value, float _valueMax = 1000f )
		{
			m_ValueMax = _valueMax;
			Compute( Mathf.RoundToInt(_value) );
		}
		
		protected virtual void Clear(  )
		{
			if ( m_Root != null )
                m_Root.gameObject.ClearAllChild();
            m_LChild.Clear(  );
			// Click handlers set for earlier content are dropped too.
			m_OnClicked = null;
		}

		protected virtual void Compute( int _Value )
		{
            if (m_ClearOnChange)
                Clear();
			m_Value = _Value;
			
            // Example: 12 gives two groups of 5 and a remainder of 2, so three Patti; 10 gives two
            // and no remainder Patti.
            int Paquet = Mathf.FloorToInt( _Value / 5.0F );
			int reste  = _Value % 5;
			for ( int i = 0 ; i < Paquet ; i++ )
            {
                m_LChild.Add( CreateDice_LL( 5 ) );
            }
			if ( reste > 0 )
                m_LChild.Add( CreateDice_LL( reste ) );
			ComputeLPos(  );
			PackAllChilds( m_Root );
			m_RA.Compute(  );
		}
		
		private void ComputeLPos(  )
		{
            for ( int i = 0 ; i < m_LChild.Count ; i++ )
			{
				var idx = i;
				var LPos = Vector3.zero;
                // Index i goes to row floor(i/2) at y = 2*row, odd indices at x = 3.5, so indices
                // 0, 1, 2 land at (0,0), (3.5,0), (0,2).
                float Paquet = Mathf.FloorToInt( idx / 2.0F );
				LPos.y = Paquet * 2;
				if ( ( idx + 1 ) % 2 == 0)
                    LPos.x = 3.5F;
				m_LChild[ i ].transform.localPosition = LPos;
			}
		}
		
		protected GameObject CreateDice_LL( int _value )
		{
            var patti = instantiator.InstantiatePrefabForComponent<Patti>(m_PattiPrefab);
            var pattiXray = instantiator.InstantiatePrefabForComponent<Patti>(m_PattiXrayPrefab);

            patti.name = "SubPatti_" + _value.ToString();
            pattiXray.name = "xRay";
            patti.SetFinger(_value);
            pattiXray.SetFinger(_value);

            patti.transform.SetParent(m_Root.transform);
            pattiXray.transform.SetParent(patti.transform);
            // SetDecompositionAnimationValue filters out this layer to find the visible pattis.
            pattiXray.gameObject.layer = LayerMask.NameToLayer("XRay");
            return patti.gameObject;
		}

        public override void SetDecompositionAnimationValue(int _from, int _current)
        {
            var highValue = 0;
            var lowValue = 0;
            ComputeDecompositionAnimationValue(ref highValue, ref lowValue, _from, _current);

            // With no low part the value is redrawn; otherwise the existing children are edited in
            // place, the first visible patti getting highValue and the second lowValue.
            if (lowValue == 0)
            {
                SetValue(_current);
                return;
            }

            // let's show two pattis instead
            if (m_LChild.Count != 1)
                Debug.Log("PackAllChilds should have created one only child");

            var pattis = System.Array.FindAll(m_LChild[0].transform.GetComponentsInChildren<Patti>(),
                p => p.gameObject.layer != LayerMask.NameToLayer("XRay"));
            if (pattis.Length != 2)
                Debug.Log("We are waiting only two patti for numbers between 5 and 10");

            pattis[0].SetFinger(highValue);
            pattis[1].SetFinger(lowValue);
        }
    }
}
