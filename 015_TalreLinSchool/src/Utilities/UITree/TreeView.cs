using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using valrovia.ViewSystem;

namespace TalreLin.School.Utilities.UITree
{
    /// <summary>
    /// Base view for a tree node: keeps deploy and visibility state, its child views, and mirrors
    /// one ITreeElement.
    /// </summary>
    public class TreeView : MonoBehaviour, ITreeElementView, IView
    {
        /// <summary>
        /// Vue deployée ou non
        /// </summary>
        protected bool isDeployed;
        /// <summary>
        /// Le parent de la vue
        /// </summary>
        protected ITreeElementView parent;
        /// <summary>
        /// L'élément de l'arbre associé à la vue
        /// </summary>
        protected ITreeElement treeElement;
        [SerializeField] private Transform rootChildsView;

        /// <summary>
        /// Event lors du changement d'état de deployement de la vue
        /// </summary>
        public event Action<ITreeElementView> onDeployed;
        /// <summary>
        /// observable lorsque le visib change
        /// </summary>
        public event Action<IView> onVisibleChange;

        /// <summary>
        /// Action lorsque le visib change
        /// </summary>
        public Action<IView> OnVisibleChange
        {
            get => onVisibleChange;
            set => onVisibleChange = value;
        }

        /// <summary>
        /// Getter sur l'état de deployement de l'élément
        /// </summary>
        public bool IsDeployed => isDeployed;
        /// <summary>
        /// Getter sur le parent de la vue
        /// </summary>
        public ITreeElementView Parent => parent;
        /// <summary>
        /// Getter sur l'élément associé à la vue
        /// </summary>
        public ITreeElement TreeElement => treeElement;
        /// <summary>
        /// Getter sur la visibilité de l'élément
        /// </summary>
        public bool Visible { get => isVisible; set => SetVisible(value); }
        /// <summary>
        /// Getter sur les vues enfants
        /// </summary>
        public IEnumerable<ITreeElementView> Children => children;
        /// <summary>
        /// Getter sur le root de l'enfant pour gérer la place dans la hiérarchie
        /// </summary>
        public Transform ChildrenContainer => rootChildsView;

        /// <summary>
        /// Visibilité de l'élément
        /// </summary>
        protected bool isVisible = true;
        /// <summary>
        /// Liste des enfants de l'élément
        /// </summary>
        protected List<ITreeElementView> children = new List<ITreeElementView>();
        
        /// <summary>
        /// Mise à jour de l'état de déploiement de la vue
        /// </summary>
        /// <param name="_value"></param>
        public virtual void Deploy(bool _value)
        {
            isDeployed = _value;
            // Children follow the deploy state: folding hides every direct child, and unfolding
            // shows them.
            children.ForEach(x => x.SetVisible(isDeployed));
            // Raised even if the deploy state did not change.
            onDeployed?.Invoke(this);
        }
        /// <summary>
        /// Mise en place de la selection via la vue
        /// </summary>
        /// <param name="_value"></param>
        public virtual void Select(bool _value)
        {
            treeElement?.Select(_value);
        }

        protected virtual void PlugTreeElementEvents(ITreeElement _element)
        {
            if (_element != null)
            {
                // Pickable and selection changes both refresh the toggle, since the toggle shows
                // both states.
                _element.onPickableStateChanged += RefreshToggleView;
                _element.onSelected += RefreshToggleView;
                _element.onNameChanged += RefreshNameView;
            }
        }

        protected virtual void UnPlugTreeElementEvents(ITreeElement _element)
        {
            if (_element != null)
            {
                _element.onPickableStateChanged -= RefreshToggleView;
                _element.onSelected -= RefreshToggleView;
                _element.onNameChanged -= RefreshNameView;
            }
        }

        /// <summary>
        /// Mise en place du parent de la vue de l'arbre
        /// </summary>
        /// <param name="_element"></param>
        public void SetParent(ITreeElementView _element)
        {
            parent = _element;
        }
        /// <summary>
        /// Mise en place de l'élément de l'arbre associé à la vue
        /// </summary>
        /// <param name="_element"></param>
        public virtual void SetTreeElement(ITreeElement _element)
        {
            // Unhooks the previous element first so a reused view stops reacting to it.
            UnPlugTreeElementEvents(treeElement);
            treeElement = _element;
            if (_element != null)
            {
                PlugTreeElementEvents(treeElement);
                RefreshNameView(treeElement);
                // Refresh immediately, since the events only report later changes.
                RefreshToggleView(treeElement);
            }
        }
        /// <summary>
        /// Mise en place de la visibilité de l'élément
        /// </summary>
        /// <param name="visible"></param>
        public virtual void SetVisible(bool visible)
        {
            if (isVisible != visible)
            {
                isVisible = visible;
                // Deactivating the GameObject also removes the row from layout; the guard avoids
                // repeated SetActive and events.
                gameObject.SetActive(isVisible);
                onVisibleChange?.Invoke(this);
            }
        }

        public IEnumerator SetVisibleAsync(bool visible)
        {
            SetVisible(visible);
            // Waits one frame after the change so the caller can resume once Unity has applied it.
            yield return null;
        }

        /// <summary>
        /// Mise à jour de l'état de la vue du toggle de selection
        /// </summary>
        /// <param name="_element"></param>
        protected virtual void RefreshToggleView(ITreeElement _element)
        {
        }
        /// <summary>
        /// Mise à jour de la vue associée au nom de la vue
        /// </summary>
        /// <param name="_element"></param>
        protected virtual void RefreshNameView(ITreeElement _element)
        {
        }

        /// <summary>
        /// Rajout d'un enfant à la gestion d'un enfant
        /// </summary>
        /// <param name="_view"></param>
        public virtual void AddChild(ITreeElementView _view)
        {
            if (!children.Contains(_view))
            {
                children.Add(_view);
                Component _viewComponent = _view as Component;
                // Unity's `==` on Component catches destroyed objects as well as non-component
                // views.
                if (_viewComponent && _viewComponent.transform.parent != ChildrenContainer)
                {
                    _viewComponent.transform.SetParent(ChildrenContainer);
                    // Reset after reparenting so the row does not keep the offset or scale it had
                    // under its previous parent.
                    _viewComponent.transform.localPosition = Vector3.zero;
                    _viewComponent.transform.localScale = Vector3.one;
                }
                // A new child starts visible only if this node is already unfolded.
                _view.SetVisible(isDeployed);
            }
        }

        /// <summary>
        /// Enleve un element en tant qu'enfant à la liste des enfants
        /// </summary>
        /// <param name="_view"></param>
        public virtual void RemoveChild(ITreeElementView _view)
        {
            if (children.Contains(_view))
            {
                children.Remove(_view);
                Component _viewComponent = _view as Component;
                if (_viewComponent)
                {
                    // Detached to the scene root, not destroyed; the caller owns its lifetime.
                    _viewComponent.transform.SetParent(null);
                }
            }
        }
        
        private void OnDestroy()
        {
            // Unsubscribes so the element's events do not call back into a destroyed view.
            UnPlugTreeElementEvents(treeElement);
        }
    }
}
