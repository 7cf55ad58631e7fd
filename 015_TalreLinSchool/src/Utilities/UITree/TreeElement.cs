using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace TalreLin.School.Utilities.UITree
{
    /// <summary>
    /// Classe d'abstraction des éléments de l'arbre
    /// </summary>
    public class TreeElement : ITreeElement, IPickableElement
    {
        /// <summary>
        /// Event lors de la selection de l'element
        /// </summary>
        public event Action<ITreeElement> onSelected;
        /// <summary>
        /// Event lors de la mise en place du parent
        /// </summary>
        public event Action<ITreeElement> onParentChanged;
        /// <summary>
        /// Event lors du changement de l'état pickable
        /// </summary>
        public event Action<ITreeElement> onPickableStateChanged;
        /// <summary>
        /// Event lors du changement de nom
        /// </summary>
        public event Action<ITreeElement> onNameChanged;

        /// <summary>
        /// Getter sur l'état de sélection de l'élément
        /// </summary>
        public bool IsSelected => isSelected;
        /// <summary>
        /// Getter sur l'état pickable de l'objet
        /// </summary>
        public bool IsPickable => isPickable;
        /// <summary>
        /// Getter sur les enfants de l'élément
        /// </summary>
        public IEnumerable<ITreeElement> Childs => childs;
        /// <summary>
        /// Getter sur le parent de l'élément
        /// </summary>
        public ITreeElement Parent => parent;
        /// <summary>
        /// Getter sur le nom de l'élément
        /// </summary>
        public string ElementName => elementName;
        
        protected List<ITreeElement> childs = new List<ITreeElement>();
        protected ITreeElement parent;
        protected bool isPickable = true;
        protected bool isSelected;
        protected string elementName = "";

        /// <summary>
        /// selection de l'élément dans la vue des propriétés
        /// </summary>
        /// <param name="_value"></param>
        public virtual void Select(bool _value)
        {
            //если изменилось значение - сообщаем
            if (isSelected != _value)
            {
                // The event fires only on an actual change, but children are still forced to the
                // same value below.
                isSelected = _value;
                if (onSelected != null) { onSelected(this); }
            }
            // Selection cascades to the whole subtree, so selecting a node selects all its
            // descendants.
            childs.ForEach(x => x.Select(_value));
        }
        /// <summary>
        /// Rajout d'un element à la liste des enfants
        /// </summary>
        /// <param name="_element"></param>
        public virtual void AddChild(ITreeElement _element)
        {
            // Adding the same child twice is ignored, so SetParent and its event fire only once.
            if (!childs.Contains(_element))
            {
                childs.Add(_element);
                _element.SetParent(this);
            }
        }

        /// <summary>
        /// Enleve un element en tant qu'enfant à la liste des enfants
        /// </summary>
        /// <param name="_element"></param>
        public virtual void RemoveChild(ITreeElement _element)
        {
            if (childs.Contains(_element))
            {
                childs.Remove(_element);
                // A removed child ends with a null parent, which raises onParentChanged with no
                // parent.
                _element.SetParent(null);
            }
        }

        /// <summary>
        /// Mise en place des parents pour l'element
        /// </summary>
        /// <param name="_element"></param>
        public virtual void SetParent(ITreeElement _element)
        {
            parent = _element;
            // Raised even when the parent is unchanged.
            if (onParentChanged != null) { onParentChanged(this); }
        }
        /// <summary>
        /// Mise en place de l'état pickable de l'élément
        /// </summary>
        /// <param name="_value"></param>
        public virtual void SetPickableState(bool _value)
        {
            if (_value != isPickable)
            {
                isPickable = _value;
                // Only raised when the pickable state actually flips.
                if (onPickableStateChanged != null) { onPickableStateChanged(this); }
            }
        }
        /// <summary>
        /// Mise en place du nom
        /// </summary>
        /// <param name="_name"></param>
        public void SetName(string _name)
        {
            elementName = _name;
            // Raised on every call, even when the name is the same.
            onNameChanged?.Invoke(this);
        }
    }
    /// <summary>
    /// Abstraction de l'élément de base de l'arbre de construction
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class TreeElement<T> : TreeElement
    {
        /// <summary>
        /// Event lors de la selection du contenu
        /// </summary>
        public event Action<ITreeElement, T> onContentSelected;
        /// <summary>
        /// Event lors du changement de contenu
        /// </summary>
        public event Action<ITreeElement, T> onContentChanged;

        /// <summary>
        /// Getter sur le contenu de l'élément
        /// </summary>
        public T Content => content;
        
        protected T content;

        /// <summary>
        /// Mise en place du contenu de l'élément
        /// </summary>
        /// <param name="_content"></param>
        public virtual void SetContent(T _content)
        {
            content = _content;
            if (onContentChanged != null) { onContentChanged(this, content); }
        }

        /// <summary>
        /// Sélection de l'élément d'arbre
        /// </summary>
        /// <param name="_value"></param>
        public override void Select(bool _value)
        {
            // Runs after the base cascade, so children have already been selected when content
            // listeners are told.
            base.Select(_value);
            // Raised on every Select call, including deselection and calls that changed nothing.
            if (onContentSelected != null) { onContentSelected(this, content); }
        }
    }
}
