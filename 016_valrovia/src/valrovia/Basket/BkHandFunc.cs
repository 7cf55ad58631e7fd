/*
 * Static layout helpers that return an offset for item i of NbTot around a centre point.
 * PosInDice, which BkHand.MoveLItem uses for held items, lays items out like dice pips. The others
 * give spiral, fractal and wheel patterns. Depth is folded into z so overlapping items sort by
 * position, and some layouts rotate with Time.time for larger counts.
 */
using UnityEngine;
using VALROVIA.Core.Math;

namespace VALROVIA.Basket
{
    public class BkHandFunc
    {
        public static Vector3 PosInFibonacciCluster(int i, float Diameter)
        {
            Vector3 result = Vector3.zero;
            if (i > 0)
            {
                // Index 0 sits at the origin; each next index turns by 0.618 of a full turn, with
                // radius growing as sqrt(i)/10 and z rising by a tenth of the diameter per index.
                float grainAngle = i * Mathf.PI * 2 * 0.618f;
                result.x = Mathf.Cos(grainAngle) * Diameter * 0.5f * (1 + Mathf.Sqrt(i) / 10.0f);
                result.y = Mathf.Sin(grainAngle) * Diameter * 0.5f * (1 + Mathf.Sqrt(i) / 10.0f);
                result.z = Diameter * 0.1f * i;
            }
            return result;
        }

        public static Vector3 PosInFractal(int i, int NbTot, float Radius)
        {
            Vector3 vec = Vector3.zero;
            if (NbTot > 1)
            {
                // Two items sit at ±Radius on x.
                if (NbTot == 2) vec = new Vector3(Radius * (i - 0.5f) * 2, 0, 0);
                // Counts 3, 5, 6 and 7 start as a regular polygon from the top; for 6 the block
                // below replaces it.
                if (NbTot == 3 || NbTot == 5 || NbTot == 7 || NbTot == 6)
                {
                    float cosAngle = Mathf.Cos(i * 2 * Mathf.PI / NbTot + Mathf.PI * 0.5f);
                    float sinAngle = Mathf.Sin(i * 2 * Mathf.PI / NbTot + Mathf.PI * 0.5f);
                    vec = new Vector3(Radius * cosAngle, Radius * sinAngle, 0);
                }
                // Four items are two pairs, each pair offset sideways by the perpendicular of the
                // inner pair position.
                if (NbTot == 4)
                {
                    Vector3 v4 = PosInFractal(i / 2, 2, Radius);
                    Vector3 n2 = PosInFractal(i % 2, 2, Radius);
                    vec = v4 + (Vector3)VectorUtil.Perpendicular(n2);
                }
                // Six items form two small triangles at ±Radius, the left one turned half a
                // circle.
                if (NbTot == 6)
                {
                    Vector3 v2 = PosInFractal(i / 3, 2, Radius);
                    float angleRotate = Mathf.PI;
                    if (i >= 3) angleRotate = 0;
                    float angletot = angleRotate + (i % 3) * 2 * Mathf.PI / 3;
                    float cosAngle = Mathf.Cos(angletot);
                    float sinAngle = Mathf.Sin(angletot);
                    Vector3 v1 = new Vector3(Radius * 0.33f * cosAngle, Radius * 0.33f * sinAngle, 0);
                    vec = v2 + v1;
                }
                if (NbTot == 8)
                {
                    Vector3 v2 = PosInFractal(i / 4, 2, Radius);
                    Vector3 v3 = PosInFractal((i / 2) % 2, 2, Radius);
                    Vector3 v4 = v2 + (Vector3)VectorUtil.Perpendicular(v3);
                    Vector3 n2 = PosInFractal(i % 2, 2, Radius / 3);
                    n2 = VectorUtil.Rotate(n2, Mathf.Atan2(v4.y, v4.x));
                    vec = v4 + n2;
                }
                if (NbTot == 9)
                {
                    Vector3 v4 = PosInFractal(i / 3, 3, Radius);
                    Vector3 v5 = PosInFractal(i % 3, 3, Radius / 3);
                    vec = v4 + v5;
                }

                // Ten items form two pentagons, the second with radius one third larger, spun half
                // a turn per unit of Time.time.
                if (NbTot == 10)
                {
                    vec = PosInFractal(i % 5, 5, Radius + (i / 5) * Radius / 3);
                    vec = VectorUtil.Rotate(vec, Time.time * Mathf.PI);
                }
            }
            else
            {
                // A single item, or none, sits at the centre with fixed depth -2.1.
                return new Vector3(0, 0, -2.1f);
            }

            // Depth grows with distance from centre, e.g. distance 2×Radius gives z = -4.1, so
            // outer items draw in front.
            vec.z = -2.1f - (((Vector2)vec).magnitude / Radius);
            return vec;
        }

