
/*
 * ScriptableObject wrapping a DrawBoardState so boards can start from a saved asset. SetName and
 * SetState return the asset for chaining, and SetState stores the given object, not a copy.
 */
using UnityEngine;

namespace TalreLin.School.Core.Tools.DrawBoard {

    [CreateAssetMenu(fileName = "DrawBoardState", menuName = "TalreLin/School/DrawBoardState", order = 0)]
    public class DrawBoardStateAsset : ScriptableObject {
        public DrawBoardState state;

        public DrawBoardStateAsset SetName(string name) {
            this.name = name;
            return this;
        }
        public DrawBoardStateAsset SetState(DrawBoardState state) {
            this.state = state;
            return this;
        }
    }
}
