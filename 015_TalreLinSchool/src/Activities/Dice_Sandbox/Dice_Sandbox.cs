/*
 * Spawns the dice sandbox's starting dice. When a configuration is applied, it runs the base setup
 * and then asks the injected DiceMain to add as many dice of each kind as the config counts. Each
 * kind uses the dicePrefab of its matching spawner bundle, which is the only part of the three
 * serialized bundles read here.
 */
using Zenject;
using UnityEngine;

using TalreLin.School.Core.Activities.Sandbox;
using TalreLin.School.Core.Menus.ErrorFeedback;
using TalreLin.School.Core.Menus.SuccessfulFeedback;
using TalreLin.School.Core.Valuables.Scripts;

using VALROVIA.Dice;

using TMPro;

namespace TalreLin.School.Activities.Dice_Sandbox
{
    public class Dice_Sandbox : ActivitySandboxController<Dice_SandboxConfig>
    {
        [Inject]
        DiceMain diceMain;

        [SerializeField]
        DiceSpawnerBundle dice6SpawnerButton;
        [SerializeField]
        DiceSpawnerBundle dice10SpawnerButton;
        [SerializeField]
        DiceSpawnerBundle dice100SpawnerButton;

        public override void ComputeConfig(Dice_SandboxConfig config)
        {
            base.ComputeConfig(config);

            // A count of zero or less skips its loop, so that kind gets no dice; the default
            // config gives one die from dice6SpawnerButton and none from the other two.
            for (int i = 0; i < config.Dice6Count; i++)
            {
                diceMain.AddDice(dice6SpawnerButton.dicePrefab);
            }
            for (int i = 0; i < config.Dice10Count; i++)
            {
                diceMain.AddDice(dice10SpawnerButton.dicePrefab);
            }
            for (int i = 0; i < config.Dice100Count; i++)
            {
                diceMain.AddDice(dice100SpawnerButton.dicePrefab);
            }
        }
    }
}
