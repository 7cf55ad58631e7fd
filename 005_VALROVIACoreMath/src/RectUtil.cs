/*
 * Static helpers for axis-aligned Unity Rect values: growing a rectangle, scaling it about its
 * center, merging and clipping two rectangles, and testing or measuring a point against one. Every
 * method takes Rects by value and returns a new result, so the caller's rectangles are never
 * changed. Positive widths and heights are assumed throughout, since min and max edges are read as
 * x and x + width.
 */
using UnityEngine;

namespace VALROVIA.Core.Math
{
    public class RectUtil
    {

        /// <summary>
        /// Indicates whether the given _Pos is in the _R.Expand(_Dist) area
        /// </summary>
        /// 
        ///    .----------------------------------.
        ///    |                                  |
        ///    |   .-------------------------.    |
        ///    |   |     <--- _Dist --->     |    |
        ///    |   |                         |    |
        ///    |   |             .           |    |
        ///    |   |           _Pos          |    |
        ///    |   |                         |    |
        ///    |   |                         |    |
        ///    |   |            _R           |    |
        ///    |   |                         |    |
        ///    |   |                         |    |
        ///    |   '-------------------------'    |
        ///    |                                  |
        ///    '----------------------------------'
        /// 
        public static bool RectContainsPnt(Rect _R, Vector2 _Pos, float _Dist)
        {
            // Grows the rect by _Dist on all four sides, and a negative _Dist shrinks it. Example:
            // _R (0,0,10,10) with _Dist 2 becomes (-2,-2,14,14), which contains (11,5).
            Rect _Expanded = _R;
            _Expanded.x -= _Dist; _Expanded.y -= _Dist;
            _Expanded.width += 2.0f * _Dist;
            _Expanded.height += 2.0f * _Dist;
            // Rect.Contains includes the min edges and excludes the max edges, so a point exactly
            // on the expanded right or top border is outside.
            return _Expanded.Contains(_Pos);
        }

        /// <summary>
        /// Computes the distance between the given _Pos and the given rect _R
        /// </summary>
        /// 
        ///                │      
        ///    .───────────│───────────.
        ///    │           │           │
        /// ───┼───────────┼───┬───────┼───
        ///    │           │   │       │
        ///    │           │   │       │
        ///    │           │ ApproxDist│
        ///    │           │   │       │
        ///    │           │   │       │
        ///    │           │   │       │
        ///    │      _R   │   │       │
        ///    │           │   │       │
        ///    │           │   │       │
        ///    '───────────┼───┼───────'
        ///                │   │
        ///                │   │
        ///                │   │
        ///                │   │
        ///                │ _Pos
        ///             
        /// 
        public static float DistToRect(Rect _R, Vector2 _Pos)
        {
            float _YDist;
            float _MaxX = _R.x + _R.width, _MaxY = _R.y + _R.height;
            // Gap along each axis, zero when the position lies within the rect's span on that
            // axis.
            float _XDist = (_Pos.x < _R.x ? _R.x - _Pos.x : (_Pos.x > _MaxX ? _Pos.x - _MaxX : 0.0f));
            _YDist = (_Pos.y < _R.y ? _R.y - _Pos.y : (_Pos.y > _MaxY ? _Pos.y - _MaxY : 0.0f));

            // Returns the larger of the two gaps rather than the Euclidean distance. Example: rect
            // (0,0,10,10) and position (13,14) give gaps 3 and 4, so the result is 4 where the
            // straight-line distance would be 5; any point inside gives 0.
            return Mathf.Max(_XDist, _YDist);
        }

