/*
 * A menu button for one die type. Init copies the name, icon and prefab from a bundle, and a click
 * asks DiceMain to spawn that prefab.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace VALROVIA.Dice
{
    [RequireComponent(typeof(Button))]
    public class DiceSpawner : MonoBehaviour
    {
        [Inject] private DiceMain main;
        
        [SerializeField] private Text nameText;
        [SerializeField] private Image diceImage;
        
        private Button button;

        private Dice dicePrefab;

        void Start()
        {
            button = GetComponent<Button>();
            // The listener is added in Start. Init only sets fields, so it can run before Start,
            // as it does right after SpawnerMenu instantiates the button.
            button.onClick.AddListener(AddNewDice);
        }

        public void Init(DiceSpawnerBundle bundle)
        {
            nameText.text = bundle.diceName;
            diceImage.sprite = bundle.diceImage;
            dicePrefab = bundle.dicePrefab;
        }

        private void AddNewDice()
        {
            main.AddDice(this.dicePrefab);
        }
    }
}
