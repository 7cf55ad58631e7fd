/*
 * Mutable flag that the claim controllers write and the mode components read.
 */
namespace TalreLin.AccountServices.ExplorationMode
{
    public class ExplorationMode
    {
        public bool Enabled { get; set; }
    }
}
