/*
 * Shows one chosen item: SetItem stores it, puts its init texture (never its pipe icon) on the
 * renderer's material, copies its label when a text mesh is assigned, then passes the same item to
 * the plain delegate and the serialized event.
 */
using TalreLin.School.Core.Tools.Model;
using TalreLin.School.Core.Tools.Nums.Scripts;
using UnityEngine;

namespace TalreLin.School.Activities.NoomModel2_Sandbox {
    public class ItemSelectorDsp : MonoBehaviour {

        [SerializeField] Renderer        m_Rnd;
        [SerializeField] TextMesh        m_TextMesh;

        ItemBase m_CurrentItem;
        public ItemBase CurrentItem {get { return m_CurrentItem; }}

        /// <summary> LISTENING TO Base.OnItemSelected </summary>
        public System.Action<ItemBase> m_OnItemSelected;

        /// <summary> LISTENING TO Base.OnItemSelected </summary>
        public EventItmB         m_EvtItemSelected;





        public void SetItem(ItemBase _itm)
        {
            m_CurrentItem = _itm;
            // Unlike the text mesh, the renderer is not null-checked, so it must be assigned.
            m_Rnd.GetMat().mainTexture = m_CurrentItem.Tex2D;
            
            if (m_TextMesh != null)
                m_TextMesh.text = _itm.Text;

            // Both listeners run after the display is updated, so they can already read
            // CurrentItem.
            if (m_OnItemSelected != null)
                m_OnItemSelected(m_CurrentItem);
            if (m_EvtItemSelected != null)
                m_EvtItemSelected.Invoke (m_CurrentItem);
        }


    }
}
