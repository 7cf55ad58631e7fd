/*
 * When the scene starts, gives each spawner image the icon configured for its place, looking each
 * place up in the injected cube settings.
 */
using System.Collections.Generic;
using TalreLin.School.Core.Tools.PlaceValueCube.Entity;
using TalreLin.School.Core.Tools.PlaceValueCube.Utilities;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace TalreLin.School.Core.Tools.PlaceValueCube.View
{
    public class PlaceValueSpawnerViewController : MonoBehaviour
    {
        [Inject] private PlaceValueEntityManager.Settings settings;

        [SerializeField] private List<SpawnerView> spawnerViews;

        private void Start()
        {
            SetIcons();
        }

        private void SetIcons()
        {
            foreach (var spawnerView in spawnerViews)
            {
                spawnerView.image.sprite = settings.GetSetting(spawnerView.place).icon;
            }
        }
        
        /// <summary>
        /// Inspector pairing of a spawner image with the place whose icon it shows.
        /// </summary>
        [System.Serializable]
        private class SpawnerView
        {
            public Image image;
            public int place;
        }
    }
}
