/*
 * Sets how many columns (x) and rows (y) a child spans in DynamicGridLayout; one cell by default.
 */
using UnityEngine;

namespace TalreLin.School.Activities.AlgoBot_Sandbox
{
    public class GridElement : MonoBehaviour
    {
        [SerializeField]
        private Vector2Int size = new Vector2Int(1, 1);

        public Vector2Int Size
        {
            get => size;
            set => size = value;
        }
    }
}
