/*
 * Displays a non-interactive coin valuable of a given value under m_Root, replacing whatever was
 * shown before.
 */
using TalreLin.School.Core.Tools.Nums.Scripts;
using TalreLin.School.Core.Valuables.Scripts;
using UnityEngine;
using Zenject;

namespace TalreLin.School.Activities.VendingMoney2_Sandbox
{
    public class VendingItemCoins : MonoBehaviour
    {
        [Inject]
        private IInstantiator instantiator;

        [Inject]
        private ValueableBk m_VlbBk;

        [SerializeField]
        private GameObject m_Root;

        private ValuableBase m_CurrentVlb;

        public void Refresh(int _value)
        {
            // Clearing first keeps a single coin display under the root after each Refresh.
            m_Root.ClearAllChild();

            ValuableBase coinsPrefab = m_VlbBk.GetVlb("CoinsDragable");
            m_CurrentVlb = instantiator.InstantiatePrefabForComponent<ValuableBase>(coinsPrefab);
            m_CurrentVlb.SetValue(_value, 1000f);


            // Removing the avoidance, drag and box collider components leaves the instance for
            // display only.
            m_CurrentVlb.gameObject.DestroyAll<GoAvoidance>(true);
            m_CurrentVlb.gameObject.DestroyAll<Dragable>(true);
            m_CurrentVlb.gameObject.DestroyAll<BoxCollider>(true);

            m_CurrentVlb.transform.SetParent(m_Root.transform);
            m_CurrentVlb.transform.localPosition = Vector3.zero;
            m_CurrentVlb.transform.localScale = Vector3.one;
            // The "XRay" layer is applied to the root and to every descendant from GetChildsRecu,
            // so all of its parts share that layer.
            m_CurrentVlb.gameObject.layer = LayerMask.NameToLayer("XRay");
            m_CurrentVlb.gameObject.GetChildsRecu().ForEach(GO => GO.layer = LayerMask.NameToLayer("XRay"));

            // Children are packed with m_FitScale turned off.
            Packer p = new Packer() { m_FitScale = false };

            p.Pack_LL(m_CurrentVlb.LChild);
        }
    }
}
