using TalreLin.School.Core.Tools.PlaceValueCube.Entity;
using System.Linq;
using UnityEngine;
using valrovia.ViewSystem;
using Zenject;

namespace TalreLin.School.Core.Tools.PlaceValueCube.View
{
    /// <summary>
    /// Base for views that show place values: subclasses must accept values and labels, may
    /// override the two color setup calls, and read place colors through GetColor.
    /// </summary>
    public abstract class PlaceValueNumberView : valrovia.ViewSystem.View, IPlaceValueNumberView
    {
        [Inject] protected PlaceValueEntityManager.Settings settings;

        private System.Collections.Generic.List<PlaceValueEntityManager.Settings.Cube> cubeSettings;
        
        public abstract void SetPlaceValue(int place, int value);
        public abstract void SetPlaceValueLabel(int place, string value);
        
        public virtual void SetUpPlaceValueColors()
        {
        }

        public virtual void SetUpPlaceValueLabelColors()
        {
        }

        /// <summary>
        /// Sorts the settings by place once and caches them; place indexes that sorted list, so it
        /// matches the place number only when places run 0, 1, 2, … without gaps. Later changes to
        /// the settings are not seen.
        /// </summary>
        protected Color GetColor(int place)
        {
            if (cubeSettings == null)
            {
                cubeSettings = settings.GetSettings().OrderBy(s => s.place).ToList();
            }
            return cubeSettings[place].color;
        }
    }
}
