/*
 * Plays a looping three-frame sprite animation at 0.15 s per frame, using frames 3n, 3n+1 and 3n+2
 * for the character index n held in m_Perso.
 */
using UnityEngine;

namespace TalreLin.School.Activities.CountFingers_Quiz
{
    public class Ham : MonoBehaviour 
    {
        public int m_Perso;
        public SpriteSheet m_SpSheet;

        private void Start()
        {
            m_SpSheet.PlayAnim(0.15f, true, m_Perso * 3, 1 + m_Perso * 3, 2 + m_Perso * 3);
        }

        private void Update () 
		{
			
		}
    }
}