        public static Vector2 PosInWheel(int i, int NbTot, float Radius)
        {
            // Nine slots from the top going clockwise, 40° apart; index 9 and above sit at the
            // centre.
            if (i >= 9)
                return new Vector2(0, 0);

            float angle = Mathf.PI * (0.5f - 2 * i / 9.0f);

            return new Vector2(Mathf.Cos(angle) * Radius, Mathf.Sin(angle) * Radius);
        }

        public static Vector3 SetZFromXY(Vector3 Src)
        {
            Vector3 res = Src;
            // Depth shifts with position, e.g. (1, 2, 0) gets z = 0.019, so items at different
            // heights or x never share a depth.
            res.z = res.z + Src.y * 0.01f - Src.x * 0.001f;
            return res;
        }

        public static Vector3 PosInDice(int i, int NbTot, float Radius)
        {
            Vector3 vec = new Vector3(0, 0, 0);
            if (NbTot > 1)
            {
                // Odd counts put index 0 in the centre and lay the others out as the even count
                // below it.
                if (NbTot == 3 || NbTot == 5 || NbTot == 7 || NbTot == 9)
                {
                    if (i == 0)
                    {
                        return SetZFromXY(vec);
                    }
                    else
                        return PosInDice(i - 1, NbTot - 1, Radius);
                }

                // Two items sit on a diagonal, at (-R, -R) and (R, R).
                if (NbTot == 2)
                {
                    float x = (i - 0.5f) * 2;
                    float y = (i - 0.5f) * 2;
                    vec = new Vector3(Radius * x, Radius * y, vec.z);
                }

                // Integer division picks the side, e.g. i = 1 gives (-R, R) and i = 3 gives (R,
                // R).
                if (NbTot == 4)
                {
                    float x = (i / 2 - 0.5f) * 2;
                    float y = ((i % 2) - 0.5f) * 2;
                    vec = new Vector3(Radius * x, Radius * y, vec.z);
                }
                // Two columns of three, e.g. i = 4 gives (R, 0).
                if (NbTot == 6)
                {
                    float x = (i / 3 - 0.5f) * 2;
                    float y = ((i % 3) - 1);
                    vec = new Vector3(Radius * x, Radius * y, vec.z);
                }
                // The first two indices sit at ±R on the vertical axis and the rest reuse the six
                // layout.
                if (NbTot == 8)
                {
                    if (i < 2)
                    {
                        return SetZFromXY(new Vector3(0, Radius * (i - 0.5f) * 2, vec.z));
                    }
                    else
                        return PosInDice(i - 2, 6, Radius);
                }
                if (NbTot >= 10)
                {
                    if (i == 0)
                    {
                        return SetZFromXY(vec);
                    }
                    else
                    {
                        // Ten or more: index 0 is the centre and the others sit on a circle of
                        // NbTot-1 slots from the top, turned by -Time.time·π so the ring spins.
                        float cosAngle = Mathf.Cos((i - 1) * 2 * Mathf.PI / (NbTot - 1) + Mathf.PI * 0.5f);
                        float sinAngle = Mathf.Sin((i - 1) * 2 * Mathf.PI / (NbTot - 1) + Mathf.PI * 0.5f);
                        vec = new Vector3(Radius * cosAngle, Radius * sinAngle, 0);
                        vec = VectorUtil.Rotate(vec, -Time.time * Mathf.PI);
                        return SetZFromXY(vec);
                    }
                }
                return SetZFromXY(vec);
            }

            return SetZFromXY(vec);
        }
    }
}
