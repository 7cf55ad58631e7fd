/*
 * Draws an unfilled piece as two copies of its mesh: a colored copy behind, and a tap-textured
 * copy scaled toward the piece center so the colored copy shows as a border. No center override
 * exists, so CacheCenter stays this transform's position.
 */
using UnityEngine;
using VALROVIA.Core.Math;

namespace TalreLin.School.Activities.NoomPuzzle_Quiz.Scripts
{
    public class PzlPieceCacheTap : PzlPieceCacheBase
    {
        [SerializeField] Texture m_TexTap;
        [SerializeField] Material m_MatCol;
        [SerializeField] Material m_MatTap;

        [SerializeField] Color m_BorderCol = Color.black;
        [SerializeField] float m_SizeBorder = 1f;

        public override void Compute(PuzzlePieceBase _pzl)
        {
            //COLOR PART
            var colP = Instantiate(_pzl.PzlPiece);
            colP.transform.parent = transform;
            // Local z 0.01 puts the colored copy behind the tap copy.
            colP.transform.localPosition = new Vector3(0, 0, 0.01f);
            var r1 = colP.GetComponent<Renderer>();
            // Instantiating the material keeps the color change off the shared asset; the same
            // holds for the tap material below.
            r1.material = Instantiate(m_MatCol);
            r1.material.color = m_BorderCol;

            //TAP PART
            var tapP = Instantiate(_pzl.PzlPiece);
            tapP.transform.parent = transform;
            var r2 = tapP.GetComponent<Renderer>();
            r2.material = Instantiate(m_MatTap);
            r2.material.mainTexture = m_TexTap;
            var bne = _pzl.PzlPiece.BoundsRender(true);
            // Doubles the tiling, repeating the tap texture twice along each axis.
            r2.material.mainTextureScale *= 2f;


            //ROOT FRONT MANAGER
            var rootF = new GameObject("RootFront");

            rootF.transform.parent = transform;

            rootF.transform.position = bne.center;
            var v = rootF.transform.localPosition;
            v.z = 0f;
            rootF.transform.localPosition = v;
            
            tapP.transform.parent = rootF.transform;
            // Puts the copy at the world origin, where the piece mesh was built, so scaling
            // RootFront about the bounds center shrinks it toward that center.
            tapP.transform.position = Vector3.zero;

            var v3 = tapP.transform.localPosition;
            v3.z = 0f;
            tapP.transform.localPosition = v3;

            // Shrinks each axis by 0.1 × m_SizeBorder in total. A 4 by 2 piece with border 1
            // scales to 0.975 by 0.95, leaving 0.05 of color on each side.
            var v4 = Vector3.one;
            v4.x -= 0.1f / bne.size.x * m_SizeBorder;
            v4.y -= 0.1f / bne.size.y * m_SizeBorder;
            rootF.transform.localScale = v4;
        }
    }
}
