/*
 * Draws a multiplication as stacked canvas blocks with plus signs between them. Compute empties
 * the container, adds one block for the partial row and one for each full row of ten, then lays
 * out the plus signs in a separate container; Clear empties both. Each block holds one body image
 * per multiplicand unit. Its sprite is chosen by the block's value, and its height weight is
 * proportional to that value.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Displayer.CanvasDisplayers
{
    public class AddDisplayerCanvas : SushiDisplayer
    {
        [SerializeField]
        private GameObject subSushiPrefab;

        [SerializeField]
        private RectTransform container;

        [SerializeField]
        private RectTransform containerPlus;

        [SerializeField]
        private List<Sprite> bodiesTextures = new List<Sprite>();

        [SerializeField]
        private Sprite plusTexture;

        [SerializeField]
        private AspectRatioFitter plusAspectRatioFitter;

        public override void Compute(int _multiplier, int _multiplicand)
        {
            container.gameObject.ClearAllChild();

            float remain = _multiplier;
            // NbrV is given remain by reference. Afterwards remain is the value for one partial row and
            // roundCount the number of full rows of ten.
            int roundCount = AppUtils.NbrV(ref remain, 10);

            // A zero remain means no partial row is built, so the array shows only full rows.
            if (remain > 0)
            {
                GameObject subSushiBlock = CreateSubSushiBlock((int)remain, _multiplier, _multiplicand);
                subSushiBlock.transform.SetParent(container);
                subSushiBlock.transform.localPosition = Vector3.zero;
                subSushiBlock.transform.localScale = Vector3.one;
            }

            for (int i = 0; i < roundCount; i++)
            {
                GameObject subSushiBlock = CreateSubSushiBlock(10, _multiplier, _multiplicand);
                subSushiBlock.transform.SetParent(container);
                subSushiBlock.transform.localPosition = Vector3.zero;
                subSushiBlock.transform.localScale = Vector3.one;
            }

            ComputePlusSigns(_multiplier, _multiplicand);
        }

        private void ComputePlusSigns(int _multiplier, int _multiplicand)
        {
            containerPlus.gameObject.ClearAllChild();

            // One sign fewer than the multiplicand. Every fifth sign is drawn at scale 2 instead
            // of 1.25, so multiplicand 12 gives 11 signs with the 5th and 10th large.
            for (int i = 0; i < _multiplicand - 1; i++)
            {
                GameObject plus = new GameObject("plus", typeof(RectTransform));
                Image plusImage = plus.AddComponent<Image>();
                plusImage.sprite = plusTexture;
                plusImage.preserveAspect = true;
                plusImage.transform.SetParent(containerPlus);
                plusImage.transform.localPosition = Vector3.zero;
                plusImage.transform.localScale = Vector3.one * 1.25f;

                if (i > 0 && (i + 1) % 5 == 0)
                    plusImage.transform.localScale = Vector3.one * 2f;
            }

            plusAspectRatioFitter.aspectRatio = _multiplicand * 0.5f;

            // 50 / (multiplicand × 100) equals 0.5 / multiplicand, half of one unit's share of the
            // width. Multiplicand 4 gives 0.125, so the strip spans anchors 0.125 to 0.875.
            float offsetX = 50f / (_multiplicand * 100);

            Vector2 anchorMin = containerPlus.anchorMin;
            anchorMin.x = offsetX;
            containerPlus.anchorMin = anchorMin;

            Vector2 anchorMax = containerPlus.anchorMax;
            anchorMax.x = 1 - offsetX;
            containerPlus.anchorMax = anchorMax;
        }

        private GameObject CreateSubSushiBlock(int _value, int _multiplier, int _multiplicand)
        {
            GameObject subSushi = Instantiate(subSushiPrefab);

            for (int i = 0; i < _multiplicand; i++)
            {
                GameObject go = new GameObject("sushiBody_" + _value + "*" + _multiplicand, typeof(RectTransform));
                Image image = go.AddComponent<Image>();
                // Sprites are indexed by value − 1, so values 1 to 10 need at least ten entries in
                // bodiesTextures.
                image.sprite = bodiesTextures[_value - 1];
                image.transform.SetParent(subSushi.transform);
                image.transform.localPosition = Vector3.zero;
            }

            LayoutElement layoutElement = subSushi.gameObject.AddComponent<LayoutElement>();
            // Weight relative to the multiplier: with multiplier 13, a block of 3 gets 3/13 and a
            // full block 10/13, so their heights split 3 to 10.
            layoutElement.flexibleHeight = (float)_value / (float)_multiplier;

            return subSushi;
        }

        public override void Clear()
        {
            container.gameObject.ClearAllChild();
            containerPlus.gameObject.ClearAllChild();
        }
    }
}
