using System;
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.School.Products.Menu
{
    /// <summary>
    /// A button of the product menu: shows a product's name and reports clicks with itself.
    /// </summary>
    public class ProductChoiceButton : MonoBehaviour
    {
        public event Action<ProductChoiceButton> onClick;

        [SerializeField] private Button button;
        [SerializeField] private Text label;

        public Product Product { get; set; }

        public string Text
        {
            get => label.text;
            set => label.text = value;
        }

        private void Awake()
        {
            button.onClick.AddListener(() => onClick?.Invoke(this));
        }
    }
}
