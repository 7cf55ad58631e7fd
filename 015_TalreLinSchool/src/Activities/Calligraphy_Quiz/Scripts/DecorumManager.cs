/*
 * Builds the decorations for one calligraphy quiz round. ReinitDecorum empties the container and
 * caches the target number's sprite and colour. VisualiseDeco then fills up to two layout slots
 * that are tall enough, each with a non-draggable valuable container showing that number. The tips
 * string chooses either one fixed kind of valuable or random, distinct kinds from randomTip.
 * SetBGCardWithNumber reuses the sprite and colour cached by the last ReinitDecorum call.
 */
using System;
using System.Collections.Generic;
using TalreLin.School.Utilities;
using UnityEngine;
using UnityEngine.UI;
using TalreLin.School.Core.Valuables.Scripts;
using Zenject;

namespace TalreLin.School.Activities.Calligraphy_Quiz.Scripts
{
    public class DecorumManager
    {
        private readonly RectTransform container;
        private readonly LayoutMgr layout;
        private readonly System.Random rnd = new System.Random();
        /// <summary>
        /// VisualiseDeco refers to these entries by index, so their order matters: index 4
        /// ("numboxdbl") is left out for the no-double tips, index 5 ("digit") for the no-digit
        /// tips, and the first two for a target of zero.
        /// </summary>
        private readonly string[] randomTip = { "apple", "car", "finger", "numboxsgl", "numboxdbl", "digit"};
        private readonly IColorBundle colorBundle;
        private readonly ValueableBk valuableBank;
        private readonly IInstantiator instantiator;
        private readonly GameObject valuableContainerPrefab;

        private int m_NumberTarget;
        private Sprite m_NbrSprite;
        private readonly Sprite background;
        private Color m_NbrSpriteColor;

        public DecorumManager(RectTransform container, LayoutMgr layout, 
        Sprite background, IColorBundle colorBundle, ValueableBk valuableBank, IInstantiator instantiator,
        GameObject valuableContainerPrefab)
        {
            this.instantiator = instantiator;
            this.layout = layout;
            this.container = container;
            this.background = background;
            this.colorBundle = colorBundle;
            this.valuableBank = valuableBank;
            this.valuableContainerPrefab = valuableContainerPrefab;
        }

        /// <summary>
        /// Clear runs first so the old decorations go, and m_NumberTarget is set before
        /// VisualiseDeco, which passes it to every container it creates.
        /// </summary>
        public void ReinitDecorum(int _NumberTarget, string _Tips)
        {
            Clear();
            m_NumberTarget = _NumberTarget;
            m_NbrSprite = NumberTextureUtility.GetSprite(m_NumberTarget);
            m_NbrSpriteColor = colorBundle.GetColor(m_NumberTarget.ToString(), Color.black);
            VisualiseDeco(_Tips);
        }

        public void Clear()
        {
            container.gameObject.ClearAllChild();
        }

