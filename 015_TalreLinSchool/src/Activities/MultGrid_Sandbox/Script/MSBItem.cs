/*
 * Displays one grid cell as a sprite, a broken sprite, a number or a cover, depending on its state
 * and text mode. Each cell takes a sequence number from a counter that all instances share.
 */
using UnityEngine;
using UnityEngine.UI;
using TalreLin.School.Core;
using TalreLin.School.Activities;
using TalreLin.Commands;
using TalreLin.School.Core.Tools;
using TalreLin.School.Core.Activities.Sandbox;

namespace TalreLin.School.Activities.MultGrid_Sandbox.Script{
    public class MSBItem: MonoBehaviour {
        public enum State {
            Alive,
            Broken,
            Invisible
        }

        private  bool m_HasGotANumber = false;

        /// <summary>
        /// Shared by every MSBItem: the first time a cell turns Alive it takes this value, and the
        /// value then goes up by one. For example, with the counter at 1, two cells made Alive get
        /// 1 and 2. A cell made Broken and then Alive again keeps its 1.
        /// </summary>
        static public int m_Counter = 1;
        private State m_State;
        /// <summary>
        /// Read only inside SetState, so ShowText must be called before SetState to change which
        /// child is shown.
        /// </summary>
        private bool m_ShowText = false;
        private int m_Number;

        [SerializeField]
        private SpriteRenderer     m_Item;
        [SerializeField]
        private SpriteRenderer     m_Broken;
        [SerializeField]
        private SpriteRenderer     m_Cache;
        [SerializeField]
        private TextMesh           m_TextMesh;

        /// <summary>
        /// Stamped by the panel with its current drag id so that a drag can skip this cell.
        /// </summary>
        public int m_LastDragID = -1;


		public void SetSize(Vector2 _sz) {
            transform.localScale = new Vector3(_sz.x, _sz.y ,1);
		}
		public void SetNumber(int _N) {
            m_Number = _N;
            m_TextMesh.text = m_Number.ToString();
		}
		public void ShowText(bool _b) {
            m_ShowText = _b;
		}
        /// <summary>
        /// Numbers the cell once, on its first transition to Alive. It then hides all four children
        /// and shows at most one. Alive shows the number or the sprite, Broken shows the cover or
        /// the broken sprite, and Invisible shows nothing.
        /// </summary>
        public void SetState(State _NewState) {
            if (_NewState == State.Alive && !m_HasGotANumber) {
                if (!m_HasGotANumber) {
                    m_HasGotANumber = true;
                }
                SetNumber(m_Counter);
                m_Counter++;
            }



            m_State = _NewState;

            m_Item.gameObject.SetActive(false);
            m_Broken.gameObject.SetActive(false);
            m_Cache.gameObject.SetActive(false);
            m_TextMesh.gameObject.SetActive(false);


		    if (m_State == State.Alive) {
		       if (m_ShowText) {
                    m_TextMesh.gameObject.SetActive(true);
		       } 
		       else{
                    m_Item.gameObject.SetActive(true);
		       }    
		    } 
		    if (m_State == State.Broken) {
                if (m_ShowText) {
                    m_Cache.gameObject.SetActive(true);
                } 
                else {
                    m_Broken.gameObject.SetActive(true);
                }    
            } 
		}
        public State GetState() {
            return m_State;
        }
    }
}
