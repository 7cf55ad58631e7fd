/*
 * Connects every DigicodeKey under this object to a callback by adding a PointerClick entry to the
 * EventTrigger on the key's parent; the entry passes that key to the callback. A null callback
 * links nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace TalreLin.School.Hub.Digipad
{
    public class DigipadLinker : MonoBehaviour
    {
        public delegate void LinkFunction(DigicodeKey _key);

        public void Link(LinkFunction Link)
        {
            if (Link == null)
                return;

            var keys = transform.GetComponentsInChildren<DigicodeKey>();

            for (int i = 0; i < keys.Length; ++i)
            {
                // Each lambda captures its own local key, so each click reports the key it belongs
                // to.
                var key = keys[i];
                EventTrigger.Entry entry = new EventTrigger.Entry();
                entry.eventID = EventTriggerType.PointerClick;
                entry.callback.AddListener((data) =>
                                           {
                                               Link(key);
                                           });
                // Each key's parent must have an EventTrigger, or this line throws.
                key.transform.parent.GetComponent<EventTrigger>().triggers.Add(entry);
            }
        }
    }
}
