/*
 * Makes the dimension text opaque while the view is hidden and fully transparent while it is
 * visible. The alpha is reapplied in Awake, Start and OnEnable, and on each OnVisibleChange of the
 * view. OnDestroy unsubscribes only if the view still exists.
 */
using UnityEngine;
using TMPro;
using valrovia.ViewSystem;
using UnityEngine.UI;

namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Displayer.ArrayValueHider
{
    public class SushiDimensionTextAlphaController : MonoBehaviour
    {
        [SerializeField]
        private valrovia.ViewSystem.View view;
        [SerializeField]
        private TextMeshPro text;       

        private void Awake()
        {
            view.OnVisibleChange+=OnVisibleStateChange;
            OnVisibleStateChange(view);
        }

        private void Start()
        {
            OnVisibleStateChange(view);
        }
        private void OnEnable()
        {
            OnVisibleStateChange(view);
        }

        private void OnVisibleStateChange(IView view)
        {
            var color = text.color;
            // Only alpha changes; the text's RGB colour is kept.
            color.a = view.Visible ? 0 : 1;
            text.color = color;
        }

        private void OnDestroy()
        {
            if (view)
                view.OnVisibleChange-=OnVisibleStateChange;
        }
    }
}
