/*
 * Builds an identifier for a valuable from its runtime type name. NumBox names get "dbl" or "sgl"
 * appended by box type, and containers use the second underscore-separated part of their prefab
 * name, so a prefab "A_B_C" gives "B".
 */
using System;
using TalreLin.School.Core.Tools.NumBox;

namespace TalreLin.School.Core.Valuables.Scripts
{
    public static class ValuableExtensions
    {

        public static string GetName(this ValuableBase g)
        {
            string vlbName = g.GetType().Name;

            if (vlbName == "NumBox")
            {
                NumBox numBox = (NumBox)g;
                if (numBox.BoxType == "dbl")
                {
                    vlbName += "dbl";
                }
                if (numBox.BoxType == "sgl")
                {
                    vlbName += "sgl";
                }
            }
            if (vlbName == "ValuableContainer")
            {
                vlbName = ((ValuableContainer)g).ToCreatePrefabName.Split('_')[1];
            }

            return vlbName;
        }
    }
}
