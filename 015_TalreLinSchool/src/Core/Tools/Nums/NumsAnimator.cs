/*
 * Plays sprite-sheet animations picked by an integer value. On Awake it gathers ten serialized
 * sprite lists and parses ten text assets into maps from animation name to frame indices, one map
 * per list. PlayAnim_LL folds the value onto one of those ten sets, moves the object to a height
 * derived from the value, and hands that set's sprites and frame indices to m_SptS. OpenMouth
 * chains a one-shot "Opening" animation into a looping "Opened" one and starts a sound. Stop ends
 * the animation, hides the renderer and destroys the sound.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using TalreLin.School.Core.Valuables.Scripts;

namespace TalreLin.School.Core.Tools.Nums {
    public class NumsAnimator : MonoBehaviour {
        #region FIELDS

        [SerializeField] protected ValuableBase m_Nums;
        /// <summary>
        /// Needs at least ten entries, in the same order as m_LTex1 to m_LTex10; Load reads the
        /// first ten and throws on fewer.
        /// </summary>
        [SerializeField] protected List<TextAsset> m_LAnimsInfo = new List<TextAsset>();

        [SerializeField] SpriteSheetSprites m_SptS;

        [SerializeField] List<Sprite> m_LTex1 = new List<Sprite>();
        [SerializeField] List<Sprite> m_LTex2 = new List<Sprite>();
        [SerializeField] List<Sprite> m_LTex3 = new List<Sprite>();
        [SerializeField] List<Sprite> m_LTex4 = new List<Sprite>();
        [SerializeField] List<Sprite> m_LTex5 = new List<Sprite>();
        [SerializeField] List<Sprite> m_LTex6 = new List<Sprite>();
        [SerializeField] List<Sprite> m_LTex7 = new List<Sprite>();
        [SerializeField] List<Sprite> m_LTex8 = new List<Sprite>();
        [SerializeField] List<Sprite> m_LTex9 = new List<Sprite>();
        [SerializeField] List<Sprite> m_LTex10 = new List<Sprite>();
        /// <summary>
        /// Load fills this in the order m_LTex1 to m_LTex10, so index k holds the sprites of set
        /// k+1.
        /// </summary>
        [SerializeField] List<List<Sprite>> m_LTex = new List<List<Sprite>>();

        /// <summary>
        /// Parallel to m_LTex: entry k maps animation names to frame indices within m_LTex[k].
        /// </summary>
        List < Dictionary<string, List<int>> > m_LAnims = new List<Dictionary<string, List<int>> > ();

        AudioSource m_Audio;
        #endregion FIELDS

        #region LIFECYCLE
        void Awake() {
            Load();
        }
        #endregion LIFECYCLE

        #region INITIALIZATION
        void Load() {
            m_LTex.Add(m_LTex1);
            m_LTex.Add(m_LTex2);
            m_LTex.Add(m_LTex3);
            m_LTex.Add(m_LTex4);
            m_LTex.Add(m_LTex5);
            m_LTex.Add(m_LTex6);
            m_LTex.Add(m_LTex7);
            m_LTex.Add(m_LTex8);
            m_LTex.Add(m_LTex9);
            m_LTex.Add(m_LTex10);
            for(int i = 0; i < 10; i++) {
                m_LAnims.Add(ParseAnims_LL(m_LAnimsInfo[i].text));
            }
        }

        /// <summary>
        /// Each line is split on ':' with empty pieces dropped. Lines that do not give exactly two
        /// pieces are skipped. The second piece goes to AppUtils.Split with '/' and int.Parse. When
        /// a name repeats, its first line is kept.
        /// </summary>
        Dictionary<string, List<int>> ParseAnims_LL(string _text) {
            var dicAnims = new Dictionary< string, List<int> >();
            var lText = AppUtils.SplitText(_text, '\n', '\r');
            for(int i = 0; i < lText.Count; i++) {
                var text = lText[i];
                var split = text.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
                if(split.Length != 2) {
                    continue;
                }
                var anim = split[0];
                var l = AppUtils.Split(split[1], int.Parse, '/');
                if (!dicAnims.ContainsKey(anim)) {
                    dicAnims.Add(anim, l);
                }
            }
            return dicAnims;
        }
        #endregion INITIALIZATION

        #region SETTER / GETTER
        protected virtual int     GetIntValue() { return m_Nums.IntValue; }
        protected virtual Vector3 PosFromValue() { return new Vector3 (0, GetIntValue() - .5f, -0.01f); }

        public void PlayAnim_LL(string _anim, bool _loop = false, Action _actEnd = null) {
            m_SptS.m_Rnd.enabled = true;
            Vector3 pos = PosFromValue();

            // For positive values this folds the value into 1..10: 1 gives 1, 10 gives 10 and 13
            // gives 3. The -1 and +1 keep multiples of ten on set 10.
            int i = ((GetIntValue() - 1) % 10) + 1;
            if (i > 1) {
                // Example: value 13 gives y = 12.5 from PosFromValue, which is lowered here to
                // 12.25 because set 3 is above 1.
                pos.y -= .25f;
            }
            transform.localPosition = pos;
            m_SptS.SetLTex(m_LTex[i - 1]);
            // Throws if _anim is not a name in that set's text asset.
            var lImgIx = m_LAnims[i - 1][_anim];
            m_SptS.SetImg(lImgIx[0]);
            m_SptS.PlayAnim(.02f, _loop, _actEnd, lImgIx.ToArray());
        }

        public void OpenMouth() {
            Stop();
            // Stop runs first, so a previous animation and sound end before this one starts; the
            // end callback then switches to the looping pose.
            PlayAnim_LL("Opening", false, PlayOpened_LL);
            m_Audio = SoundMgr.PlaySoundOnCam("Sounds/maleGrowl", .5f, false);
        }

        void PlayOpened_LL() {
            PlayAnim_LL("Opened", true);
        }

        public void Stop() {
            m_SptS.Stop();
            m_SptS.m_Rnd.enabled = false;
            if(m_Audio != null) {
                Destroy(m_Audio.gameObject);
            }
        }
        #endregion SETTER / GETTER

        #region HANDLER
        public void OnDestroy() {
            m_LTex.Clear();
            m_LAnims.Clear();
            Stop();
        }
        #endregion HANDLER
    }
}
