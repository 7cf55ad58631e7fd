/*
 * Maps short sound tags to resource paths under BkSound and plays them through
 * SoundMgr.PlaySoundOnCam. The constructor publishes itself as the static Inst and fills the
 * default table. ChangeSound can replace or add the path for any tag before PlaySound looks it up.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VALROVIA.Basket
{
    public class BkSoundMgr
    {
        /// <summary>
        /// Holds the most recently constructed instance; only that one is reachable through it.
        /// </summary>
        public static BkSoundMgr Inst;
        private Dictionary<string, string> m_Dico = new Dictionary<string, string>();

        public BkSoundMgr()
        {
            Inst = this;
            m_Dico["BasketClose"] = "BkSound/BasketClose";
            m_Dico["BasketOpen"] = "BkSound/BasketOpen";
            m_Dico["caisseEnregistreuse"] = "BkSound/caisseEnregistreuse";
            m_Dico["ChestClose"] = "BkSound/ChestClose";
            m_Dico["ChestOpen"] = "BkSound/ChestOpen";
            m_Dico["cut"] = "BkSound/cut";
            m_Dico["HandCollect"] = "BkSound/HandCollect";
            m_Dico["HandRelease"] = "BkSound/HandRelease";
            m_Dico["HandReleaseInChest"] = "BkSound/HandReleaseInChest";
            m_Dico["HandReleaseInTransfo"] = "BkSound/HandReleaseInTransfo";
            m_Dico["RecoUnknown"] = "BkSound/RecoUnknown";
            m_Dico["SubToZero"] = "BkSound/SubToZero";
            m_Dico["TransfoClose"] = "BkSound/TransfoClose";
            m_Dico["TransfoOpen"] = "BkSound/TransfoOpen";
        }

        public void ChangeSound(string _Tag, string _FileName)
        {
            m_Dico[_Tag] = _FileName;
        }

        public AudioSource PlaySound(string _name, float _volume = 0.4f)
        {
            // The indexer throws KeyNotFoundException for an unknown tag; the null check only
            // catches a tag mapped to null through ChangeSound.
            string PathName = m_Dico[_name];
            if (PathName != null)
            {
                return SoundMgr.PlaySoundOnCam(PathName, _volume, false);
            }
            return null;
        }
    }
}
