using System;
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.School.Utilities.UITree
{
    /// <summary>
    /// Element de l'arbre: nom, état de sélection, parent et enfants
    /// </summary>
    public interface ITreeElement
    {
        event Action<ITreeElement> onSelected;
        event Action<ITreeElement> onParentChanged;
        event Action<ITreeElement> onPickableStateChanged;
        event Action<ITreeElement> onNameChanged;

        bool IsSelected { get; }
        bool IsPickable { get; }
        IEnumerable<ITreeElement> Childs { get; }
        ITreeElement Parent { get; }
        string ElementName { get; }

        void Select(bool _value);
        void SetParent(ITreeElement _element);
    }

    /// <summary>
    /// Element dont l'état pickable peut être changé
    /// </summary>
    public interface IPickableElement
    {
        void SetPickableState(bool _value);
    }

    /// <summary>
    /// Vue d'un element de l'arbre
    /// </summary>
    public interface ITreeElementView
    {
        ITreeElementView Parent { get; }
        ITreeElement TreeElement { get; }
        bool Visible { get; }
        Transform ChildrenContainer { get; }

        void SetParent(ITreeElementView _element);
        void SetTreeElement(ITreeElement _element);
        void SetVisible(bool visible);
        void AddChild(ITreeElementView _view);
        void RemoveChild(ITreeElementView _view);
    }
}
