/*
 * Shows an item's texture and label on its renderer's material and text mesh when the component
 * wakes. Init gives Compute the pipe icon, or the init texture when no pipe icon is set, along
 * with the serialized start text. UseDrawingAsXray replaces both textures but does not redraw; the
 * new texture appears only when Init or Compute runs again.
 */
using UnityEngine;
using UnityEngine.Events;

namespace TalreLin.School.Activities.NoomModel2_Sandbox {
    public class ItemBase : MonoBehaviour {

        [SerializeField] string              m_InitText="";
        [SerializeField] Texture2D           m_InitTex;
        [SerializeField] Texture2D           m_PipeIcon;
        [SerializeField] Renderer            m_Rnd;
        [SerializeField] TextMesh            m_Text;
        [SerializeField] Touchable           m_Tch;


        public Texture2D GetPipeIcon { get{return (m_PipeIcon!=null)?m_PipeIcon:Tex2D;}}

        public Texture2D Tex2D  {get { return m_InitTex; }}    
        public string    Text   {get { return m_Text.text; }}    
        public Touchable Tch    {get { return m_Tch; }}  


        void Awake(){
            Init();    
        }

        public void Init(){
            Compute(GetPipeIcon, m_InitText);
        }

        public void UseDrawingAsXray(Texture2D _tex){
            m_InitTex  =_tex;
            m_PipeIcon =_tex;
        }

        public void Compute(Texture2D _tex, string _text){
            // A null texture leaves the material's current texture in place, and a missing text
            // mesh only skips the label.
            if(_tex != null) m_Rnd.GetMat().mainTexture = _tex;
            if(m_Text != null) m_Text.text = _text;
        }

        public void DestroyTexture(){
            Destroy(m_InitTex);
            if(m_PipeIcon!=null)Destroy(m_InitTex);
        }
    }

    [System.Serializable]
    public class EventItmB: UnityEvent<ItemBase> {}
}
