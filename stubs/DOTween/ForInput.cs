// Stand-in for DOTween (DG.Tweening): Kill on a Sequence field that was never set. DOTween lets that pass; 023
// NumberRecognitionBox kills its feedback sequence before the first one is made.
// Written for this project from its callers.
namespace DG.Tweening
{
    public static partial class TweenExtensions
    {
        public static void Kill(this Sequence s, bool complete = false)
        {
            if (s != null) ((Tween)s).Kill(complete);
        }
    }
}
