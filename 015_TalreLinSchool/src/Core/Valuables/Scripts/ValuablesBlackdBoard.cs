/*
 * Loads valuable prefabs by name from the injected Valuables resource bundle, and uses one of them
 * to draw a present's value as a non-interactive pile of coins.
 */
using UnityEngine;
using Zenject;

namespace TalreLin.School.Core.Valuables.Scripts 
{
        
    public class ValueableBk 
    {
        [Inject(Id = "Valuables")]
        TalreLin.School.Utilities.ResourceAsset.ResourceBundle resourceBundle;

        public GameObject GetElement(string name)
        {
            return GetVlb(name).gameObject;
        }

        public TalreLin.School.Core.Valuables.Scripts.ValuableBase GetVlb(string name)
        {
            // The name is lowercased and the vlb_ prefix removed, so Vlb_Coins loads coins.
            var resourceName = name.ToLower().Replace("vlb_", "");
            return resourceBundle.Load<GameObject>(resourceName).GetComponent<TalreLin.School.Core.Valuables.Scripts.ValuableBase>();
        }
    }
    
    public class VlbPresent : ValuableBase 
    {
        [Inject]
        ValueableBk m_PBk = null;

        [SerializeField]
        GameObject m_RootCoins = null;
        
        [SerializeField]
        TextMesh m_Etiquette = null;
        /// <summary>
        /// Each value change updates the label and rebuilds the coin display from IntValue.
        /// </summary>
        public override void SetValue(float _value, float _valueMax = 1000f)
        {
            base.SetValue(_value, _valueMax);
            m_Etiquette.text = IntValue.ToString();
            ComputeCoins(IntValue);
            
        }

        /// <summary>
        /// Clears old coins and instantiates fresh ones under m_RootCoins with the value. Strips
        /// their colliders and Touchables, moves them and all children to the XRay layer, and packs
        /// the children without rescaling.
        /// </summary>
        void ComputeCoins(int _val) 
        {
            m_RootCoins.ClearAllChild();
            var coinsPrefab = m_PBk.GetVlb("CoinsDragable");
            var c = instantiator.InstantiatePrefabForComponent<ValuableBase>(coinsPrefab);
            c.SetValue(_val, 1000);
            c.transform.SetParent(m_RootCoins.transform);
            c.transform.localPosition = Vector3.zero;
            c.gameObject.DestroyAll<BoxCollider>(true);
            c.gameObject.DestroyAll<Touchable>(true);
            c.gameObject.layer = LayerMask.NameToLayer("XRay");
            c.gameObject.GetChildsRecu().ForEach((GO) => GO.layer = LayerMask.NameToLayer("XRay"));
            new Packer { m_FitScale = false }.Pack_LL(c.LChild);
        }
    }
}
