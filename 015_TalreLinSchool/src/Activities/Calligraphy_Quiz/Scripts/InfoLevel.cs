/*
 * Turns one CalligraphyQuizConfig entry into level data: the target number, tips, layout, and
 * parallel lists of line types and card sizes read from separator-delimited text. The size list is
 * padded to the line count, and m_CellNumber reports the number of line types.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.School.Activities.Calligraphy_Quiz.Scripts
{
    public class InfoLevel
    {
        public int m_CellNumber {
            get { return m_LCardLine.Count; }
        }
        public int m_NumberTarget;
        public int m_Layout;
        public string m_Tips;
        
        public List<LineType> m_LCardLine = new List<LineType>();
        public List<SizeType> m_LCardSize = new List<SizeType>();

        public InfoLevel()
        {

        }
        public InfoLevel(CalligraphyQuizConfig _conf, char[] _separator)
        {
            m_LCardLine.Clear();
            m_LCardSize.Clear();

            m_NumberTarget = _conf.Number;
            m_Tips = _conf.Tips;
            m_Layout = _conf.Layout;
            m_LCardLine = AppUtils.Split<LineType>(_conf.LineType, ParseEnum<LineType>, _separator);
            m_LCardSize = AppUtils.Split<SizeType>(_conf.Size, ParseEnum<SizeType>, _separator);

            // Missing sizes become Medium, so three line types with only "Big" give Big, Medium,
            // Medium.
            while (m_LCardSize.Count < m_LCardLine.Count)
            {
                m_LCardSize.Add(SizeType.Medium);
            }

            // When there are exactly two equal sizes, the first is raised one step: Medium,Medium
            // becomes Big,Medium and Small,Small becomes Medium,Small, while Big,Big is left
            // unchanged.
            if (m_LCardSize.Count == 2 && m_LCardSize[0] == m_LCardSize[1]){
                if (m_LCardSize[0] == SizeType.Medium)
                    m_LCardSize[0] = SizeType.Big;
                if(m_LCardSize[0] == SizeType.Small)
                    m_LCardSize[0] = SizeType.Medium;
            }
        }

       
        /// <summary>
        /// default(T).GetType() gives the enum type; Enum.Parse is case-sensitive and throws on a
        /// name that is not a member.
        /// </summary>
        private T ParseEnum<T>(string _val) where T : struct, IConvertible {
            T e = default(T);
            return (T)Enum.Parse(e.GetType(), _val);
        }



        /// <summary>
        /// Matching ignores case, and anything other than "full" or "dot" becomes Hidden.
        /// </summary>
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
