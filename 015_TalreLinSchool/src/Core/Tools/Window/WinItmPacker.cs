using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.School.Core.Tools.Window
{
    /// <summary>
    /// Grid layout for items assumed to be 1 unit in size, placed 1.5 units apart left to right,
    /// then downward.
    /// </summary>
    public class WinItmPacker
    {
        //--------------------------------------
        #region NET

        /// <summary>
        /// Packe les gameObject 
        /// On part du principe que la taille des gameObject est de 1
        /// </summary>
        /// <param name="_lgo">gameObject a packer</param>
        /// <param name="_nbrCol">nbrColonnes</param>
        public virtual void Pack(List<GameObject> _lgo, int _nbrCol)
        {
            for (int i = 0; i < _lgo.Count; i++)
            {
                // Row and column from the index; with 3 columns, item 4 is line 1, col 1 at (1.5,
                // -1.5).
                int line = Mathf.FloorToInt(((float)i)/_nbrCol);
                int col = i - (line * _nbrCol);
                _lgo[i].transform.localPosition = new Vector3(col + col * 0.5f, -line - line * .5f, -0.25f);
            }
        }

        #endregion NET
        //--------------------------------------
    }
}
