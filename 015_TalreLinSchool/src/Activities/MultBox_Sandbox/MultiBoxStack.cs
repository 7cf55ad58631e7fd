/*
 * Groups movable boxes into stacks that stay one level deep. A root entry holds every stacked
 * child directly, and each child points back to that root and stores its index in m_Number. Adding
 * or freeing through any member is forwarded to the root, which renumbers the children, toggles
 * their colliders and shows the summed value on a label above itself. Update must be called each
 * frame to keep the children placed below the root and to copy the root's area and compartment
 * onto them.
 */
using UnityEngine;
using System.Collections.Generic;
using Zenject;

namespace TalreLin.School.Activities.MultBox_Sandbox
{
    public class MultiBoxStack
    {
        public MultBoxMovement m_MBMovement;
        /// <summary>
        /// Index in the root's child list, or -1 when the box is not stacked.
        /// </summary>
        public int m_Number = -1;
        public List<MultiBoxStack> m_LChild = new List<MultiBoxStack>();
        public MultiBoxStack m_Parent;

        private TextMesh m_TextMesh;

        public MultiBoxStack(MultBoxMovement _MBM, IInstantiator instantiator)
        {
            m_MBMovement = _MBM;

            // Search if a text mesh was already created for this box
            Transform curTm = _MBM.transform.Find("TextValueModel(Clone)");
            // A label already left on the box is reused, so a box that has one does not get a
            // second.
            TextMesh tm = null;
            if(curTm)
                tm = curTm.gameObject.GetComponentRecu<TextMesh>();
            
            if (tm != null)
            {
                m_TextMesh = tm;
                return;
            }
            

            // Else take a new one
            GameObject textValueModel = GameObject.Find("TextValueModel");
            // Otherwise the scene object named TextValueModel is cloned, parented 1.2 units above
            // the box, and hidden until a stack forms.
            GameObject newTexMesh = instantiator.InstantiatePrefab(textValueModel);
            newTexMesh.transform.parent = m_MBMovement.transform;
            newTexMesh.transform.localPosition = new Vector3(0, 1.2f, 0);
            newTexMesh.transform.localScale = new Vector3(1, 1, 1);
            newTexMesh.SetActive(false);
            if (m_TextMesh == null)
                m_TextMesh = newTexMesh.GetComponentRecu<TextMesh>();
        }

        public void Update()
        {
            bool showText = false;
            // The label is visible only on a root that has children.
            if ( m_Parent == null && m_LChild.Count>0)
                showText = true;
            m_TextMesh.gameObject.SetActive(showText);


            if (m_Parent != null)
            {
                Vector3 parentPos = m_Parent.m_MBMovement.transform.position;
                // Each child sits below and slightly behind the root, offset by its index plus
                // one; m_Number 2 gives an offset of (0, -0.66, 0.03).
                m_MBMovement.transform.position = parentPos + new Vector3(0, -0.22f * (m_Number+1), 0.01f * (m_Number + 1));
                
            }

            // Only the root copies its area and compartment onto the children, so they follow
            // wherever the root is placed.
            if(m_Parent == null)
			{
                for (int i = 0; i < m_LChild.Count; i++)
                {

                    m_LChild[i].m_MBMovement.m_LastArea = m_LChild[i].m_MBMovement.m_CurrentArea = m_MBMovement.m_CurrentArea;
                    m_LChild[i].m_MBMovement.m_CurrentCompartment = m_MBMovement.m_CurrentCompartment;
                }
            }
        }

        public bool IsInStack()
        {
            return m_Parent != null;
        }

