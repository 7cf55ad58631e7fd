using UnityEngine;
using Zenject;

namespace VALROVIA.NumberLine
{
    ///Make the monobehavior cancellable
    ///Do not add in list directly, but invoke AddCancelable() from ICancelableManager before.
    public abstract class Cancelable : MonoBehaviour, ICancelable
    {
        [Inject]
        protected ICancelableManager cancelableManager;

        public abstract void Cancel();
      

    }
}
