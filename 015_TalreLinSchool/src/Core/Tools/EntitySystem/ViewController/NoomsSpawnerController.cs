using TalreLin.School.Core.Tools.Pipes2D;

namespace TalreLin.School.Core.Tools.EntitySystem.ViewController
{
    public class NoomsSpawnerController : ValuableEntitySpawnerController
    {
        /// <summary>
        /// Spawns a single piece whatever the count, so one input makes one piece.
        /// </summary>
        protected override void SpawnMultiple(int count, IPipeButton currentBtn)
        {
            SpawnFromButton(currentBtn);
        }
    }
}
