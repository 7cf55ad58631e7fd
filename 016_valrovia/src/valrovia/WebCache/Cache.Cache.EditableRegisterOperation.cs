/*
 * Subclass of RegisterOperation that the cache's download loop changes as it works. Each finished
 * URL raises Progression and marks the operation done once Progression reaches Total. Failures are
 * counted separately, and later registrations enlarge Total.
 */
namespace VALROVIA.WebCache
{
    public partial class Cache : ICachedResourceHandler
    {
        private class EditableRegisterOperation : RegisterOperation
        {
            public EditableRegisterOperation(int _total) : base(_total) {}
            
            public void IncFinished()
            {
                ++Progression;
                if (Progression >= Total)
                {
                    IsDone	= true;
                }
            }

            public void IncFailure()
            {
                ++Failure;
            }

            public void AmmendList(int _by)
            {
                Total	+= _by;
            }
        }
    }
}
