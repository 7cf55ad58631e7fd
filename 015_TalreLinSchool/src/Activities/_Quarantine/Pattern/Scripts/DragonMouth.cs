/*
 * When an Ecaille enters the mouth trigger while the dragon is being dragged and the dragon does
 * not already hold it, the piece is passed to Dragon.Eat.
 */
using UnityEngine;
using TalreLin.Views;

namespace TalreLin.School.Activities._Quarantine.Pattern.Scripts
{
    public class DragonMouth : MonoBehaviour
    {
        public Dragon m_Dragon;

        void OnTriggerEnter(Collider _col)
        {
            if(m_Dragon.m_Dgbl.IsDraged && _col.gameObject.IsTypeOf<Ecaille>())
            {
                var _ecaille = _col.gameObject.GetComponent<Ecaille>();
                if(!m_Dragon.m_LEcailes.Contains(_ecaille))
                {
                    m_Dragon.Eat(_ecaille);
                }
            }
        }
    }
}
