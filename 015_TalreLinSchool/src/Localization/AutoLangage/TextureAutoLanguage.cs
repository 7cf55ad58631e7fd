using UnityEngine;

using TalreLin;

namespace TalreLin.School.Localization.AutoLangage
{
    /// <summary>
    /// This class is add on a text i order to update it on the change languag event
    /// </summary>
    public class TextureAutoLanguage : AutoLanguageBase<Texture2D>
    {
        [SerializeField]
        private Renderer m_Rnd = null;

        [SerializeField]
        private ScaleTexture m_SclT = null;

        [SerializeField]
        private RendererAnchor m_RA = null;

        protected override void Refresh( Texture2D _itm )
        {
            base.Refresh( _itm );

            // The renderer is required: unlike the two helpers below, it is used without a null
            // check.
            m_Rnd.GetMat().mainTexture = _itm;
            
            // Scaling and anchoring are recomputed after the texture swap because the new texture
            // may have different dimensions.
            if( null != m_SclT ) m_SclT.Compute();

            if( null != m_RA ) m_RA.Compute();
        }
    }
}
