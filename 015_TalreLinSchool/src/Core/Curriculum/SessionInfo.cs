/*
 * Represents one session in a theme, owning its activity list and keeping each activity's Session
 * back-reference in step with that list. Its position, path and curriculum are read through its
 * theme rather than stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace TalreLin.School.Core.Curriculum
{
    [Serializable]
    public class SessionInfo : ISessionInfo
    {
        [SerializeReference] public ThemeInfo theme;
        [SerializeField] string name;
        [SerializeField] SessionGoals sessionGoals;
        [SerializeReference] List<IActivityInfo> activities;

        public override string ToString()
        {
            // Uses the human path, for example Session_1.2.3.
            return new StringBuilder().Append("Session_").Append(this.GetHumanIndexPath()).ToString();
        }

        public ICurriculum Curriculum => this.Theme.Curriculum;
        public IThemeInfo Theme => theme;
        public string Name => name;
        public int Index => this.GetIndex();
        public SessionGoals SessionGoals
        {
            get => sessionGoals;
            set => sessionGoals = value;
        }
        public List<IActivityInfo> Activities => activities;

        public SessionInfo(string name)
        {
            this.name = name;
        }

        public void Add(ActivityInfo activity)
        {
            // The list is created on the first Add, so Activities stays null until then.
            if (this.activities is null)
            {
                this.activities = new List<IActivityInfo>();
            }

            this.activities.Add(activity);
            // The back-reference lets GetIndex and the activity comparer reach the session.
            activity.Session = this;
        }

        public void Remove(ActivityInfo activity)
        {
            this.activities.Remove(activity);
            activity.Session = null;
        }
    }
}
