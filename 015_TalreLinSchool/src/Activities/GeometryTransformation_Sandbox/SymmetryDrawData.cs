/*
 * Serializable colour array whose equality compares lengths and then each colour in order.
 */
using UnityEngine;

namespace TalreLin.School.Activities.GeometryTransformation_Sandbox
{
    [System.Serializable]
	public class SymmetryDrawData
	{
		public Color[] m_Data;

        /// <summary>
        /// Returns false for null or for a different runtime type, then false on the first length
        /// or colour mismatch. Two empty arrays are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }
            
            
            
            SymmetryDrawData o = obj as SymmetryDrawData;
            
            
            if(m_Data.Length != o.m_Data.Length)
            {    
                return false;
            }
            
            for(int i = 0; i < o.m_Data.Length; i++)
            {
                if(m_Data[i] != o.m_Data[i])
                {
                    return false;
                }
            }

            return true;
        }
	}
}
