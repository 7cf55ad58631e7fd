/*
 * Holds inspector-configured settings: five string values and one boolean flag. Each is kept in a
 * private serialized field and exposed through a read-only property. The outer class has no
 * members of its own beyond the nested Settings.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

namespace TalreLin.AccountServices.TeacherAccess
{
    public class TeacherWeb
    {
        /// <summary>
        /// Serializable lets Unity store this plain class inside another serialized object, while
        /// the getters let other code read the values without changing them.
        /// </summary>
        [Serializable]
        public class Settings
        {
            [SerializeField]
            private string home;

            public string Home => home;

            [SerializeField]
            private string teacherGuide;

            public string TeacherGuide => teacherGuide;

            [SerializeField]
            private bool enableTeacherGuide;

            public bool EnableTeacherGuide => enableTeacherGuide;

            [SerializeField]
            private string explorationTeacherGuide;

            public string ExplorationTeacherGuide => explorationTeacherGuide;

            [SerializeField]
            private string contactForm;

            public string ContactForm => contactForm;

            [SerializeField]
            private string appCatalog;

            public string AppCatalog => appCatalog;
        }
    }
}
