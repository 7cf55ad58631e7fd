/*
 * Holds a model's content texture and string, which are set together through SetContent.
 */
using UnityEngine;

namespace TalreLin.School.Core.Tools.Model
{
    public interface IModelContent
    {
        Texture2D ContentTex { get; }
        string ContentSz { get; }

        void SetContent(Texture2D _spt, string _sz = "");
    }
}
