using System;
using UnityEngine;
using VALROVIA.Persistence;

namespace TalreLin.AccountServices.TeacherAccess
{
    /// <summary>
    /// Teacher mode on or off, behind a code gate: the code asked for is one of a list, by index,
    /// and a new index is drawn each time teacher mode is left. The state is kept in the app
    /// storage under "TeacherMode".
    /// </summary>
    public class TeacherMode
    {
        public const string storageKey = "TeacherMode";

        public delegate void TeacherModeEvent(bool active);

        public event TeacherModeEvent onTeacherModeChanged;
        public event Action onTeacherCodeChanged;

        [Serializable]
        public class Settings
        {
            public int[] codes = new int[0];
        }

        [Serializable]
        public class State
        {
            public bool active;
            public int codeIndex;
            public bool allowSeeHand;
            public bool allowSeeHandMenu;
            public bool testerMode;
        }

        private readonly IFullDataStorage storage;
        private readonly Settings settings;
        private readonly State state;

        public TeacherMode(IFullDataStorage storage, Settings settings)
        {
            this.storage = storage;
            this.settings = settings ?? new Settings();
            state = storage != null && storage.HasKey(storageKey) ? storage.Get<State>(storageKey) : new State();
        }

        public bool Active
        {
            get => state.active;
            set
            {
                if (state.active == value)
                    return;
                state.active = value;
                if (!value)
                    DrawCode();
                Save();
                onTeacherModeChanged?.Invoke(value);
            }
        }

        public bool AllowSeeHand
        {
            get => state.allowSeeHand;
            set { state.allowSeeHand = value; Save(); }
        }

        public bool AllowSeeHandMenu
        {
            get => state.allowSeeHandMenu;
            set { state.allowSeeHandMenu = value; Save(); }
        }

        public bool TesterMode
        {
            get => state.testerMode;
            set { state.testerMode = value; Save(); }
        }

        /// <summary>
        /// True when the code is the one currently asked for; never true without codes.
        /// </summary>
        public bool CheckCode(int code)
        {
            return settings.codes.Length > 0 && settings.codes[state.codeIndex % settings.codes.Length] == code;
        }

        public bool TryToActivate(int code)
        {
            if (!CheckCode(code))
                return false;
            Active = true;
            return true;
        }

        /// <summary>
        /// The number of the code asked for, counted from 1 as the teacher reads it.
        /// </summary>
        public string GetHumanizedCodeIndex()
        {
            return (state.codeIndex + 1).ToString();
        }

        public void ForceActivation()
        {
            Active = true;
        }

        private void DrawCode()
        {
            if (settings.codes.Length < 2)
                return;
            var index = state.codeIndex;
            while (index == state.codeIndex)
                index = UnityEngine.Random.Range(0, settings.codes.Length);
            state.codeIndex = index;
            onTeacherCodeChanged?.Invoke();
        }

        private void Save()
        {
            storage?.Set(storageKey, state);
        }
    }

    /// <summary>
    /// Marks who holds the code prompt: StopContext only clears the context it was given.
    /// </summary>
    public class TeacherAccessContext
    {
    }
}
