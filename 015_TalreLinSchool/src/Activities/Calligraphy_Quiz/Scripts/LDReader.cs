/*
 * Holds the parsed levels in order and returns one by zero-based index, with Count giving how many
 * there are. It also maps text to LineType and SizeType ignoring case, and unknown text falls back
 * to Hidden and Small.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.School.Activities.Calligraphy_Quiz.Scripts
{
    public class LDReader
    {
        private readonly List<InfoLevel> m_LLevel = new List<InfoLevel>();

        public int Count => m_LLevel.Count;

        public InfoLevel GetLevel(int _lvl)
        {
            // An index outside 0 to Count-1 throws ArgumentOutOfRangeException.
            return m_LLevel[_lvl];
        }
        
        private LineType StringToLineType(string _type)
        {
            switch (_type.ToLowerInvariant())
            {
                case("full"):
                    return LineType.Full;

                case("dot"):
                    return LineType.Dot;

                default:
                    return LineType.Hidden;
            }
        }

        private SizeType StringToSizeType(string _type)
        {
            switch (_type.ToLowerInvariant())
            {
                case("big"):
                    return SizeType.Big;

                case("medium"):
                    return SizeType.Medium;

                default:
                    return SizeType.Small;
            }
        }
    }    
}
