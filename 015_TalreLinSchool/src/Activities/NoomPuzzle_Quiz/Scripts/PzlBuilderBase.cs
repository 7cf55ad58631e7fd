/*
 * Splits a texture into puzzle pieces by color. Build scans every pixel column by column, and each
 * unclaimed pixel seeds a 4-connected flood fill over pixels of exactly the same color, optionally
 * capped at m_MaxPieceSize. A region whose seed color has alpha above zero becomes a piece, which
 * is given the cache prefab and texture before its points; transparent regions are only marked as
 * claimed. If any piece was made, the pieces go to a new puzzle placed at the origin; otherwise
 * Build returns null.
 */
using System.Collections.Generic;
using UnityEngine;
using VALROVIA.Core.Math;
using Zenject;

namespace TalreLin.School.Activities.NoomPuzzle_Quiz.Scripts
{
    public class PzlBuilderBase : IPzlBuilder
    {
        #region FIELDS

        private IInstantiator instantiator;
        public PuzzlePieceBase m_PzlPiecePrefab;
        public PzlPieceCacheBase m_PzlPCachePrefab;
        public PuzzleBase m_PzlPrefab;

        /// <summary>
        /// Zero or below means no cap. With a cap of 3, a vertical run of 5 same-color pixels from
        /// y 0 yields pieces of 3 and 2 pixels, because the second seed starts at y 3.
        /// </summary>
        public int m_MaxPieceSize = -1;
        #endregion

        public PzlBuilderBase(IInstantiator instantiator)
        {
            this.instantiator = instantiator;
        }

        public virtual PuzzleBase Build(Texture2D _tex)
        {
            PuzzleBase pzl = null;

            List<Vector2> LPntUnavailable = new List<Vector2>();
            List<PuzzlePieceBase> LPzP = new List<PuzzlePieceBase>();
            for (int i = 0; i < _tex.width; i++)
            {
                for (int j = 0; j < _tex.height; j++)
                {
                    Vector2 start = new Vector2(i, j);
                    // Claimed pixels cannot seed again, and every region is added to the claimed
                    // list, so pieces never share a pixel.
                    if (LPntUnavailable.Contains(start) == false)
                    {
                        Color colPzlP = Color.black;
                        //Get sub List from Texture
                        var lPntT = GetSubL(start, _tex, out colPzlP, LPntUnavailable, m_MaxPieceSize);
                        if (colPzlP.a > 0)
                        {
                            var pzlP = instantiator.InstantiatePrefabForComponent<PuzzlePieceBase>(m_PzlPiecePrefab);
                            // Order matters: SetPnts reads both the cache prefab and the texture.
                            pzlP.SetCache(m_PzlPCachePrefab);
                            pzlP.SetTexture(_tex);
                            pzlP.SetPnts(lPntT);

                            LPzP.Add(pzlP);
                        }
                        // Transparent regions are claimed too, so their pixels are not retried as
                        // seeds.
                        LPntUnavailable.AddRange(lPntT);
                    }
                }
            }
            if (LPzP.Count > 0)
            {
                pzl = instantiator.InstantiatePrefabForComponent<PuzzleBase>(m_PzlPrefab);
                pzl.SetPieces(LPzP);
                pzl.transform.position = Vector3.zero;
            }
            return pzl;
        }

        private List<Vector2> GetSubL(Vector2 _start, Texture2D _tex, out Color _color, List<Vector2> _lPntUnavailable, int _maxSize = -1)
        {
            List<Vector2> LPnt = new List<Vector2>();
            //read start pixel color
            var c = _tex.GetPixel(_start);
            _color = c;

            LPnt.Add(_start);
            //Test Near -> Recursif
            ParseTex(ref LPnt, _start, c, _tex, _lPntUnavailable, _maxSize);

            return LPnt;
        }

        /// <summary>
        /// Depth-first recursive growth that tries the left, right, up, then down neighbor of each
        /// accepted pixel.
        /// </summary>
        private void ParseTex(ref List<Vector2> _lPnt, Vector2 _center, Color _col, Texture2D _tex, List<Vector2> _lPntUnavailable, int _maxSize = -1)
        {
            //Compute ColorPoint sur le pixel de gauche
            var tst = _center + new Vector2(-1, 0);
            ParseTex_LL(ref _lPnt, tst, _col, _tex, _lPntUnavailable, _maxSize);

            //Compute ColorPoint sur le pixel de droite
            tst = _center + new Vector2(1, 0);
            ParseTex_LL(ref _lPnt, tst, _col, _tex, _lPntUnavailable, _maxSize);

            //Compute ColorPoint sur le pixel du haut
            tst = _center + new Vector2(0, 1);
            ParseTex_LL(ref _lPnt, tst, _col, _tex, _lPntUnavailable, _maxSize);

            //Compute ColorPoint sur le pixel du bas
            tst = _center + new Vector2(0, -1);
            ParseTex_LL(ref _lPnt, tst, _col, _tex, _lPntUnavailable, _maxSize);
        }

        private void ParseTex_LL(ref List<Vector2> _lPnt, Vector2 _pos, Color _col, Texture2D _tex, List<Vector2> _lPntUnavailable, int _maxSize = -1)
        {
            //If maxSize is designated
            if (_maxSize <= 0 || _lPnt.Count < _maxSize)
            {
                //If the point is not inside already other puzzlepiece, we test it
                if (!_lPnt.Contains(_pos) && !_lPntUnavailable.Contains(_pos))
                {
                    //if the color is the same, we test new pixels near this one
                    if (TestColor_LL(_pos, _col, _tex) == true)
                    {
                        _lPnt.Add(_pos);
                        ParseTex(ref _lPnt, _pos, _col, _tex, _lPntUnavailable, _maxSize);
                    }
                }
            }
        }

        private bool TestColor_LL(Vector2 _pos, Color _col, Texture2D _tex)
        {
            bool ret = false;
            // Neighbors outside the texture are rejected here, which stops growth at the edges.
            if (_pos.x >= 0 && _pos.x < _tex.width && _pos.y >= 0 && _pos.y < _tex.height)
            {
                // Exact color equality: a neighbor that differs in any channel, alpha included,
                // belongs to a separate region.
                if (_tex.GetPixel(_pos) == _col)
                {
                    ret = true;
                }
            }
            return ret;
        }
    }
}
