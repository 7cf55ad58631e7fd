using System.Collections.Generic;
using System.Linq;
using valrovia.ViewSystem;

namespace TalreLin.School.Core.Menus.ControlPanel.View
{
    public class ToolbarView : valrovia.ViewSystem.View
    {
        private List<valrovia.ViewSystem.View> tools;

        public override void Start()
        {
            base.Start();

            // Views nested at any depth count as tools, except the toolbar itself.
            tools = GetComponentsInChildren<valrovia.ViewSystem.View>().Where(v => v != this).ToList();
            tools.ForEach(tool => tool.OnVisibleChange += OnToolVisibleChange);
        }

        /// <summary>
        /// A tool that becomes visible hides the other visible tools and is brought in front of its
        /// siblings. Hiding a tool changes nothing.
        /// </summary>
        private void OnToolVisibleChange(IView view)
        {
            var requester = view as valrovia.ViewSystem.View;
            if (!requester.Visible)
            {
                return;
            }

            tools.Where(tool => tool != (valrovia.ViewSystem.View) view && tool.Visible).ToList()
                .ForEach(tool => tool.Visible = false);

            // Last sibling draws on top in Unity UI.
            requester.transform.SetAsLastSibling();
        }
    }
}
