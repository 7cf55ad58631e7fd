/*
 * Stores tagged colors: GetColor returns the first entry whose tags contain the name, else the
 * default. OnEnable hands ColorUtils a map from each entry's first tag to its color. An entry with
 * no tags, or two sharing a first tag, makes OnEnable throw.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TalreLin.School.Utilities
{
    [CreateAssetMenu(menuName = "TalreLin/School/Create ColorBundle", fileName = "ColorBundle", order = 10)]
    public class ColorBundle : ScriptableObject, IColorBundle
    {
        [SerializeField] private List<ColorSetting> colors;

        public Color GetColor(string name, Color defaultColor)
        {
            var color = colors.FirstOrDefault(color1 => color1.tags.Contains(name))?.color;
            return color ?? defaultColor;
        }

        private void OnEnable()
        {
            ColorUtils.SetDColor(colors.ToDictionary(c => c.tags.First(), c => c.color));
        }

        [System.Serializable]
        public class ColorSetting
        {
            public Color color;
            public List<string> tags;
        }
    }
}
