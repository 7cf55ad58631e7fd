/*
 * Base for components on a node's GameObject that need its ExpressionNodeView, which is found once
 * and then cached.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace valrovia.ExpressionViewer
{
    [RequireComponent(typeof(ExpressionNodeView))]
    public abstract class ExpressionViewNodeComponent : UIBehaviour
    {
        private ExpressionNodeView node;

        protected ExpressionNodeView Node => node = node ?? GetComponent<ExpressionNodeView>();
    }
}
