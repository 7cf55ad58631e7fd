/*
 * Wraps a Curriculum in a ScriptableObject asset, created from the editor's asset menu, and
 * forwards every member to it. State creates the inner curriculum on first use, so an asset with
 * no serialized state still works.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.School.Core.Curriculum
{
    [CreateAssetMenu(menuName = "TalreLin/School/Create Curriculum", fileName = "Curriculum")]
    public class ScriptableCurriculum : ScriptableObject, ICurriculum
    {
        [SerializeReference] public Curriculum state;

        public void Add(IChapterInfo chapter)
        {
            State.Add(chapter);
        }

        public void Add(IThemeInfo themeInfo)
        {
            State.Add(themeInfo);
        }

        public void Add(ISessionInfo sessionInfo)
        {
            State.Add(sessionInfo);
        }

        public List<IChapterInfo> Chapters => State.Chapters;
        public List<ISessionInfo> Sessions => State.Sessions;
        public List<IThemeInfo> Themes => State.Themes;


        public Curriculum State => state ?? (state = new Curriculum());
    }
}
