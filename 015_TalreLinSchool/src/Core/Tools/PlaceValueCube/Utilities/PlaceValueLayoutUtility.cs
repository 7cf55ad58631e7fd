/*
 * Maps a 1-based cube count to grid coordinates, and those coordinates to world positions with
 * extra gaps between each group of ten, hundred and so on. GetCoordinates fills a different axis
 * order for each place. GetPosition uses PlaceValueUtility's digit count to peel the coordinates
 * apart from the highest power of ten downward. The bounds extensions wrap the positions of a cube
 * list.
 */
using System;
using System.Collections.Generic;
using TalreLin.CameraPerspective.Scripts;
using TalreLin.School.Core.Tools.PlaceValueCube.Entity;
using UnityEngine;

namespace TalreLin.School.Core.Tools.PlaceValueCube.Utilities
{
    public static class PlaceValueLayoutUtility
    {
        /// <summary>
        /// count is 1-based; 0 or more than 10000 throws. For place 0 the digits of index (count −
        /// 1) fill the axes: tens digit to x, units to y, hundreds to z, and each thousand adds 10
        /// to y. Count 11 gives (1, 0, 0); count 1001 gives index 1000 and (0, 10, 0).
        /// </summary>
        public static Vector3 GetCoordinates(int count, int place = 0)
        {
            if (count == 0 || count > 10000)
            {
                throw new ArgumentException("Invalid count parameter " + count + ": greater than 10000");
            }

            var index = count - 1;

            var x = 0;
            var y = 0;
            var z = 0;
            
            switch (place)
            {
                case 0:
                    x = (index >= 10000 ? index / 10000 * 10 : 0) + index % 100 / 10;
                    y = (index >= 1000 ? index / 1000 * 10 : 0) + index % 10;
                    z = (index >= 100000000 ? index / 10000000 : 0) + index % 1000 / 100;
                    break;
                // Each group of three along y steps z once, and each group of nine steps x once.
                case 3:
                    x = index / (3 * 3);
                    y = index % 3;
                    z = index / 3 % 3;
                    break;
                // Units digit to x, hundreds to y and tens to z, with each thousand adding 10 to
                // x; count 2 gives (1, 0, 0).
                case 1:
                    x = (index >= 1000 ? index / 1000 * 10 : 0) + index % 10;
                    y = index % 1000 / 100;
                    z = index % 100 / 10;
                    break;
                // Hundreds digit to x, tens to y and units to z, with each thousand adding 10 to
                // z.
                case 2:
                    x = index % 1000 / 100;
                    y = index % 100 / 10;
                    z = (index >= 1000 ? index / 1000 * 10 : 0) + index % 10;
                    break;
            }

            return new Vector3(x, y, z);
        }
        
        public static Vector3 GetPosition(int count, int place, Vector3 scale, Vector3 spacing)
        {
            return GetPosition(GetCoordinates(count, place), scale, spacing);
        }
        /// <summary>
        /// Each unit adds scale plus scale times spacing, and the multiple-of-10^n part of a
        /// coordinate gets an extra spacing term scaled by n + 1. With scale 1 and spacing 0.25, x
        /// 12 first takes 10, giving 10 + 10 × 2 × 0.25 = 15; the remaining 2 add 2 + 0.5, for 17.5
        /// in total. x 9 lands at 11.25.
        /// </summary>
        public static Vector3 GetPosition(Vector3 coordinates, Vector3 scale, Vector3 spacing)
        {
            var maxPlace = PlaceValueUtility.GetMaxPlace(ref coordinates);

            var position = Vector3.zero;
            var value = maxPlace > 0 ? coordinates : Vector3.zero;
            var vector = Vector3.zero;
            // Each pass strips the highest power of ten from all three axes at once, then
            // recomputes the place from what remains, so each power is handled once.
            while (maxPlace > 0)
            {
                var p = PlaceValueUtility.GetPow10(maxPlace);
                vector.x = (int)value.x / p;
                vector.y = (int)value.y / p;
                vector.z = (int)value.z / p;
                var occupation = Vector3.Scale(vector * p, scale);
                occupation += Vector3.Scale(occupation * (maxPlace + 1), spacing);
                position += occupation;
                coordinates -= vector * p;
                value.x = (int)value.x % p;
                value.y = (int)value.y % p;
                value.z = (int)value.z % p;
                maxPlace = PlaceValueUtility.GetMaxPlace(ref value);
            }

            // What is left is below 10 on every axis and gets plain scale plus spacing.
            coordinates = Vector3.Scale(coordinates, scale);
            position += coordinates + Vector3.Scale(coordinates, spacing);
            return position;
        }

        /// <summary>
        /// Only the first cube, and cubes at z 0 whose x or y ends a row of ten (9, 19, …), feed
        /// the bounds. Each position comes from TranslateZ with the entity's lens shift, position
        /// and half its depth, then is shifted by the camera z times the lens shift.
        /// </summary>
        public static Bounds CalculateBounds2D(this System.Collections.Generic.IEnumerable<Entity.PlaceValueCube> entities, int place,
                                             Vector3 perspectiveCameraPosition)
        {
            int index = 0;
            Bounds bounds = new Bounds();
            foreach (var entity in entities)
            {
                var coordinates = GetCoordinates(index + 1, place);
                var cubePosition = CameraPerspectiveUtils.TranslateZ(
                    entity.TransformPerspective.LensShift, entity.TransformPerspective.Position,
                    entity.size.z * 0.5f);
                cubePosition +=
                    new Vector3(perspectiveCameraPosition.z * entity.TransformPerspective.LensShift.x,
                                perspectiveCameraPosition.z * entity.TransformPerspective.LensShift.y);
                // Bounds starts at the first cube with zero size; without this step, the origin
                // would be enclosed too.
                if (index == 0)
                {
                    bounds.center = cubePosition;
                }

                if ((coordinates.z == 0 && ((coordinates.x + 1) % 10 == 0 || (coordinates.y + 1) % 10 == 0)) ||
                    (coordinates.x == 0 && coordinates.y == 0 && coordinates.z == 0)) 
                {
                    bounds.Encapsulate(cubePosition);
                }

                index++;
            }

            return bounds;
        }
        
        /// <summary>
        /// Encloses every cube's position; an empty list returns a zero-size box at the origin, and
        /// place is never read.
        /// </summary>
        public static Bounds CalculateBounds(this IEnumerable<Entity.PlaceValueCube> entities, int place)
        {
            int index = 0;
            Bounds bounds = new Bounds();
            foreach (var entity in entities)
            {
                var cubePosition = entity.TransformPerspective.Position;
                if (index == 0)
                {
                    bounds.center = cubePosition;
                }
                bounds.Encapsulate(cubePosition);
                index++;
            }
            return bounds;
        }
    }
}