        private void VisualiseDeco(string _Tips)
        {
            List<Rect> lspace = layout.GetDecoPlacement();
            string tips = _Tips.ToLowerInvariant();

            // Tips are lowercased. "random" and "nodbl" draw from every kind, while "nodigit" and
            // "nodigitnodbl" draw without "digit". Both nodbl variants also drop "numboxdbl". Any
            // other text is used directly as the kind for every slot.
            bool random = tips == "random" || tips == "nodbl";
            bool nodigit = tips == "nodigit" || tips == "nodigitnodbl";
            bool nodbl = tips == "nodbl" || tips == "nodigitnodbl";
            
            List<string> listRnd = new List<string>();
            if (random || nodigit)
            {
                // For example, "nodigitnodbl" loops over indexes 0 to 4 and skips 4, leaving
                // apple, car, finger and numboxsgl; "nodbl" loops over all six and skips 4, so
                // digit is kept.
                for (int i = 0; i < (random ? randomTip.Length : randomTip.Length - 1);i++)
                {
                    if (!nodbl || i != 4)
                    {
                        listRnd.Add(randomTip[i]);
                    }
                }
                if (nodigit)
                {
                    random = true;
                }
            }
            // Slots lower than 0.15 are skipped without using up the count, and the third slot
            // that qualifies ends the method, so at most two decorations are made.
            int cnt = 2;
            foreach (Rect r in lspace)
            {
                if (r.height < 0.15f)
                    continue;

                if (--cnt < 0)
                    return;

                if (random)
                {
                    int rd;
                    if (m_NumberTarget == 0)
                    {
                        // With a target of zero the draw starts at index 2. Apple and car are then
                        // never drawn or removed, so they stay at indexes 0 and 1 and are excluded
                        // from every draw.
                        rd = rnd.Next(2, listRnd.Count);
                    }
                    else
                    {
                        rd = rnd.Next(0, listRnd.Count);
                    }
                    tips = listRnd[rd];
                    // Removing the drawn entry keeps the second decoration from repeating the
                    // first.
                    listRnd.RemoveAt(rd);
                }
                string valuable;
                // Each kind maps to its key in valuableBank, and the other kinds get a "0"
                // appended, so "numboxsgl" becomes "numboxsgl0".
                switch (tips)
                {
                    case "apple":
                        valuable = "pomme";
                        break;
                    case "finger":
                        valuable = "doigts";
                        break;
                    case "digit":
                        valuable = "chiffres";
                        break;
                    case "car":
                        valuable = "voiture";
                        break;
                    default:
                        valuable = tips + "0";
                        break;
                }

                GameObject go = new GameObject("Deco" + _Tips);
                GameObject ourPart = instantiator.InstantiatePrefab(valuableContainerPrefab);

                // Unity destroys the Dragable component at the end of the frame.
                UnityEngine.Object.Destroy(ourPart.GetComponent<Dragable>());

                ourPart.transform.SetParent(go.transform);

                RectTransform rt = LayoutMgr.AddRectTransform(ref go, r, container);

                ValuableContainer vc = ourPart.GetComponent<ValuableContainer>();
                vc.m_AllowFill = true;
                        
                vc.SetToCreatePrefab(valuableBank.GetElement(valuable));

                BoxCollider bxcoll = ourPart.GetComponent<BoxCollider>();

                // Slot rects are fractions of the root canvas size, so they are multiplied by the
                // canvas size to get pixels. Each collider axis is capped at 30% of the canvas
                // width.
                Vector2 canvasSize = (rt.root.transform as RectTransform).sizeDelta;
                
                float maxColliderSize = canvasSize.x*0.3f;

                // Picture kinds get a square collider. For example, on a 1920x1080 canvas a slot
                // 0.4 wide and 0.3 high counts as wider, so its side is 0.3*1080-50 = 274, which
                // is under the cap of 576.
                if (tips == "apple" || tips == "car" || tips == "finger")
                {
                    if (r.width > r.height)
                    {
                        bxcoll.size = new Vector3(r.height * canvasSize.y - 50, r.height * canvasSize.y - 50, 1);
                    }
                    else
                    {
                        bxcoll.size = new Vector3(r.width * canvasSize.x, r.width * canvasSize.x, 1);
                    }
                    
                    if (bxcoll.size.y  > maxColliderSize)
                    {
                        bxcoll.size = new Vector3(bxcoll.size.x, maxColliderSize, 1);
                    }
                    if (bxcoll.size.x > maxColliderSize)
                    {
                        bxcoll.size = new Vector3(maxColliderSize, bxcoll.size.y, 1);                    
                    }
                    
                    Image i = go.AddComponent<Image>();
                    i.sprite = background;
                    i.preserveAspect = true;

                    // decal is half the gap between the rect and the collider. Moving both offsets
                    // inward by decal less 20 shrinks the background to the collider plus a 20
                    // margin on each side; a rect 768 wide with a 274 collider gets decal.x 247
                    // and ends up 314 wide.
                    Vector2 decal = (rt.rect.size - (Vector2)bxcoll.size) * 0.5f;

                    rt.offsetMax = new Vector2(rt.offsetMax.x - decal.x + 20, rt.offsetMax.y - decal.y + 20);
                    rt.offsetMin = new Vector2(rt.offsetMin.x + decal.x - 20, rt.offsetMin.y + decal.y - 20);

                }
                else
                {
                    // Other kinds cover the whole slot, capped the same way, and get no background
                    // image.
                    bxcoll.size = new Vector3(r.size.x * canvasSize.x, r.size.y * canvasSize.y, 1 );
                    
                    if (bxcoll.size.y  > maxColliderSize)
                    {
                        bxcoll.size = new Vector3(bxcoll.size.x, maxColliderSize, 1);
                    }
                    if (bxcoll.size.x > maxColliderSize)
                    {
                        bxcoll.size = new Vector3(maxColliderSize, bxcoll.size.y, 1);
                        
                    }
                }
                vc.SetValue(m_NumberTarget, 1000);
            }
        }
        
        /// <summary>
        /// Needs a prior ReinitDecorum; until then the sprite and colour are unset.
        /// </summary>
        public void SetBGCardWithNumber(Image _BGCard)
        {
            _BGCard.sprite = m_NbrSprite;
            _BGCard.color = m_NbrSpriteColor;
            _BGCard.enabled = true;
        }
    }
}
