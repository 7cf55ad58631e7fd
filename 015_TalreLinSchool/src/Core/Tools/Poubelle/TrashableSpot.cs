/*
 * Trigger spot that handles objects with a TrashAccept found by GetComponentRecu itself instead of
 * using the GoSpot behavior. The Touchable's root becomes the current element, dragging is forced
 * on and the enter callback fires. Any other object falls through to GoSpot's handling.
 */
using TalreLin.School.Utilities.Touchables;
using UnityEngine;

namespace TalreLin.School.Core.Tools.Poubelle
{
    public class TrashableSpot : GoSpot
    {
        protected override void TriggerEnter(GameObject _go)
        {
            TrashAccept trashAccept = _go.GetComponentRecu<TrashAccept>();
            if (trashAccept != null)
            {
                // Expects the object holding TrashAccept to carry a Touchable as well.
                Touchable touch = trashAccept.gameObject.GetComponent<Touchable>();
                MonoBehaviour root = touch.GetRoot().GetComponent<MonoBehaviour>();
                m_CurrentElt = root;
                m_CurrentTch = touch;
                m_CurrentTch.ForceDragToOn();
                if (m_OnEnter != null)
                    m_OnEnter(m_CurrentElt);
                return;
            }

            base.TriggerEnter(_go);
        }
    }
}
