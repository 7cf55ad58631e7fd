/*
 * Asset holding the drawing tool's settings: brush sizes and palette offered in menus, background
 * colour, undo depth, save slot count, and the pixel sizes of the canvas and of slot thumbnails.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.School.Core.Tools.BitmapDrawing.Config
{
    [CreateAssetMenu(fileName = "BitmapDrawingToolConfig", menuName = "TalreLin/School/DrawingTool/BitmapDrawingToolConfig", order = 1)]
    public class BitmapDrawingToolConfig : ScriptableObject
    {
        public List<float> brushSizes;
        /// <summary>
        /// The palette needs at least eight entries, since the UI starts with palette[7].
        /// </summary>
        public List<Color> palette;
        public Color backgroundColor;
        public int undoLevels = 3;
        public int saveSlots = 5;
        public int textureWidth = 512;
        public int textureHeight = 512;
        public int saveSlotTextureWidth = 100;
        public int saveSlotTextureHeight = 100;
    }
}
