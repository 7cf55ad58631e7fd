/*
 * Builds puzzle-piece mesh data: one axis-aligned quad per point, then texture coordinates that
 * map each quad onto its matching texel. EditMeshPoints must run before EditMeshUV, which writes
 * into the mesh created there and needs the same point count.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.School.Activities.NoomPuzzle_Quiz.Scripts
{
    public static class PuzzleUtils
    {
        public static void EditMeshPoints(ref MeshFilter _meshF, Vector2 _size, List<Vector3> _lPnt)
        {
            // Each point gets 4 vertices and 6 indices, so n points give 4n vertices and 6n
            // indices.
            var Vts = new Vector3[_lPnt.Count * 4];
            var Triangles = new int[_lPnt.Count * 6];

            var w = _size.x * .5f;
            var h = _size.y * .5f;
            for (int i = 0; i < _lPnt.Count; i++)
            {
                var cPos = _lPnt[i];
                // Corners in order bottom-left, top-left, bottom-right, top-right; triangles
                // (0,1,2) and (2,1,3) cover the quad.
                Vts[(i * 4)] = cPos + new Vector3(-w, -h, 0);
                Vts[(i * 4) + 1] = cPos + new Vector3(-w, h, 0);
                Vts[(i * 4) + 2] = cPos + new Vector3(w, -h, 0);
                Vts[(i * 4) + 3] = cPos + new Vector3(w, h, 0);
            }

            for (int i = 0; i < _lPnt.Count; i++)
            {
                Triangles[i * 6] = i * 4;
                Triangles[(i * 6) + 1] = (i * 4) + 1;
                Triangles[(i * 6) + 2] = (i * 4) + 2;

                Triangles[(i * 6) + 3] = (i * 4) + 2;
                Triangles[(i * 6) + 4] = (i * 4) + 1;
                Triangles[(i * 6) + 5] = (i * 4) + 3;
            }

            if (_meshF.mesh == null)
            {
                _meshF.mesh = new Mesh();
            }

            // Clearing first drops the old triangles, so assigning a smaller vertex array leaves
            // no indices pointing past its end.
            _meshF.mesh.Clear();
            _meshF.mesh.vertices = Vts;
            _meshF.mesh.triangles = Triangles;
        }

        public static void EditMeshUV(ref MeshFilter _meshF, Texture2D _tex, List<Vector3> _lPnt)
        {
            var UVs = new Vector2[_lPnt.Count * 4];

            for (int i = 0; i < _lPnt.Count; i++)
            {
                var pxX = _lPnt[i].x / _tex.width;
                // The UV span is just under one texel, keeping sampling inside that pixel: with
                // width 10, x 3 maps to u 0.3 through 0.399.
                var szX = 0.99f / _tex.width;
                var pxY = _lPnt[i].y / _tex.height;
                var szY = 0.99f / _tex.height;

                UVs[(i * 4)] = new Vector2(pxX, pxY);
                UVs[(i * 4) + 1] = new Vector2(pxX, pxY + szY);
                UVs[(i * 4) + 2] = new Vector2(pxX + szX, pxY);
                UVs[(i * 4) + 3] = new Vector2(pxX + szX, pxY + szY);
            }

            _meshF.mesh.uv = UVs;
        }
    }
}
