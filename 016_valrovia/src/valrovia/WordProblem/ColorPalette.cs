/*
 * Builds a palette of color buttons from the serialized color list when the component wakes, and
 * reports the picked color through onColorSelected. Each click spawns a bubble effect at the
 * clicked button. It then sets the required Outline's effect color, plays the required
 * AudioSource, and only after that notifies listeners. ApplyColor changes the outline only, with
 * no effect, sound or event, so a caller can show a current color without it counting as a
 * selection.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace VALROVIA.WordProblem
{
    [RequireComponent(typeof(Outline))]
    [RequireComponent(typeof(AudioSource))]
    public class ColorPalette : MonoBehaviour
    {

        Outline border;

        public delegate void ColorPaletteEventHandler(Color color);
        public event ColorPaletteEventHandler onColorSelected;

        // default parent (sub)
        [SerializeField]
        Transform paletteParent;

        public RectTransform rectTransform { get; private set; }

        [SerializeField]
        Button paletteButtonPrefab;

        List<Button> buttonList;

        [SerializeField]
        BubblePop bubblePopPrefab;

        [SerializeField]
        List<Color> colorList;
        AudioSource audioSource;

        void Awake()
        {

            rectTransform = GetComponent<RectTransform>();
            border = GetComponent<Outline>();
            audioSource = GetComponent<AudioSource>();
            buttonList = new List<Button>();
            // One button is made per list entry, in list order; an empty list leaves the palette
            // with no buttons.
            foreach (Color color in colorList)
            {
                Button btn = Instantiate(paletteButtonPrefab);
                Image img = btn.GetComponent<Image>();
                img.color = color;
                btn.transform.SetParent(paletteParent, false);
                // The lambda reads img.color when the click happens, so a later change to the
                // button image's color changes what is reported.
                btn.onClick.AddListener(() => ChangeColor(img.color, btn.transform.position));
                buttonList.Add(btn);
            }
        }

        public void ApplyColor(Color color)
        {
            border.effectColor = color;
        }

        void ChangeColor(Color color, Vector3 pos)
        {
            BubblePop pop = Instantiate(bubblePopPrefab);
            pop.Init(transform.parent, color, 0f);
            pop.transform.position = pos;

            border.effectColor = color;

            audioSource.Play();
            if (onColorSelected != null)
                onColorSelected(color);
        }

        public Color GetRandomColor()
        {
            // The int overload of Random.Range excludes its upper bound, so every entry can be
            // picked; with an empty list Range(0, 0) returns 0 and the indexer throws.
            return colorList[Random.Range(0, colorList.Count)];
        }

        private void OnDestroy()
        {
            // Drops the click listeners added in Awake, which hold lambdas over this component.
            foreach (Button btn in buttonList)
            {
                btn.onClick.RemoveAllListeners();
            }
        }

    }
}
