/*
 * Shows one button per product in the bundle and raises onProductSelected with the product of the
 * clicked button. DoWithSelected sets the title, shows the view and hooks a one-shot handler that
 * runs the caller's action for the next pick, dropping it if the view hides first. Initialize
 * rebuilds the buttons from the bundle. Dispose, also called from OnDestroy, detaches their click
 * handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace TalreLin.School.Products.Menu
{
    public class ProductViewer : valrovia.ViewSystem.View, IDisposable
    {
        public event Action<Product> onProductSelected;

        [SerializeField, InjectOptional] private ProductBundle productBundle;
        [SerializeField] private Text title;
        [SerializeField] private Transform buttonContainer;
        [SerializeField] private ProductChoiceButton buttonPrefab;
        [SerializeField] private bool initializeOnStart;

        /// <summary>
        /// Read fresh each time from the container's children; each child needs a
        /// ProductChoiceButton, or the loops below hit a null.
        /// </summary>
        private IEnumerable<ProductChoiceButton> Buttons => buttonContainer.Cast<Transform>().Select(child => child.GetComponent<ProductChoiceButton>());

        public ProductBundle Bundle
        {
            get { return productBundle; }
            set { productBundle = value; }
        }

        public string Title
        {
            get { return title.text; }
            set { title.text = value; }
        }

        public override void Start()
        {
            base.Start();
            // With initializeOnStart set, the serialized or injected bundle is used, so that
            // bundle must be set.
            if (initializeOnStart)
                Initialize();
        }

        private void OnDestroy()
        {
            Dispose();
        }

        public void DoWithSelected(string title, Action<Product> action)
        {
            void EventHandler(Product product)
            {
                // Removed before the action runs, so a second click does not repeat it; the
                // visibility handler stays attached until the view hides.
                onProductSelected -= EventHandler;
                action(product);
            }

            void OnVisibilityChange(valrovia.ViewSystem.IView view)
            {
                if (view.Visible) return;

                onProductSelected -= EventHandler;
                OnVisibleChange -= OnVisibilityChange;
            }
                
            Title = title;
            SetVisible(true);
            onProductSelected += EventHandler;
            OnVisibleChange += OnVisibilityChange;
        }

        public void Initialize(ProductBundle productBundle)
        {
            this.productBundle = productBundle;
            Initialize();
        }

        public void Initialize()
        {
            foreach (var buttonBrick in Buttons)
            {
                // Destroy takes effect at the end of the frame, so old buttons are still children
                // for the rest of this call.
                Destroy(buttonBrick.gameObject);
            }

            foreach (var product in Bundle.Products)
            {
                var productChoiceButton = Instantiate(buttonPrefab, buttonContainer);
                productChoiceButton.Product = product;
                productChoiceButton.Text = GetProductChoiceButtonName(product);
                // Reset so the button keeps a unit scale under the container.
                productChoiceButton.transform.localScale = Vector3.one;
                productChoiceButton.onClick += OnProductChoiceButtonClicked;
            }
        }

        void OnProductChoiceButtonClicked(ProductChoiceButton button)
        {
            var product = button.Product;

            onProductSelected?.Invoke(product);
        }

        private string GetProductChoiceButtonName(IProductInfo product)
        {
            // A null name gives an empty label.
            return product.Name ?? "";
        }

        public void Dispose()
        {
            // Only the click handlers are removed; the buttons themselves remain.
            foreach(var buttonBrick in Buttons)
            {
                buttonBrick.onClick -= OnProductChoiceButtonClicked;
            }
        }
    }
}
