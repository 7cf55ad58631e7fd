/*
 * Breaks a grouped valuable into one-unit valuables when its parent's Dragable reports a click
 * release. Start subscribes to that event; Explode unsubscribes, hides the group, creates one unit
 * per value through the pipe set in CreatorPipe at the group's individual object positions, and
 * destroys the parent. Plugging into a pipe removes the subscription, so a plugged group no longer
 * explodes.
 */
using UnityEngine;
using System.Collections.Generic;
using TalreLin.School.Core.Tools.Pipes;
using TalreLin.School.Core.Tools.NumBox;

namespace TalreLin.School.Core.Valuables.Scripts
{
    public class ValuableExplodeGroup : MonoBehaviour, IPipePlugable
    {
        private Valuable m_Valuable;
        private Dragable m_Dragable;
        public PipeVlb CreatorPipe
        {
            set { m_CreatorPipe = value; }
        }
        private PipeVlb m_CreatorPipe;

        void Start()
        {
            m_Valuable = GetComponent<Valuable>();
            // Requires a Dragable on the parent object.
            m_Dragable = transform.parent.gameObject.GetComponent<Dragable>();
            m_Dragable.m_ClickedUp += Explode;
        }

        void Explode()
        {
            RemoveClickListener();

            m_Valuable.gameObject.SetActive(false);

            // Needs at least as many individual objects as the value, since each new unit takes
            // one position: a value of 3 reads positions 0 to 2.
            List<Transform> ltr = m_Valuable.IndividualObjects;

            for (int i = 0; i < m_Valuable.Value; i++)
            {
                ValuableBase valuableBase = m_CreatorPipe.CreateGo(1).GetComponent<ValuableBase> ();
                Valuable vlb = null;

                if (valuableBase is ValuableContainer)
                {
                    // A container is unwrapped to reach the Valuable it holds.
                    vlb = ((ValuableContainer)valuableBase).Vlb as Valuable ;
                }
                else
                {
                    vlb = valuableBase as Valuable ;
                }

                valuableBase.transform.position = ltr[i].position;

                // Materials are copied per unit only when the group uses several textures.
                if (m_Valuable.m_LTex.Count > 1)
                {
                    vlb.IndividualObjects[0].GetComponent<Renderer>().sharedMaterial = ltr[i].GetComponent<Renderer>().sharedMaterial;
                }
            }

            // Destroying the parent also removes this group.
            Destroy(transform.parent.gameObject);
        }
        
        void Destroy()
        {
            RemoveClickListener();
        }

        void RemoveClickListener()
        {
            m_Dragable.m_ClickedUp -= Explode;
        }

        #region IPipePlugable implementation
        public void PlugInPipe()
        {
            RemoveClickListener();
        }
        #endregion
    }
}
