/*
 * Answers parent, child, ancestor and descendant questions about scene contexts by checking
 * whether one context's container appears in another's parent or ancestor container lists. The
 * lookup methods scan the registry's contexts, so a context that is not in the registry is never
 * returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenject;

namespace TalreLin.Zenject.SceneContextHierarchy
{
    public static class SceneContextExtensions
    {
        public static SceneContext GetParentContext(this SceneContext sceneContext,
            SceneContextRegistry sceneContextRegistry)
        {
            // Returns null when no registered context owns a parent container; with several
            // parents, the registry's order decides which one comes first.
            return sceneContext.GetParentContexts(sceneContextRegistry).FirstOrDefault();
        }

        public static IEnumerable<SceneContext> GetParentContexts(this SceneContext sceneContext,
            SceneContextRegistry registry)
        {
            var parentContainers = sceneContext.Container.ParentContainers;
            return registry.SceneContexts.Where(s => parentContainers.Contains(s.Container));
        }

        public static IEnumerable<SceneContext> GetAncestorContexts(this SceneContext sceneContext,
            SceneContextRegistry registry)
        {
            var ancestorContainers = sceneContext.Container.AncestorContainers;
            // Results follow the registry's order, not nearness, so the first match need not be
            // the closest ancestor.
            return registry.SceneContexts.Where(s => ancestorContainers.Contains(s.Container));
        }

        /// <summary>
        /// Mirrors IsChildOf with its arguments swapped: a.IsParentOf(b) equals b.IsChildOf(a).
        /// </summary>
        public static bool IsParentOf(this SceneContext context, SceneContext candidate) =>
            candidate.Container.ParentContainers.Contains(context.Container);

        public static bool IsAncestorOf(this SceneContext context, SceneContext candidate) =>
            candidate.Container.AncestorContainers.Contains(context.Container);

        public static bool IsDescendantOf(this SceneContext sceneContext, SceneContext candidate) =>
            sceneContext.Container.AncestorContainers.Contains(candidate.Container);

        public static bool IsChildOf(this SceneContext sceneContext, SceneContext candidate) =>
            sceneContext.Container.ParentContainers.Contains(candidate.Container);
    }
}
