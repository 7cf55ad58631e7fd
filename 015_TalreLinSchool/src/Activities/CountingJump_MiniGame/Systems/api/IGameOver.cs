/*
 * Receives game-over notifications; calling it without an argument passes a null player.
 */
using TalreLin.School.Activities.CountingJump_MiniGame.Entities;

namespace TalreLin.School.Activities.CountingJump_MiniGame.Systems.api
{
    public interface IGameOver
    {
        //Player can be null
        void OnGameOver(Player player = null);
    }
}
