/*
 * Asset that describes one die type for the spawner menu: display name, icon and prefab. It is
 * created from the editor's asset menu.
 */
using UnityEngine;

namespace VALROVIA.Dice
{
    [CreateAssetMenu(fileName = "Dice-", menuName = "VALROVIA/DiceSpawnerBundle", order = 1)]
    public class DiceSpawnerBundle : ScriptableObject
    {
        public string diceName;
        public Sprite diceImage;
        public Dice dicePrefab;
    }
}
