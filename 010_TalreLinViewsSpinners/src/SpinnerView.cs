/*
 * Keeps the spinner shown while at least one source wants it, recording each source once and
 * forwarding every show request.
 */
using System.Collections.Generic;
using System.Linq;
using valrovia.ViewSystem;

namespace TalreLin.Views.Spinners
{
    public class SpinnerView : View
    {
        public IEnumerable<object> Sources => sources;

        private readonly List<object> sources = new();

        public void SetVisible(bool visible, object source)
        {
            if (visible)
            {
                if (sources.Contains(source) is false)
                {
                    sources.Add(source);
                }
                base.SetVisible(visible);
            }
            else
            {
                if (sources.Contains(source))
                {
                    sources.Remove(source);
                }

                // Hides only when no source remains, even if the releasing source was never
                // recorded.
                if (sources.Count == 0)
                {
                    base.SetVisible(false);
                }
            }
        }
    }
}