        /// <summary>
        /// Expands the given Rect _R1 so as it contains _R2
        /// </summary>
        /// 
        /// 
        ///    ┍--------------------------┑    ┍--┑
        ///    | ┍------------------------┓ |    ¦  ¦
        ///    | │            /\          │ |    ¦  ¦
        ///    | │           /  \  _R2    │ |    ¦  ¦
        ///    | │          <  _Pos       │ |    ¦  ¦
        ///    | │           \  /         │ |    ¦  ¦
        ///    | │            \/          │ |    ¦  ¦
        ///    | │  _R1                   │ | ==>   ¦
        ///    | │                        │ |    ¦  ¦
        ///    | │                        │ |    ¦  ¦
        ///    | │                        │ |    ¦  ¦
        ///    | ┗------------------------┛ |    ¦  ¦
        ///    ┕--------------------------┙    ┕--┙
        /// 
        public static Rect Union(Rect _R1, Rect _R2)
        {
            Rect _Bounds = new Rect();
                // Takes the smaller min edges and the larger max edges. Example: (0,0,2,2) and
                // (5,1,1,3) give x 0, y 0, width max(2,6) - 0 = 6 and height max(2,4) - 0 = 4. A
                // zero-size rect still pulls the union toward its position.
                _Bounds.x = Mathf.Min(_R1.x, _R2.x);
                _Bounds.y = Mathf.Min(_R1.y, _R2.y);
                _Bounds.width = (Mathf.Max(_R1.x + _R1.width, _R2.x + _R2.width)) - _Bounds.x;
                _Bounds.height = Mathf.Max(_R1.y + _R1.height, _R2.y + _R2.height) - _Bounds.y;
            return _Bounds;
        }

        /// <summary>
        /// Computes the recttangle on intersection of the given ect _R1 and _R2
        /// </summary>
        /// 
        ///    ┍--------------------------┓    ┍--┐
        ///    │ ┍------------------------┙    │  │
        ///    │ │            /\          │    ¦  ¦
        ///    │ │           /  \  _R2    │    ¦  ¦
        ///    │ │          <  _Pos       │    ¦  ¦
        ///    │ │           \  /         │    ¦  ¦
        ///    │ │            \/          │ ==>¦  ¦
        ///    │ │  _R1                   │    ¦  ¦
        ///    │ │                        │    └--┘
        ///    │ ┕------------------------┑
        ///    ┕--------------------------┛
        /// 
        public static Rect Intersection(Rect _R1, Rect _R2)
        {
            Rect _Bounds = new Rect();
            // The larger min edges and the smaller max edges bound the overlap. Example: (0,0,4,4)
            // and (2,1,5,1) give (2,1,2,1).
            _Bounds.x = Mathf.Max(_R1.x, _R2.x);
            _Bounds.y = Mathf.Max(_R1.y, _R2.y);
            _Bounds.width = (Mathf.Min(_R1.x + _R1.width, _R2.x + _R2.width)) - _Bounds.x;
            _Bounds.height = Mathf.Min(_R1.y + _R1.height, _R2.y + _R2.height) - _Bounds.y;
            // When the rects do not overlap, the size is clamped to zero but x and y keep the
            // larger min edges, so the empty result sits at that position rather than at the
            // origin.
            _Bounds.width = Mathf.Max(0.0f, _Bounds.width);
            _Bounds.height = Mathf.Max(0.0f, _Bounds.height);
            
            return _Bounds;
        }

