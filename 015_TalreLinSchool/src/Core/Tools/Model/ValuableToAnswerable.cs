/*
 * Replaces this object with an answerable copy of its valuable. The prefab is instantiated through
 * the DI container so its injections run, then it receives the integer value, position and parent.
 * When both blocks carry model content, the content texture and size are copied as well. The
 * object then destroys itself and returns the new block.
 */
using TalreLin.School.Core.Valuables.Scripts;
using UnityEngine;
using Zenject;

namespace TalreLin.School.Core.Tools.Model
{
    public class ValuableToAnswerable : MonoBehaviour, IModelAnswerableSwitcher {
        [SerializeField]
        private ValuableBase valuable;

        [SerializeField]
        private ValuableBase valuableModelAnswerable;

        [Inject]
        private DiContainer container;

        public IModelAnswerable SwitchToAnswerable()
        {
            var vlb = container.InstantiatePrefab(valuableModelAnswerable.gameObject).GetComponent<ValuableBase>();
            vlb.SetValue(valuable.IntValue, 1000);
            vlb.transform.position = transform.position;
            vlb.transform.parent = transform.parent;
            
            if (valuable is IModelContent && vlb is IModelContent) {
                var vlbContent = valuable as IModelContent;
                (vlb as IModelContent).SetContent(vlbContent.ContentTex, vlbContent.ContentSz);
            }

            Destroy(gameObject);
            
            // The as cast yields null if the prefab's ValuableBase does not implement
            // IModelAnswerable.
            return vlb as IModelAnswerable;
        }
    }
}
