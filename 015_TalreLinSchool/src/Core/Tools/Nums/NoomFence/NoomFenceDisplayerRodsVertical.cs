/*
 * Draws a number as one vertical column of rods: full rods of the base's length are stacked upward
 * from y 0, then a remainder rod goes on top, with plus sprites at each boundary between them
 * under a separate root. Sprites are built the same way as in the horizontal rods display, with
 * bodies at sorting order 0 and plus signs at 1.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.School.Core.Tools.Nums.NoomFence
{
    public class NoomFenceDisplayerRodsVertical : NoomFenceDisplayer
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
                int numberOfRodBodies = Mathf.FloorToInt((float)_value / _numberBase);
                int numberOfRods = _value % _numberBase;

                for (int i = 0; i < numberOfRodBodies; i++)
                {
                    var body = CreateBody(_numberBase);
                    // Each rod is centred at half its length above its start: with value 23 and
                    // base 10, full rods centre at y 5 and 15 with a plus at y 10, and the 3-long
                    // remainder centres at y 21.5 with its plus at y 20.
                    body.transform.localPosition = new Vector3(0, i * _numberBase + (float)_numberBase / 2, 0);

                    if (i < numberOfRodBodies - 1)
                    {
                        var plus = CreatePlus();
                        plus.transform.localPosition = new Vector3(0, (i + 1) * _numberBase, 0f);

                        // Half-size plus signs become full size at every (base / 2)-th boundary;
                        // with base 4 those are the boundaries after rods 2, 4 and so on.
                        if ((i + 1) % ((float)_numberBase / 2f) == 0f)
                            plus.transform.localScale = Vector3.one;
                    }
                }
                
                if (numberOfRods > 0)
                {
                    var body = CreateBody(numberOfRods);
                    body.transform.localPosition = new Vector3(0f, numberOfRodBodies * _numberBase + (float)numberOfRods * 0.5f, 0f);
                
                    if (numberOfRodBodies > 0)
                    {
                        var plus = CreatePlus();
                        plus.transform.localPosition = new Vector3(0f, numberOfRodBodies * _numberBase, 0f);
                    }
                }
            }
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
            // Needs an entry for every rod length up to the base; entry k - 1 is the sprite for
            // length k.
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
        }
        
    }
}
