/*
 * Static registry of the basket models, plus two scene folders that hold created objects. Models
 * stay in the order AddModel received them. Lookups by name or index, the count and the name list
 * all read that one static list, which outlives any single scene.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.Events;
using System.Linq;
using DG.Tweening;
namespace VALROVIA.Basket {

    public class BkModelBk
    {
        private static List<BkModelBase> m_LModel = new List<BkModelBase>();

        public static GameObject m_CreatedLevelDir;
        public static GameObject m_CreatedItemDir;

        
        /// <summary>
        /// GameObject.Find returns null when a folder is missing or inactive, leaving that field
        /// null.
        /// </summary>
        public static void Create()
        {
            //Create les dossiers ou sont instancie les objets
            m_CreatedLevelDir = GameObject.Find("Basket/Created/Level");
            m_CreatedItemDir = GameObject.Find("Basket/Created/Item");
        }

        /// <summary>
        /// No duplicate check, so adding a model twice or two models with the same name keeps both.
        /// </summary>
        public static void AddModel(BkModelBase _Model)
        {
            m_LModel.Add(_Model);
        }

        /// <summary>
        /// Returns the first model with a matching name, or null if none matches; a later model
        /// with the same name is never returned.
        /// </summary>
        public static BkModelBase GetModel(string _Name)
        {
            BkModelBase e = null;
            for(int i = 0; i < m_LModel.Count; i++)
            {
                if (m_LModel[i].m_ModelNameStr == _Name)
                {
                    e = m_LModel[i];
                    break;
                }
            }
            return e;
        }
        public static BkModelBase GetModel(int i)
        {
            BkModelBase e = null;
            if (i < m_LModel.Count && i >= 0)
            {
                e = m_LModel[i];
            }
            return e;
        }


        public static int GetNbModel()
        {
            return m_LModel.Count;
        }
        /// <summary>
        /// Returns 0 when no name matches, which is the same answer as a match on the first model.
        /// </summary>
        public static int GetModelNumber(string _Name)
        {
            for (int i = 0; i < m_LModel.Count; i++)
            {
                if (m_LModel[i].m_ModelNameStr == _Name)
                {
                    return i;
                }
            }
            return 0;
        }

        public static List<string> GetLModelNames()
        {
            List<string> rLStr = new List<string>(m_LModel.Count);
            for (int i = 0; i < m_LModel.Count; i++)
            {
                rLStr.Add(m_LModel[i].m_ModelNameStr);
            }
            return rLStr;
        }
    }
}
