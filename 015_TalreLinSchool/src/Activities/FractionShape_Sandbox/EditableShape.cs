/*
 * Hides a set of editing tools at wake-up and toggles them each time Edit is called; subclasses
 * may override both steps.
 */
using UnityEngine;
using VALROVIA.FractionTool.Circle;

namespace TalreLin.School.Activities.FractionShape_Sandbox
{
    public class EditableShape : MonoBehaviour
    {
        [SerializeField] GameObject editingTools;
        /// <summary>
        /// Edit flips this flag rather than reading the GameObject's active state.
        /// </summary>
        bool editToolsOn = false;

        void Awake()
        {
            DisplayEditingTools(false);
        }

        public virtual void Edit()
        {
            DisplayEditingTools(!editToolsOn);
        }

        protected virtual void DisplayEditingTools(bool _value)
        {
            editToolsOn = _value;
            editingTools.SetActive(editToolsOn);
        }
    }
}
