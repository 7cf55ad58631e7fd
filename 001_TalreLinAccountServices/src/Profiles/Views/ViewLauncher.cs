/*
 * Flips the linked view between visible and hidden on each click of the Button on this object.
 * RequireComponent ensures GetComponent finds the Button when Start adds the listener.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using valrovia.ViewSystem;
using Zenject;

namespace TalreLin.AccountServices.Profiles.Views
{
    /// <summary>
    /// Launch/Close linked view when clicking current object
    /// </summary>
    [RequireComponent(typeof(Button))]
    public class ViewLauncher : MonoBehaviour
    {
        [SerializeField] private View view;

        void Start()
        {
            this.GetComponent<Button>().onClick.AddListener(OnClick);
        }

        private void OnClick()
        {
            view.SetVisible(!view.Visible);
        }
    }
}
