/*
 * Zenject calls Initialize once after injection. When running in the Unity editor, it forces
 * teacher mode on, so no code entry is needed there.
 */
using UnityEngine;
using Zenject;

namespace TalreLin.AccountServices.TeacherAccess
{
    public class TeacherModeEditorInitializer : IInitializable
    {
        private readonly TeacherMode teacherMode;

        public TeacherModeEditorInitializer(TeacherMode teacherMode)
        {
            this.teacherMode = teacherMode;
        }

        public void Initialize()
        {
            if (Application.isEditor)
                teacherMode.ForceActivation();
        }
    }
}
