/*
 * Splits a Sushi into two through SushiUtils, cutting vertically or horizontally at cutValue. It
 * then announces the two new pieces and the removed source before destroying the source.
 */
using UnityEngine;
using Zenject;
using System;

namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts
{
    public class SushiCutter : MonoBehaviour, ISushiCreator, ISushiDestructor
    {

        #region FIELDS 

        [Inject] DiContainer instantiator;

        #endregion

        #region EVENTS

        public event Action<Sushi> OnSushiCreated;
        public event Action<Sushi> OnSushiDestroyed;

        #endregion

        #region PUBLIC

        public void Cut(Sushi sushiSource, bool verticalCut, int cutValue)
        {
            Sushi sushi1 = null;
            Sushi sushi2 = null;

            if(verticalCut){
                SushiUtils.CutVerticaly(sushiSource, cutValue, out sushi1,out sushi2, instantiator);
            } else {
                SushiUtils.CutHorizontaly(sushiSource, cutValue, out sushi1, out sushi2, instantiator);
            }

            OnSushiCreated?.Invoke(sushi1);
            OnSushiCreated?.Invoke(sushi2);
            OnSushiDestroyed?.Invoke(sushiSource);

            // Unity destroys the object at the end of the frame, so OnSushiDestroyed listeners can
            // still read the source during their callbacks.
            Destroy(sushiSource.gameObject);

        }
        #endregion

        #region UNITY LIFECYCLE

		private void OnDestroy()
		{
            OnSushiCreated = null;
            OnSushiDestroyed = null;
		}

		#endregion
	}
}
