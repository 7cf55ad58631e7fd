/*
 * At Start, fills a content rect with one spawner button per bundle and then sizes the content's
 * height to fit. Buttons are created through the injection container so that DiceMain is injected
 * into each one. The height is 100 per button plus 40; for example, three bundles give 340.
 */
using UnityEngine;
using Zenject;

namespace VALROVIA.Dice
{
    public class SpawnerMenu : MonoBehaviour
    {
        [Inject] private IInstantiator instantiator;

        [SerializeField] private DiceSpawner spawnerPrefab;
        [SerializeField] private RectTransform content;

        [SerializeField] private DiceSpawnerBundle[] spawnerBundles;

        void Start()
        {
            int contentHeight = 0;
            foreach (var bundle in spawnerBundles)
            {
                var spawner = instantiator.InstantiatePrefabForComponent<DiceSpawner>(spawnerPrefab);
                spawner.Init(bundle);
                // Passing false keeps the prefab's local layout values instead of preserving its
                // world position.
                spawner.transform.SetParent(content, false);
                contentHeight += 100;
            }

            content.sizeDelta = new Vector2(content.sizeDelta.x, contentHeight + 40);
        }
    }
}
