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

        /// <summary>
        /// The count is the one piece's own value, so it is already in units.
        /// </summary>
        protected override int SpawnUnit(IPipeButton button) => 1;
    }
}
