using System.Linq;

namespace VALROVIA.GeometryBoard
{
    public partial class GeometryBoardData
    {
        public partial class ElasticData
        {
            /// <summary>
            /// Two elastics match when they go round the same pins in the same cycle, whichever pin
            /// they start from and in whichever direction.
            /// </summary>
            public bool CoordEquals(object obj)
            {
                ElasticData other = obj as ElasticData;
                if (other == null || other.CoordList.Count != CoordList.Count)
                {
                    return false;
                }

                int count = CoordList.Count;
                var reversed = other.CoordList.AsEnumerable().Reverse().ToList();
                for (int shift = 0; shift < count; shift++)
                {
                    if (Enumerable.Range(0, count).All(i => CoordList[i].Equals(other.CoordList[(i + shift) % count]))
                        || Enumerable.Range(0, count).All(i => CoordList[i].Equals(reversed[(i + shift) % count])))
                    {
                        return true;
                    }
                }
                return count == 0;
            }
        }
    }
}
