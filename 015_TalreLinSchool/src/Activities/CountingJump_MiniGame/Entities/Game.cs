/*
 * Holds game-wide entity data. newGame is cleared in every LateUpdate, so a true value lasts only
 * for the frame it is set in.
 */
using TalreLin.Entities;
using UnityEngine;

namespace TalreLin.School.Activities.CountingJump_MiniGame.Entities
{
    public class Game : EntityProperty
    {
        public int playerCount;
        public SinglePlayerMode singleMode;
        public MultiPlayerMode multiMode;
        public bool newGame;

        public void LateUpdate()
        {
            newGame = false;
        }
    }
}
