/*
 * Places an operator sign between two operands. Compute shows the current sign texture, measures
 * its rendered bounds and pushes two RendererAnchor children apart by half its width, or half its
 * height when vertical. SetGO then parents the operand objects onto those anchors. The sign is
 * shown either as a texture or as a TextMesh, and each SetSign overload hides the other.
 */
using UnityEngine;

namespace TalreLin.School.Core.Valuables.Scripts
{
	public class ValuableOperatorBase : MonoBehaviour
	{
        [SerializeField] protected Texture2D		    m_SignTex;
		[SerializeField] protected Renderer			    m_Sign;
		[SerializeField] protected TextMesh			    m_OperatorSignText;
		[SerializeField] protected ScaleTexture		    m_SclT;
		[SerializeField] protected RendererAnchor		m_RndAnch1;
		[SerializeField] protected RendererAnchor		m_RndAnch2;
		[SerializeField] protected GameObject			m_Root;
		/// <summary>
		/// Used for both anchors only in horizontal layout; vertical layout sets UP and DOWN
		/// instead.
		/// </summary>
		public                     RendererAnchor.AnchorTypeH m_HAnchor = RendererAnchor.AnchorTypeH.MIDDLE;
		public bool                     m_Vertical;
		public bool                     m_Decal = true;
		public float                    m_DecalFactor = 1.0F;
		public Vector3                  m_ForceDecalL = Vector3.zero;
		public Vector3                  m_ForceDecalR = Vector3.zero;
		
		protected GameObject			m_GO1;
		protected GameObject			m_GO2;
        	
		public virtual void Compute()
		{
            // After SetSign(string), m_SignTex is null, so this call leaves the renderer disabled
            // and the text shown.
            SetSign(m_SignTex);

            m_Root.transform.localPosition = Vector3.zero;
		
			var size = m_Sign.gameObject.BoundsRender(true).size;

			// Example: a 2 x 1 sign laid out horizontally with m_DecalFactor 1 gives (1, 0, 0);
			// anchor 1 gets +1 and anchor 2 gets -1 on x.
			var decal = new Vector3(size.x * 0.5f * (m_Vertical ? 0 : 1), size.y * 0.5f * (m_Vertical ? 1 : 0), 0.0F ) * m_DecalFactor;

			if ( m_Decal == false )
				decal = Vector3.zero;
			
            m_RndAnch1.m_Decal = decal;
            m_RndAnch2.m_Decal = -decal;

            if ( m_Vertical == true )
            {
                m_RndAnch1.m_AnchorH = RendererAnchor.AnchorTypeH.UP;
                m_RndAnch2.m_AnchorH = RendererAnchor.AnchorTypeH.DOWN;
                m_RndAnch1.m_AnchorW = RendererAnchor.AnchorTypeW.MIDDLE;
                m_RndAnch2.m_AnchorW = RendererAnchor.AnchorTypeW.MIDDLE;
            }
            else
            {
                m_RndAnch1.m_AnchorH = m_HAnchor;
                m_RndAnch2.m_AnchorH = m_HAnchor;
                m_RndAnch1.m_AnchorW = RendererAnchor.AnchorTypeW.LEFT;
                m_RndAnch2.m_AnchorW = RendererAnchor.AnchorTypeW.RIGHT;
            }
            m_RndAnch1.Compute();
			m_RndAnch2.Compute();

			// Added after both anchors have computed, so these per-side offsets stack on whatever
			// position Compute gave them.
			m_RndAnch1.transform.localPosition += m_ForceDecalL;
			m_RndAnch2.transform.localPosition += m_ForceDecalR;
		}
		
		public virtual void SetSign( Texture2D _tex )
		{
			// A null texture only hides the renderer; the TextMesh and m_SignTex are left as they
			// were.
			if ( _tex == null )
			{
				m_Sign.enabled = false;
				return;
			}
			m_Sign.enabled = true;
			m_OperatorSignText.gameObject.SetActive( false );
			m_SignTex = _tex;
			m_Sign.material.mainTexture = m_SignTex;
			m_SclT.Compute(  );
		}
		
		public virtual void SetSign( string text )
		{
			m_Sign.enabled = false;
			m_SignTex = null;
			m_OperatorSignText.text = text;
			m_OperatorSignText.gameObject.SetActive( true );
		}
		
		public void SetGO( MonoBehaviour _go1, MonoBehaviour _go2 )
        {
			SetGO( _go1.gameObject, _go2.gameObject );
		}

        public virtual  void SetGO( GameObject _go1, GameObject _go2 )
        {
			// Arguments are crossed: the second object goes to anchor 1 and the first to anchor 2.
			m_GO1 = _go2;
			m_GO2 = _go1;
            m_GO1.transform.parent = m_RndAnch1.transform;
            m_GO2.transform.parent = m_RndAnch2.transform;
			m_GO1.transform.localPosition = new Vector3( 0f, 0f, 0.1F );
			m_GO2.transform.localPosition = new Vector3( 0f, 0f, 0.1F );
		}

		public void SetGO( GameObject _go1, GameObject _go2, GameObject _go3, bool isRight )
		{
			m_GO1 = _go2;
			m_GO2 = _go1;
			m_GO1.transform.parent = m_RndAnch1.transform;
			m_GO2.transform.parent = m_RndAnch2.transform;
			m_GO1.transform.localPosition = new Vector3(0f, 0f, 0.1F);
			m_GO2.transform.localPosition = new Vector3(0f, 0f, 0.1F);

			// With isRight true the third object joins anchor 1, which holds _go2; otherwise it
			// joins anchor 2 with _go1.
			if(isRight == true)
				_go3.transform.parent = m_RndAnch1.transform;
			else
				_go3.transform.parent = m_RndAnch2.transform;

			_go3.transform.localPosition = new Vector3(0f, 0f, 0.1F);
		}
	}
}
