using DG.Tweening;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TalreLin.School.Utilities.UITree
{
    /// <summary>
    /// Collapsible tree row for Unity UI: shows name, a pick toggle, and an arrow that is hidden
    /// when the row has no children.
    /// </summary>
    public class CanvasTreeView : TreeView
    {
        /// <summary>
        /// Le root d'affichage de l'arbre
        /// </summary>
        private CanvasTreeView viewRoot;
        [SerializeField] private Text nameText;
        [SerializeField] private Toggle selectedToggle;
        [SerializeField] private GameObject arrow;
        [SerializeField] private Image arrowImage;
        [SerializeField] private Sprite arrowRight;
        [SerializeField] private Sprite arrowDown;

        [SerializeField] private Color arrowColor = Color.white;

        private void Awake()
        {
            // Each view starts as its own display root; AddChild later overwrites this with the
            // parent's root so every level shares one.
            viewRoot = this;
            RefreshArrow();
        }

        /// <summary>
        /// Rajout d'un enfant à la gestion d'un enfant
        /// </summary>
        /// <param name="_element"></param>
        public override void AddChild(ITreeElementView _element)
        {
            base.AddChild(_element);

            (_element as CanvasTreeView).SetViewRoot(viewRoot);
            // The arrow becomes visible as soon as the first child is added.
            RefreshArrow();
        }

        /// <summary>
        /// Ajout du root vers l'ensemble des niveau de l'arbre, permet une meilleure gestion des layout
        /// </summary>
        /// <param name="_rootView"></param>
        private void SetViewRoot(CanvasTreeView _rootView)
        {
            viewRoot = _rootView;
            // Propagates down the whole subtree so descendants added before this node was attached
            // also get the new root.
            children.ForEach(x => (x as CanvasTreeView).SetViewRoot(viewRoot));
        }

        /// <summary>
        /// Mise a jour de l'activation du toggle d'affichage
        /// </summary>
        protected override void RefreshToggleView(ITreeElement _element)
        {
            // Detach the listener before setting isOn, otherwise the toggle would call Select back
            // into the element and loop selection.
            selectedToggle.onValueChanged.RemoveListener(Select);
            selectedToggle.isOn = _element.IsSelected;
            selectedToggle.onValueChanged.AddListener(Select);
            // Non-pickable elements hide the toggle entirely rather than disabling it.
            selectedToggle.gameObject.SetActive(_element.IsPickable);
        }

        /// <summary>
        /// Mise a jour du nom de l'objet
        /// </summary>
        protected override void RefreshNameView(ITreeElement _element)
        {
            nameText.text = _element.ElementName;
        }

        /// <summary>
        /// Fonction permettant de gérer le déploiement de l'arbre en branche
        /// </summary>
        public void ToggleDeploy()
        {
            Deploy(!isDeployed);
            RefreshArrow();
        }

        /// <summary>
        /// Gestion du déploiement avec rebuild des layout de l'arbre
        /// </summary>
        /// <param name="_value"></param>
        public override void Deploy(bool _value)
        {
            base.Deploy(_value);

            // Walk up to the topmost view, since a size change in one branch shifts every row
            // above and below it.
            ITreeElementView _root = this;
            while (_root.Parent != null)
            {
                _root = _root.Parent;
            }
            (_root as CanvasTreeView).RefreshLayouts();
        }

        /// <summary>
        /// Refresh tout les layouts de l'arbre
        /// </summary>
        private void RefreshLayouts()
        {
            if (isDeployed)
            {
                // Children are rebuilt first so each parent measures already-updated child sizes.
                foreach (CanvasTreeView child in children.Where(x => x.Visible))
                {
                    child.RefreshLayouts();
                }
            }
            if (isVisible)
            {
                // The children container is rebuilt before the row itself because the row's height
                // includes the container.
                LayoutRebuilder.ForceRebuildLayoutImmediate(ChildrenContainer as RectTransform);
                LayoutRebuilder.ForceRebuildLayoutImmediate(transform as RectTransform);
            }
        }

        /// <summary>
        /// Enleve un element en tant qu'enfant à la liste des enfants
        /// </summary>
        /// <param name="_view"></param>
        public override void RemoveChild(ITreeElementView _view)
        {
            base.RemoveChild(_view);
            RefreshArrow();
        }

        /// <summary>
        /// Mise en place de l'état de la fleche en fonction de l'état de l'arbre
        /// </summary>
        private void RefreshArrow()
        {
            bool hasChild = (children.Count > 0);
            var alphaColor = arrowColor;
            // Alpha 0 instead of deactivating keeps the arrow's layout space, so names stay
            // aligned across rows.
            alphaColor.a = hasChild ? 1 : 0;
            arrowImage.color = alphaColor;
            // No raycast on an invisible arrow, so an empty row cannot be toggled by tapping where
            // the arrow would be.
            arrowImage.raycastTarget = hasChild;
            arrowImage.sprite = isDeployed ? arrowDown : arrowRight;
        }
    }
}