        public void AddToStack(MultiBoxStack _NewChild)
        {
            // A call on a child is forwarded to its root, which keeps the stack one level deep.
            if(m_Parent != null)
            {
                m_Parent.AddToStack(_NewChild);
                return;
            }

            _NewChild.m_Parent = this;

            // The new child's colliders are switched off while it is stacked; FreeStack turns them
            // back on.
            List<BoxCollider> lBoxColider = _NewChild.m_MBMovement.gameObject.GetComponentsRecu<BoxCollider>();
            for (int i = 0; i < lBoxColider.Count; i++)
                lBoxColider[i].enabled = false;


            m_LChild.Add(_NewChild);
            // The joining box's own children move up into this root's list and its list is
            // emptied, merging the two stacks into one.
            m_LChild.AddRange(_NewChild.m_LChild);
            _NewChild.m_LChild.Clear();
            
            // The label shows the root's value plus every child's value; a root of 3 with children
            // of 2 and 5 shows 10.
            int val = m_MBMovement.GetValue();

            for (int i = 0; i < m_LChild.Count; i++)
            {
                m_LChild[i].m_Parent = this;
                m_LChild[i].m_Number = i;
                m_LChild[i].m_MBMovement.m_CurrentCompartment = m_MBMovement.m_CurrentCompartment;
                val += m_LChild[i].m_MBMovement.GetValue();
            }

            
            
            m_TextMesh.gameObject.SetActive(true);
            m_TextMesh.text = "" + val;
        }

        public void FreeStack(bool _DoDragEnd)
        {
            // Freeing from any member is forwarded to the root, so the whole stack is released at
            // once.
            if(m_Parent != null)
            {
                m_Parent.FreeStack(_DoDragEnd);
                return;
            }

            // The area and compartment are read once from the root, so every freed child is
            // clamped to that same region by NearestPointInside.
            MultBoxMachine.Area lArea = m_MBMovement.m_CurrentArea;
            int curCompartment = m_MBMovement.m_CurrentCompartment;
            for (int i = 0; i < m_LChild.Count; i++)
            {
                m_LChild[i].m_Parent = null;
                m_LChild[i].m_Number = -1;
                m_LChild[i].m_MBMovement.m_LastTime_OutOfStack = Time.time;
                
                // With _DoDragEnd set, each child ends a drag against the root's ValuableBase.
                if(_DoDragEnd)
                    m_LChild[i].m_MBMovement.DragEnd(m_MBMovement.gameObject.GetComponent<TalreLin.School.Core.Valuables.Scripts.ValuableBase>());

                List<BoxCollider> lBoxColider = m_LChild[i].m_MBMovement.gameObject.GetComponentsRecu<BoxCollider>();
                for (int j = 0; j < lBoxColider.Count; j++)
                    lBoxColider[j].enabled = true;

                Vector3 pos = m_LChild[i].m_MBMovement.transform.position;
                m_LChild[i].m_MBMovement.transform.position = m_MBMovement.m_Machine.NearestPointInside(pos, lArea, curCompartment);
            }

            m_LChild.Clear();
            m_TextMesh.gameObject.SetActive(false);
        }

        public void SetArea(MultBoxMachine.Area _Area)
        {
            // Only the children are updated; the root's own area is not changed here.
            for (int i = 0; i < m_LChild.Count; i++)
			{
                m_LChild[i].m_MBMovement.m_CurrentArea = _Area;
                m_LChild[i].m_MBMovement.m_LastArea = _Area;
			}
        }

        public void SetCompartment(int _Compartment)
        {
            for (int i = 0; i < m_LChild.Count; i++)
            {
                m_LChild[i].m_MBMovement.m_CurrentCompartment = _Compartment;
            }
        }

        public void DestroyStack()
        {

			// Destroys the children's objects and removes them from the machine; the root box
			// itself stays.
			for (int i = 0; i < m_LChild.Count; i++)
			{
                // remove the dice
				Object.Destroy(m_LChild[i].m_MBMovement.transform.gameObject);
                // remove the multboxmouvment
                m_MBMovement.m_Machine.RemoveMultBoxMovement(m_LChild[i].m_MBMovement);
			}
			m_LChild.Clear();
			m_TextMesh.gameObject.SetActive(false);
        }

        public void SetInTrash()
        {
            // Each child is marked as trashed and its object is destroyed.
            for (int i = 0; i < m_LChild.Count; i++)
            {
                m_LChild[i].m_MBMovement.SetInTrash();
                Object.Destroy(m_LChild[i].m_MBMovement.gameObject);
            }
        }
    }
}
