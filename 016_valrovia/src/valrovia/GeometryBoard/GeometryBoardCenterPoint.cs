/*
 * A board point placed between two GeometryBoardPoints. It records both of them and a coordinate
 * string, and can start with its image hidden.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace VALROVIA.GeometryBoard
{
    public class GeometryBoardCenterPoint : GeometryBoardPointBase
    {
        public GeometryBoardPoint CurrentBoardPoint0
        {
            get;
            private set;
        }
        public GeometryBoardPoint CurrentBoardPoint1
        {
            get;
            private set;
        }

        public string StrCoord
        {
            get;
            private set;
        }

        public void Init(GeometryBoardPoint _point0, GeometryBoardPoint _point1, string _strCoord, bool _activeImg = true)
        {
            CurrentBoardPoint0 = _point0;
            CurrentBoardPoint1 = _point1;
            StrCoord = _strCoord;

            var color = imgPoint.color;
            // With _activeImg false the image alpha becomes 0. Saving it into defaultColor makes
            // OnTouchAnimaiton(false) return to this colour, not to the colour captured in Awake.
            color.a = _activeImg ? color.a : 0;
            imgPoint.color = color;

            defaultColor = imgPoint.color;
        }
        
    }
}