        /// <summary>
        /// Indicates whether the given _R1 contains _R2
        /// </summary>
        ///    ┍--------------------------┑    ┍--┑
        ///    | ┍------------------------┓ |    ¦ C¦  C = true
        ///    | │            /\          │ |    ¦ O¦  O = true
        ///    | │           /  \  _R2    │ |    ¦ N¦  N = true
        ///    | │          <  _Pos       │ |    ¦ T¦  T = true
        ///    | │           \  /         │ |    ¦ A¦  A = true
        ///    | │            \/          │ |    ¦ I¦  I = true
        ///    | │  _R1                   │ | ==>¦ N¦  N = true
        ///    | │                        │ |    ¦ S¦  S = true
        ///    | │                        │ |    ¦  ¦  true
        ///    | │                        │ |    ¦  ¦  
        ///    | ┗------------------------┛ |    ┕--┙  
        ///    ┕--------------------------┛    
        /// 
        public static bool RectContainsRect(Rect _R1, Rect _R2)
        {
            // R2's corners are rebuilt from its center plus or minus half its size, and all four
            // must pass R1.Contains. Because that check excludes R1's max edges, an R2 that shares
            // R1's right or top edge is reported as not contained.
            bool _C = true;
            _C &= _R1.Contains(_R2.center + new Vector2(_R2.width, _R2.height) * 0.5f);              // en haut à droite
            _C &= _R1.Contains(_R2.center + new Vector2(-_R2.width, -_R2.height)  * 0.5f);          // en bas à gauche
            _C &= _R1.Contains(_R2.center + new Vector2(-_R2.width, _R2.height)  * 0.5f);               // en haut à gauche
            _C &= _R1.Contains(_R2.center + new Vector2(_R2.width, -_R2.height) * 0.5f);          // en bas à droite
            return _C;
        }

        /// <summary>
        /// Zooms _Src by the factor _Fact
        /// </summary>
        /// 
        ///    .--------------------------.      .----------------------.
        ///    |                          |      |                      |
        ///    |         /\               |      |      /\              |
        ///    |        /  \              |      |     /  \             |
        /// P  |       < _Pos             |      |    < _Pos            |
        ///:=> |        \  /              | ==>  |     \  /            P|
        ///    |       _Src               |	   |     _Src             |
        ///    |  (Width,Height)           |	   |  (Width xF, Height xF)    |
        ///    |                          |      |                      |
        ///    '--------------------------'      '----------------------'
        public static Rect ZoomRect(Rect _Src, float _Fact)
        {
            Rect _Res = _Src;
            // Scales the size, then shifts x and y by half the size change so the center stays
            // put. Example: (0,0,10,4) with factor 0.5 gives width 5, height 2, x 2.5 and y 1,
            // still centered on (5,2). A factor above 1 moves x and y back so the rect grows on
            // every side.
            _Res.width *= _Fact;
            _Res.height *= _Fact;
            _Res.x += (_Src.width - _Res.width) / 2.0f;
            _Res.y += (_Src.height - _Res.height) / 2.0f;
            return _Res;
        }

        /// <summary>
        /// Zooms _Src by the factors _FactW and _FactH
        /// </summary>
        /// 
        ///    .--------------------------.      .----------------------.
        ///    |                          |      |                      |
        ///    |         /\               |      |      /\              |
        ///    |        /  \              |      |     /  \             |
        /// P  |       < _Pos             |      |    < _Pos            |
        ///:=> |        \  /              | ==>  |     \  /            P|
        ///    |       _Src               |	   |     _Src             |
        ///    |  (Width,Height)           |	   | (Width xW, Height xH) |
        ///    |                          |      |                      |
        ///    '--------------------------'      '----------------------'
        public static Rect ZoomRect(Rect _Src, float _FactW, float _FactH)
        {
            Rect _Res = _Src;
            // Uses the same centering as the single-factor overload, with width and height scaled
            // separately.
            _Res.width *= _FactW;
            _Res.height *= _FactH;
            _Res.x += (_Src.width - _Res.width) / 2.0f;
            _Res.y += (_Src.height - _Res.height) / 2.0f;
            return _Res;
        }

        /// <summary>
        /// Grows each side by _Dist while keeping the center, the same expansion RectContainsPnt
        /// tests against; width and height grow by twice _Dist, and a negative _Dist shrinks the
        /// rect.
        /// </summary>
        public static Rect ExpandRect(Rect _Src, float _Dist)
        {
            Rect _Res = _Src;
            _Res.width += 2.0f * _Dist;
            _Res.height += 2.0f * _Dist;
            _Res.x -= _Dist;
            _Res.y -= _Dist;
            return _Res;
        }
    }
}
