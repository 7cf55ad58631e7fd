/*
 * Serializable snapshot of a board: its side length, the cell colours passed to ColorBoard, and
 * each pencil as an origin cell plus points relative to it. Clone deep-copies the lists so a
 * snapshot and the live board never share them. Equality compares size and colours in order but
 * ignores pencil order, and the hash codes are built to agree with that.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

namespace TalreLin.School.Core.Tools.DrawBoard {

    [Serializable]
    public class DrawBoardState : IEquatable<DrawBoardState> {
        /// <summary>
        /// Range only limits the inspector field; code can set any value.
        /// </summary>
        [Range(2, 10)]
        public int size = defaultSize;
        public List<Color> colors = defaultColors.ToList();
        public List<DrawPencilState> pencils = new List<DrawPencilState>();

        private const int defaultSize = 4;
        /// <summary>
        /// Copied with ToList wherever it is used, so no instance holds this shared list.
        /// </summary>
        private static List<Color> defaultColors
            = new List<Color>() { Color.white };

        public DrawBoardState Clone() {
            return new DrawBoardState() {
                size = size,
                colors = colors.ToList(),
                pencils = pencils.Select(p => p.Clone()).ToList()
            };
        }

        public void Clear() {
            size = defaultSize;
            colors = defaultColors.ToList();
            pencils = new List<DrawPencilState>();
        }

        public bool ContainsPencil(DrawPencilState pencil) {
            // Uses DrawPencilState value equality rather than reference equality.
            return pencils.Contains(pencil);
        }

        public DrawPencilState GetPencilFromCoordinates(Vector2Int coordinates) {
            // Returns the first pencil at that cell, or null if there is none.
            return pencils.FirstOrDefault(p => p.coordinates == coordinates);
        }

        public bool Equals(DrawBoardState other) {
            if (other == null) {
                return false;
            }

            if (ReferenceEquals(this, other)) {
                return true;
            }

            if (this.size == other.size && colors.SequenceEqual(other.colors)) {
                // Both pencil lists are sorted by x then y, so list order doesn't matter; OrderBy
                // is stable, so two pencils on the same cell still compare in their list order.
                return pencils.OrderBy(p => new ComparableVector2Int(p.coordinates))
                    .SequenceEqual(other.pencils.OrderBy(p => new ComparableVector2Int(p.coordinates)));
            }

            return false;

        }

        public override bool Equals(object obj) {
            if (obj == null) {
                return false;
            }
            if (ReferenceEquals(this, obj)) return true;
            // An exact type match is required, so a subclass instance is never equal.
            if (obj.GetType() != this.GetType()) return false;
            return Equals((DrawBoardState)obj);
        }

        public override int GetHashCode() {
            unchecked {
                int colorsHash = colors != null ? colors.Aggregate(17, (h, c) => h * 31 + c.GetHashCode()) : 0;
                // Pencil hashes are summed, so the result doesn't depend on list order, in line
                // with Equals; colours are folded in order, like SequenceEqual.
                int pencilsHash = pencils != null ? pencils.Aggregate(0, (h, p) => h + p.GetHashCode()) : 0;
                return (((size * 397) ^ colorsHash) * 397) ^ pencilsHash;
            }
        }

        class ComparableVector2Int : IComparable<ComparableVector2Int> {
            private int x;
            private int y;
            public ComparableVector2Int(int x, int y) {
                this.x = x;
                this.y = y;
            }
            public ComparableVector2Int(Vector2Int v) : this(v.x, v.y) { }

            public int CompareTo(ComparableVector2Int other) {
                var xC = x.CompareTo(other.x);
                // Orders by x, then by y: (1,5) sorts before (2,0).
                return xC == 0 ? y.CompareTo(other.y) : xC;
            }
        }
    }

    [Serializable]
    public class DrawPencilState : IEquatable<DrawPencilState> {
        public Vector2Int coordinates;
        public List<Vector2Int> points;

        public DrawPencilState Clone() {
            return new DrawPencilState {
                coordinates = coordinates,
                points = points.ToList()
            };
        }

        public bool Equals(DrawPencilState other) {
            if (other == null) {
                return false;
            }

            if (ReferenceEquals(this, other)) {
                return true;
            }

            // Equal when both have the same origin cell and the same points in the same order.
            return this.coordinates.Equals(other.coordinates)
                && points.SequenceEqual(other.points);
        }

        public override bool Equals(object obj) {
            if (obj == null) {
                return false;
            }
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != this.GetType()) return false;
            return Equals((DrawPencilState)obj);
        }

        public override int GetHashCode() {
            unchecked {
                return (coordinates.GetHashCode() * 397) ^ (points != null ? points.Aggregate(17, (h, v) => h * 31 + v.GetHashCode()) : 0);
            }
        }
    }

}
