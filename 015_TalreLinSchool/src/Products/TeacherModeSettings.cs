using System;
using UnityEngine;

namespace TalreLin.School.Products
{
    /// <summary>
    /// Teacher-mode options of a product: whether sandbox questions are shown even when teacher
    /// mode is off.
    /// </summary>
    [Serializable]
    public class TeacherModeSettings
    {
        [SerializeField] private bool alwaysDisplaySandboxQuestions;

        public bool AlwaysDisplaySandboxQuestions => alwaysDisplaySandboxQuestions;
    }
}
