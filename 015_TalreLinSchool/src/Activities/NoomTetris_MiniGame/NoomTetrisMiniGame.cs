/*
 * Activity controller for the Noom Tetris mini-game; it adds nothing to ActivityController.
 */
using TalreLin.School.Activities.NoomTetris_MiniGame.Script;
using TalreLin.School.Core.Activities;
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.School.Activities.NoomTetris_MiniGame
{
    public class NoomTetrisMiniGame : ActivityController
    {

    }
}
