/*
 * Draws a multiplication as sliced sushi rows with a head, plus a strip of coloured belts. Compute
 * rebuilds the rows: one for the partial row and one per full row of ten. It then picks and places
 * the head sprite and calls ComputeMultiplicand, which fills a second container with belts: ten
 * per full group and one per remaining unit. Clear empties both containers and hides the head.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Displayer.CanvasDisplayers
{
    public class MultDisplayerCanvas : SushiDisplayer
    {
        [SerializeField]
        private GameObject subSushiPrefab;

        [SerializeField]
        private RectTransform container;

        [SerializeField]
        private RectTransform containerMultiplicand;

        [SerializeField]
        private List<Sprite> bodiesTextures = new List<Sprite>();

        [SerializeField]
        private List<Sprite> headTextures = new List<Sprite>();

        [SerializeField]
        private List<Sprite> slicedBodyTexturesD = new List<Sprite>();

        [SerializeField]
        private List<Sprite> slicedBodyTexturesG = new List<Sprite>();

        [SerializeField]
        private List<Sprite> slicedBodyTexturesM = new List<Sprite>();

        [SerializeField]
        private Image head;

        [SerializeField]
        private MultiplicandDisplayerCanvas multiplicandDisplayerCanvasPrefab;

        [SerializeField]
        private AspectRatioFitter multiplicandAspectRatioFitter;

        public override void Clear()
        {
            container.gameObject.ClearAllChild();
            containerMultiplicand.gameObject.ClearAllChild();
            // The head is only hidden, not destroyed; Compute enables it again.
            head.enabled = false;
        }

        public override void Compute(int _multiplier, int _multiplicand)
        {
            // Only the row container is emptied here; ComputeMultiplicand empties the belt
            // container.
            container.gameObject.ClearAllChild();

            float remain = _multiplier;
            int roundCount = AppUtils.NbrV(ref remain, 10);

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

            // A zero remain means the last row is a full ten, so the head uses index 9; a remain
            // of 3 uses index 2.
            int finalValueInt = remain == 0 ? 10 : (int)remain;

            head.enabled = true;
            head.sprite = headTextures[finalValueInt - 1];
            // The head's lower anchor is at the bottom for a single-row sushi and at 65% of the
            // height otherwise.
            head.rectTransform.anchorMin = new Vector2(0, _multiplier == 1 ? 0f : 0.65f);

            ComputeMultiplicand(_multiplier, _multiplicand);
        }

        private void ComputeMultiplicand(int _multiplier, int _multiplicand)
        {
            containerMultiplicand.gameObject.ClearAllChild();

            float remain = _multiplicand;
            int roundCount = AppUtils.NbrV(ref remain, 10);

            // Each full group adds ten belts of value 10, then each remaining unit adds a belt
            // given the remain value. Every belt's width weight is 1 / multiplicand, so all belts
            // share the width equally.
            for (int i = 0; i < roundCount; i++)
            {
                for (int j = 0; j < 10; j++)
                {
                    MultiplicandDisplayerCanvas multiplicand = Instantiate(multiplicandDisplayerCanvasPrefab);
                    multiplicand.ComputeMultiplicand(10, _multiplier);
                    multiplicand.gameObject.AddComponent<LayoutElement>().flexibleWidth = 1f / _multiplicand;
                    multiplicand.transform.SetParent(containerMultiplicand);
                    multiplicand.transform.localPosition = Vector3.zero;
                    multiplicand.transform.localScale = Vector3.one;
                }
            }

            for (int i = 0; i < (int)remain; i++)
            {
                MultiplicandDisplayerCanvas multiplicand = Instantiate(multiplicandDisplayerCanvasPrefab);
                multiplicand.ComputeMultiplicand((int)remain, _multiplier);
                multiplicand.gameObject.AddComponent<LayoutElement>().flexibleWidth = 1f / _multiplicand;
                multiplicand.transform.SetParent(containerMultiplicand);
                multiplicand.transform.localPosition = Vector3.zero;
                multiplicand.transform.localScale = Vector3.one;
            }

            multiplicandAspectRatioFitter.aspectRatio = _multiplicand * 1.1f;
        }

        private GameObject CreateSubSushiBlock(int _value, int _multiplier, int _multiplicand)
        {
            GameObject subSushi = Instantiate(subSushiPrefab);

            // Each row is one start piece, multiplicand − 1 middle pieces and one end piece, so
            // multiplicand 4 gives 5 images. The start pivots on its right edge and the end on its
            // left.
            GameObject goStart = new GameObject("sushiStart_" + _value + "*" + _multiplicand, typeof(RectTransform));
            Image imageStart = goStart.AddComponent<Image>();
            // All three sliced sprite lists are indexed by value − 1, so each needs entries for
            // values 1 to 10.
            imageStart.sprite = slicedBodyTexturesG[_value - 1];
            imageStart.transform.SetParent(subSushi.transform);
            imageStart.transform.localPosition = Vector3.zero;
            imageStart.rectTransform.pivot = new Vector2(1, 0.5f);

            for (int i = 0; i < _multiplicand - 1; i++)
            {
                GameObject go = new GameObject("sushiBody_" + _value + "*" + _multiplicand, typeof(RectTransform));
                Image imageBody = go.AddComponent<Image>();
                imageBody.sprite = slicedBodyTexturesM[_value - 1];
                imageBody.transform.SetParent(subSushi.transform);
                imageBody.transform.localPosition = Vector3.zero;
            }

            GameObject goEnd = new GameObject("sushiEnd_" + _value + "*" + _multiplicand, typeof(RectTransform));
            Image imageEnd = goEnd.AddComponent<Image>();
            imageEnd.sprite = slicedBodyTexturesD[_value - 1];
            imageEnd.transform.SetParent(subSushi.transform);
            imageEnd.transform.localPosition = Vector3.zero;
            imageEnd.rectTransform.pivot = new Vector2(0, 0.5f);

            LayoutElement layoutElement = subSushi.gameObject.AddComponent<LayoutElement>();
            // Every row shares the same divisor, so relative heights follow the values: a row of 3
            // is 3/10 the height of a row of 10.
            layoutElement.flexibleHeight = (float)_value / (float)_multiplicand;

            return subSushi;
        }
    }
}
