/*
 * Shows a value as coins whose prefab depends on the UI locale injected by Zenject. Compute builds
 * a temporary coin valuable, lets it lay out its own coins, moves those coins into this valuable's
 * LChild, then destroys the temporary object.
 */
using VALROVIA.Glocalization;
using UnityEngine;
using Zenject;

namespace TalreLin.School.Core.Valuables.Scripts
{
	public class ValuableMultiCoins : Valuable
    {
		[Inject]
		private LocaleManager localeManager;

        [SerializeField]
        private ValuableCoins m_CoinsEU;

        [SerializeField]
        private ValuableCoins m_CoinsNW;

        protected override void Compute(float _Value)
		{			
			if (m_ClearOnChange) Clear();

			m_Value = _Value;
            
			ValuableBase coins = m_CoinsEU;

            Glocale glocale = localeManager.CurrentLocaleUI;

            // The Norwegian Nynorsk and Bokmål locales use m_CoinsNW; every other locale uses
            // m_CoinsEU.
            if ((string)glocale == "nn-NO" || (string)glocale == "nb-NO")
            {
                coins = m_CoinsNW;
            }

            ValuableBase vlb = instantiator.InstantiatePrefabForComponent<ValuableBase>(coins);

			vlb.SetValue (_Value);

			// The coins are passed to SetParent and placed at the origin before the temporary
			// instance is destroyed.
			for (int i = 0; i < vlb.LChild.Count; i++) {
				SetParent( vlb.LChild [i] );
                vlb.LChild[i].transform.localPosition = Vector3.zero;
                m_LChild.Add( vlb.LChild [i]);
			}

			Destroy (vlb.gameObject);

			if (m_OnComputedLGO != null) {
				m_OnComputedLGO (m_LChild);
			}

			if (m_OnComputed != null) {
				m_OnComputed ();
			}
		}
	}
}
