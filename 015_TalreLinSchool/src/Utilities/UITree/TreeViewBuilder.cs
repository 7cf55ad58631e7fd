using UnityEngine;

namespace TalreLin.School.Utilities.UITree
{
    /// <summary>
    /// Builder de vue de l'arbre de l'editeur qui sera utilisé par la suite sans utiliser le drag and drop qui semblais faillir
    /// </summary>
    public class TreeViewBuilder
    {
        /// <summary>
        /// Créé un arbre de vues
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="treeRoot"></param>
        /// <param name="prefab"></param>
        /// <param name="parent"></param>
        /// <returns></returns>
        public static T CreateTreeView<T>(
            ITreeElement treeRoot,
            T prefab,
            Transform parent)
            where T : Component, ITreeElementView
        {
            // Depth first: each view is created, then its subtrees are built under its
            // ChildrenContainer.
            var _newTreeView = CreateTreeElementView(treeRoot, prefab, parent);

            foreach (var _child in treeRoot.Childs)
            {
                var _newChildView = CreateTreeView(_child, prefab, _newTreeView.ChildrenContainer);

                // The child is already parented under ChildrenContainer, so AddChild skips
                // reparenting and only registers and sets visibility.
                _newTreeView.AddChild(_newChildView);
                // AddChild does not set Parent; without this line Deploy could not walk up to the
                // root.
                _newChildView.SetParent(_newTreeView);
            }

            return _newTreeView;
        }

        /// <summary>
        /// Création d'une vue de l'élément d'arbre
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="element"></param>
        /// <param name="prefab"></param>
        /// <param name="parent"></param>
        /// <returns></returns>
        private static T CreateTreeElementView<T>(
            ITreeElement element,
            T prefab,
            Transform parent)
            where T: Component, ITreeElementView
        {
            // The element is assigned right after instantiation, before Awake-dependent refresh;
            // the cast holds by the T constraint.
            var _newTreeView = Object.Instantiate(prefab, parent) as ITreeElementView;

            _newTreeView.SetTreeElement(element);
            
            return _newTreeView as T;
        }
    }
}
