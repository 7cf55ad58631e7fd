/*
 * Serializable description of a geometry board: elastic shapes, stickers with movement paths,
 * board type, map mode, size and start coordinate. It offers separate comparisons for different
 * checks. Equals compares contents, type, start and size. CoordEquals matches stickers by position
 * and elastics by ElasticData.CoordEquals. TypeEquals matches elastics by geometry type.
 * MoveDataEquals checks each sticker here against the move paths of the other board's stickers.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;


namespace VALROVIA.GeometryBoard
{
    [System.Serializable]
    public partial class GeometryBoardData
    {
        [System.Serializable]
        public partial class ElasticData
        {
            /// <summary>
            /// Derived from the angles list, so it always matches angles.Count.
            /// </summary>
            public int angleCount { get { return angles.Count; } }
            public Color color;
            public bool isFill;
            public GeometryTypes geometryType;
            public List<GeoCoordinate> CoordList = new List<GeoCoordinate>();
            public List<int> angles = new List<int>();

            public bool TypeEquals(object obj)
            {
                if (obj == null || !(obj is ElasticData))
                {
                    return false;
                }

                ElasticData other = obj as ElasticData;
                // Two non-None types must be identical. When either one is None, the result falls
                // to the HasFlag test in both directions, so the types match when one's flag set
                // contains the other's.
                if (this.geometryType != GeometryTypes.None && other.geometryType != GeometryTypes.None)
                {
                    if (this.geometryType != other.geometryType)
                    {
                        return false;
                    }
                }
                return (this.geometryType.HasFlag(other.geometryType) ||
                        other.geometryType.HasFlag(this.geometryType));
            }
            public override int GetHashCode()
            {
                return base.GetHashCode();
            }
        }

        public List<ElasticData> elasticDatas = new List<ElasticData>();
        public List<StickerData> stickerDatas = new List<StickerData>();
        public BoardyTypes boardType;
        public MapMode mapMode;
        public int boardSize0;
        public int boardSize1;
        public GeoCoordinate startCoordinate;

        public override bool Equals(object obj)
        {
            if (obj == null || !(obj is GeometryBoardData))
            {
                return false;
            }

            GeometryBoardData other = obj as GeometryBoardData;

            // Containment goes through List.Contains and so through each element's Equals. The
            // check only runs one way and counts are not compared, so extra entries in other still
            // pass. mapMode is not compared.
            foreach (var element in elasticDatas)
            {
                if (!other.elasticDatas.Contains(element))
                    return false;
            }

            foreach (var sticker in stickerDatas)
            {
                if (!other.stickerDatas.Contains(sticker))
                    return false;
            }

            return (this.boardType == other.boardType &&
                    this.startCoordinate.Equals(other.startCoordinate) &&
                    this.boardSize0 == other.boardSize0 &&
                    this.boardSize1 == other.boardSize1);
        }

        /// <summary>
        /// Each elastic and sticker here needs some positional match in data, and the counts must
        /// agree. Two entries here may match the same entry in data.
        /// </summary>
        public bool CoordEquals(GeometryBoardData data)
        {
            foreach (var info in elasticDatas)
            {
                if (!data.elasticDatas.Any(d => d.CoordEquals(info)))
                    return false;
            }

            foreach (var info in stickerDatas)
            {
                if (!data.stickerDatas.Any(s => s.CoordEquals(info)))
                    return false;
            }
            return (this.boardType == data.boardType && this.mapMode == data.mapMode &&
                    this.elasticDatas.Count == data.elasticDatas.Count &&
                    this.stickerDatas.Count == data.stickerDatas.Count);
        }

        public bool TypeEquals(GeometryBoardData data)
        {
            // Equal counts are required first. After that, each elastic here needs at least one
            // elastic in data with a compatible geometry type.
            if (elasticDatas.Count != data.elasticDatas.Count)
            {
                return false;
            }

            foreach (var elastic in elasticDatas)
            {
                if (!data.elasticDatas.Any(d => d.TypeEquals(elastic)))
                    return false;
            }

            return true;
        }

        public bool MoveDataEquals(GeometryBoardData data)
        {
            if (this.mapMode != data.mapMode)
            {
                return false;
            }
            if (this.stickerDatas.Count != data.stickerDatas.Count)
            {
                return false;
            }


            foreach (var stickerData in stickerDatas)
            {
                // Here d is the sticker from data, so this passes when some sticker in data has a
                // move path that ends on this sticker's coordinate. This board supplies the
                // targets and data supplies the moves.
                if (data.stickerDatas.Where(d => d.MoveDataEquals(stickerData))
                                     .FirstOrDefault() == null)
                    return false;
            }

            return true;

        }

        

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    [System.Serializable]
    public class StickerData
    {
        public Sprite sprite;
        public Color color;
        public GeoCoordinate coordinate;
        public MoveData moveData = new MoveData();

        public override bool Equals(object obj)
        {
            // GetType equality demands the exact same runtime type, so a subclass instance never
            // equals a StickerData.
            if (obj == null || this.GetType() != obj.GetType())
            {
                return false;
            }

            StickerData other = obj as StickerData;
            return (sprite == other.sprite) && (coordinate.Equals(other.coordinate));
        }

        public bool CoordEquals(object obj)
        {
            if (obj == null || this.GetType() != obj.GetType())
            {
                return false;
            }

            StickerData other = obj as StickerData;
            return coordinate.Equals(other.coordinate);
        }
        
        public bool MoveDataEquals(object obj)
        {
            if (obj == null || this.GetType() != obj.GetType())
            {
                return false;
            }
            StickerData other = obj as StickerData;
            // Compares this sticker's path end with the other sticker's position.
            // moveData.startCoordinate must be set first, because the default MoveData leaves it
            // null and GetEndCoord copies it.
            return moveData.GetEndCoord().Equals(other.coordinate);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    [System.Serializable]
    public class GeoCoordinate
    {
        public int x, y;

        /// <summary>
        /// Returns a new instance on every read, so a caller can change x or y without affecting
        /// other users of Zero.
        /// </summary>
        public static GeoCoordinate Zero { get { return new GeoCoordinate(0, 0); } }

        public GeoCoordinate(int _x, int _y)
        {
            this.x = _x;
            this.y = _y;
        }

        internal GeoCoordinate Copy()
        {
            return new GeoCoordinate(x, y);
        }

        public UnityEngine.Vector2 ToVector()
        {
            return new Vector2(x, y);
        }

        public override bool Equals(object obj)
        {
            if (obj == null || !(obj is GeoCoordinate))
            {
                return false;
            }

            GeoCoordinate other = obj as GeoCoordinate;
            // Equality is by value: two separate instances with the same x and y are equal.
            return (this.x == other.x && this.y == other.y);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    [System.Serializable]
    public class MoveData
    {
        public enum MoveAction
        {
            Left,
            Top,
            Right,
            Down
        }

        public GeoCoordinate startCoordinate;
        public List<MoveAction> moveActions = new List<MoveAction>();

        /// <summary>
        /// Leaves startCoordinate null. GetEndCoord needs it set before it is called.
        /// </summary>
        public MoveData()
        { }

        public MoveData(GeoCoordinate start)
        {
            this.startCoordinate = start;
        }

        public GeoCoordinate GetEndCoord()
        {
            // Works on a copy so that replaying the moves never changes startCoordinate. Example:
            // start (2,3) with Left, Top, Top gives (1,5). Top raises y and Down lowers it.
            GeoCoordinate result = startCoordinate.Copy();
            foreach (var move in moveActions)
            {
                switch (move)
                {
                    case MoveAction.Left:
                        result.x -= 1;
                        break;
                    case MoveAction.Top:
                        result.y += 1;
                        break;
                    case MoveAction.Right:
                        result.x += 1;
                        break;
                    case MoveAction.Down:
                        result.y -= 1;
                        break;
                }
            }
            return result;
        }
    }
}
