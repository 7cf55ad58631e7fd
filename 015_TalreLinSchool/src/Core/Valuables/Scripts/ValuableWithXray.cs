/*
 * Extends Valuable so that every created piece carries an XRay-layer quad child.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.School.Core.Valuables.Scripts
{
    public class ValuableWithXray : Valuable
    {
        public Material m_MatXray;
        public List<Texture2D> m_LTexXray = new List<Texture2D>();

        protected GameObject m_XrayGO;

        protected override GameObject CreateObj( int _idx, float _ScaleTexture = 1.0F )
        {
            var GO = base.CreateObj( _idx, _ScaleTexture );

            m_XrayGO = GameObject.CreatePrimitive( PrimitiveType.Quad );
            m_XrayGO.DestroyAll<Collider>();

            // The material is cloned, so setting its texture does not touch the shared asset; the
            // texture comes from m_LTexXray at the same index when present, else from m_LTex.
            var mat = GameObject.Instantiate( m_MatXray != null ? m_MatXray : m_Mat );
            if ( m_LTexXray.Count > _idx )
                mat.mainTexture = m_LTexXray[ _idx ];
            else
                mat.mainTexture = m_LTex[ _idx ];

            m_XrayGO.GetComponent<Renderer>().material = mat;
            m_XrayGO.transform.SetParent( GO.transform );

            // The quad sits 0.1 along negative local z under its piece, and m_XrayGO keeps only
            // the latest quad created.
            m_XrayGO.transform.localPosition = new Vector3(0, 0, -0.1f);
            m_XrayGO.transform.localScale = Vector3.one;
            m_XrayGO.transform.localRotation = Quaternion.identity;

            m_XrayGO.name = "Xray";
            m_XrayGO.layer = LayerMask.NameToLayer( "XRay" );
            
            return GO;
        }
    }
}
