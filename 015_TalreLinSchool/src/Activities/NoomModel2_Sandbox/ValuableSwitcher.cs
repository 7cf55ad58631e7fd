/*
 * Swaps a plain valuable for an answerable one at the same spot.
 */
using TalreLin.School.Core.Valuables.Scripts;
using TalreLin.School.Core.Tools.Model;
using UnityEngine;
using Zenject;

namespace TalreLin.School.Activities.NoomModel2_Sandbox
{
    public class ValuableSwitcher : MonoBehaviour
    {
        [SerializeField] private ValuableBase valuable;

        [SerializeField] private ValuableBase valuableModelAnswerable;

        [Inject] private DiContainer container;

        /// <summary>
        /// The prefab is instantiated through the Zenject container so its injections resolve. The
        /// new valuable takes the old one's integer value, position and parent, plus its content
        /// when both implement IModelContent. Unity's Destroy is deferred to the end of the frame,
        /// so the returned valuable can be used straight away.
        /// </summary>
        public ValuableBase DestroyAndReplace()
        {
            var v = container.InstantiatePrefab(valuableModelAnswerable.gameObject).GetComponent<ValuableBase>();
            v.SetValue(valuable.IntValue);

            v.transform.position = transform.position;
            v.transform.parent = transform.parent;

            if (valuable is IModelContent && v is IModelContent)
            {
                IModelContent mc = valuable as IModelContent;
                (v as IModelContent).SetContent(mc.ContentTex, mc.ContentSz);
            }

            Destroy(gameObject);

            return v;
        }
    }
}
