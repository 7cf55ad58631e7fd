/*
 * Once, at Start, clears every child under the serialized title root and instantiates the resource
 * at the injected settings' title path in their place.
 */
using TalreLin.AccountServices.MainMenu;
using UnityEngine;
using Zenject;

namespace TalreLin.AccountServices.Login.Views.Components
{
    public class TitleLocalizer : MonoBehaviour
    {
        [Inject]
        private MainMenuController.Settings settings;

        [SerializeField]
        private RectTransform titleRoot;

        private void Start()
        {
            // Unity defers Destroy to the end of the frame, so walking the live child list here is
            // not disturbed.
            foreach (Transform child in titleRoot.transform)
            {
                Destroy(child.gameObject);
            }

            Instantiate(Resources.Load(settings.titleResourcePath), titleRoot);
        }
    }
}
