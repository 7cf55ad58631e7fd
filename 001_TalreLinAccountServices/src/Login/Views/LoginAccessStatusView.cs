using UnityEngine;

namespace TalreLin.AccountServices.Login.Views
{
    /// <summary>
    /// Status icon of the user badge: one object per state, only the current one shown.
    /// </summary>
    public class LoginAccessStatusView : MonoBehaviour
    {
        public enum ViewState
        {
            Progress,
            Error,
            Ok
        }

        [SerializeField] private GameObject progress;
        [SerializeField] private GameObject error;
        [SerializeField] private GameObject ok;
        [SerializeField] private ViewState state;

        public ViewState State
        {
            get => state;
            set
            {
                state = value;
                progress.SetActive(value == ViewState.Progress);
                error.SetActive(value == ViewState.Error);
                ok.SetActive(value == ViewState.Ok);
            }
        }
    }
}
