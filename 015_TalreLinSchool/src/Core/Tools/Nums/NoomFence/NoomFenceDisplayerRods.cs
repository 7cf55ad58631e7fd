/*
 * Draws a number as horizontal rods: one full rod sprite per complete group of the base, then a
 * shorter rod for the remainder, with plus sprites between neighbouring rods under a separate
 * root. Body sprites are picked from bodiesTextures by length and drawn below the plus signs.
 * RefreshView and Clear both call the base implementation after their own work.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace TalreLin.School.Core.Tools.Nums.NoomFence
{
    public class NoomFenceDisplayerRods : NoomFenceDisplayer
    {
        [SerializeField] private List<Sprite> bodiesTextures = new List<Sprite>();

        [SerializeField] private GameObject rootRods;
        [SerializeField] private GameObject rootPlus;
        [SerializeField] private Sprite plusTexture;

        public override void RefreshView(int _value, int _numberBase)
        {
            rootRods.ClearAllChild();
            rootPlus.ClearAllChild();

            if (_value > 0)
            {
                // With value 23 and base 10 this gives two full rods at x 0 and 1, centred at y 5,
                // with a plus at x 0.5 between them, then a 3-long rod at x 2 centred at y 1.5 and
                // a plus at x 1.5.
                int numberOfRodBodies = Mathf.FloorToInt((float)_value / _numberBase);
                int numberOfRods = _value % _numberBase;

                for (int i = 0; i < numberOfRodBodies; i++)
                {
                    var body = CreateBody(_numberBase);
                    body.transform.localPosition = new Vector3(i, (float)_numberBase / 2, 0);

                    if (i < numberOfRodBodies - 1)
                    {
                        var plus = CreatePlus();
                        plus.transform.localPosition = new Vector3(i + 0.5f, (float)_numberBase / 2, 0f);

                        // Plus signs are half size by default; every (base / 2)-th gap is drawn at
                        // full size, so with base 10 those are the gaps after rods 5, 10 and so
                        // on.
                        if ((i + 1) % ((float)_numberBase / 2f) == 0f)
                            plus.transform.localScale = Vector3.one;
                    }
                }

                if (numberOfRods > 0)
                {
                    var body = CreateBody(numberOfRods);
                    body.transform.localPosition = new Vector3(numberOfRodBodies, (float)numberOfRods * 0.5f, 0f);

                    if (numberOfRodBodies > 0)
                    {
                        var plus = CreatePlus();
                        plus.transform.localPosition = new Vector3(numberOfRodBodies - 0.5f, (float)numberOfRods * 0.5f, 0f);
                    }
                }
            }
            
            base.RefreshView(_value, _numberBase);
        }

        protected GameObject CreatePlus()
        {
            var spriteRenderer = CreateSpriteRenderer("plus", rootPlus.transform, 0.5f, 1);
            spriteRenderer.sprite = plusTexture;

            return spriteRenderer.gameObject;
        }

        protected GameObject CreateBody(int _value)
        {
            var spriteRenderer = CreateSpriteRenderer("Body_" + _value, rootRods.transform, 1f, 0);
            // Entry k - 1 holds the sprite for a rod of length k, so the list needs at least as
            // many entries as the largest base used.
            spriteRenderer.sprite = bodiesTextures[_value - 1];

            return spriteRenderer.gameObject;
        }

        private SpriteRenderer CreateSpriteRenderer(string _name, Transform _root, float _scale , int _orderInLayer)
        {
            GameObject go = new GameObject(_name);
            go.transform.SetParent(_root);
            go.transform.localScale = Vector3.one * _scale;
            go.transform.localPosition = Vector3.zero;
            SpriteRenderer spriteRenderer = go.AddComponent<SpriteRenderer>();
            spriteRenderer.sortingOrder = _orderInLayer;

            return spriteRenderer;
        }

        public override void Clear()
        {
            rootRods.ClearAllChild();
            rootPlus.ClearAllChild();
            base.Clear();
        }
    }
}
