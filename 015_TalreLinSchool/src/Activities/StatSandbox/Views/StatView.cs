/*
 * Base for stat views that read and edit one StatSaveMgr. It builds the buttons that derived views
 * place in their layouts and routes their clicks and hover repeats to the data store. After every
 * change it calls Refresh on every StatView under the same root, so all views stay in sync. Slot
 * removal requested through bin mode is postponed to the end of the frame. Colors come from the
 * StatLooks palette by index, with a derived color for indices past its end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TalreLin.School.Activities.StatSandbox.PhotoshopFilter;
using TalreLin.School.Activities.StatSandbox.Storage;
using TalreLin.School.Activities.StatSandbox.Views.GraphTable;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;
#pragma warning disable CS0649

namespace TalreLin.School.Activities.StatSandbox.Views {
    [ExecuteInEditMode]
    public abstract class StatView : MonoBehaviour {
        /// <summary>
        /// Largest number of slots; StatViewTable hides its add button once the count reaches this.
        /// </summary>
        protected const int maxBucket = 6;

        [Header("General")]

        [SerializeField] StatLooks looks;

        [SerializeField] protected StatSaveMgr data;

        [SerializeField] protected Font font;

        [SerializeField] protected int textSize;

        [Header("Sprite for buttons")]

        [SerializeField] Sprite labelButtonUp;

        [SerializeField] Sprite labelButtonDown;

        [SerializeField] Sprite addUnitButtonUp;

        [SerializeField] Sprite addUnitButtonDown;

        [SerializeField] Sprite removeUnitButtonUp;

        [SerializeField] Sprite removeUnitButtonDown;

        [SerializeField] Sprite addCategoButtonUp;

        [SerializeField] Sprite addCategoButtonDown;

        [Header("Easing functions")]

        [SerializeField] AnimationCurve addingCategoCurve;

        [SerializeField] float addingCategoTime;

        [SerializeField] AnimationCurve removingCategoCurve;

        [SerializeField] float removingCategoTime;

        [SerializeField] AnimationCurve addingUnitCurve;

        [SerializeField] float addingUnitTime;

        [SerializeField] AnimationCurve removingUnitCurve;

        [SerializeField] float removingUnitTime;


        /// <summary>
        /// Running total applied by hover repeats since the last click; each click resets it to 1,
        /// and it sets the step size in HoverChangeUnit.
        /// </summary>
        int valueAdded = 0;

        public virtual void Refresh() {}


        /// <summary>
        /// Searches from the transform root, so every StatView in the same hierarchy redraws, not
        /// just this one.
        /// </summary>
        void PropagateRefresh() {
            StatView[] subjects = transform.root.GetComponentsInChildren<StatView>();

            foreach (StatView subject in subjects) {
                subject.Refresh();
            }
        }

        void RequestAddStatSlot() {
            // The new slot takes the current count as its color index, the same index the add
            // button was tinted with.
            var newLabel = new StatLabel {
                idxColor = data.CurrentSnapshotSlotCount
            };

            data.AddSlot(newLabel);

            // The new label is passed to the nearest StatViewSelector up the hierarchy before the
            // views refresh.
            transform.GetComponentInParent<StatViewSelector>().OpenSlate(newLabel);
            PropagateRefresh();
        }

        void RequestModifyCatego(int slotIndex) {
            StatLabel label = data.GetLabel(slotIndex);

            transform.GetComponentInParent<StatViewSelector>().OpenSlate(label);
        }

        void RequestRemoveStatSlot(int slotIndex) {
            StartCoroutine(DelayedRemoveStatSlot(slotIndex));
        }

        /// <summary>
        /// WaitForEndOfFrame delays the removal until the end of the current frame, after the
        /// triggering callback has returned. Colors are renumbered after removal, and then the
        /// views refresh.
        /// </summary>
        IEnumerator DelayedRemoveStatSlot(int slotIndex) {
            yield return new WaitForEndOfFrame();

            data.RemoveSlotAt(slotIndex);
            data.RenumberColors();

            PropagateRefresh();
        }

        void RequestAddUnit(int categoIdx) {
            valueAdded = 1;
            data.IncrementSlot(categoIdx, 1);
            PropagateRefresh();
        }

        /// <summary>
        /// The step grows with valueAdded: 1 below 10, 2 from 10, 5 from 50, 10 from 100, 25 from
        /// 500 and 50 from 1000. After a click sets it to 1, nine repeats of 1 reach 10, and later
        /// repeats step 12, 14 and so on. The same step is used to increment or decrement.
        /// </summary>
        void HoverChangeUnit(int categoIdx, bool add) {
            int addValue = 1;
            if (valueAdded >= 1000) {
                addValue = 50;
            }
            else if (valueAdded >= 500) {
                addValue = 25;
            }
            else if (valueAdded >= 100) {
                addValue = 10;
            }
            else if (valueAdded >= 50) {
               addValue = 5;
            }
            else if (valueAdded >= 10) {
               addValue = 2;
            }

            valueAdded += addValue;

            if (add) {
                data.IncrementSlot(categoIdx, addValue);
            }
            else {
                data.DecrementSlot(categoIdx, addValue);
            }
            PropagateRefresh();
        }

        void RequestRemoveUnit(int categoIdx) {
            valueAdded = 1;
            data.DecrementSlot(categoIdx, 1);
            PropagateRefresh();
        }

        /// <summary>
        /// Builds a button under parent with an Image, an ImagePhotoshop and a StatCustomButton,
        /// using the type's sprite pair and name. The name "AddCategoButton" is how StatViewTable
        /// and SetBinMode find the add button. The lambdas capture idxCatego, so the buttons stay
        /// bound to the index they were built with.
        /// </summary>
        protected RectTransform ConstructButton(RectTransform parent,
                RectTransformAnchorPosition anchor, ButtonType type, int idxCatego = 0) {
            string objName;
            Sprite upSprite, downSprite;

            switch (type) {
                case ButtonType.PlusUnit:
                    objName = "AddUnitButton";
                    upSprite = addUnitButtonUp;
                    downSprite = addUnitButtonDown;
                    break;
                case ButtonType.MinusUnit:
                    objName = "RemoveUnitButton";
                    upSprite = removeUnitButtonUp;
                    downSprite = removeUnitButtonDown;
                    break;
                case ButtonType.PlusCatego:
                    objName = "AddCategoButton";
                    upSprite = addCategoButtonUp;
                    downSprite = addCategoButtonDown;
                    break;
                case ButtonType.Label:
                // Any type not listed above is treated as a label button.
                default:
                    objName = "LabelButton";
                    upSprite = labelButtonUp;
                    downSprite = labelButtonDown;
                    break;
            }

            var buttonGO = new GameObject(objName);
            RectTransform thisRT = buttonGO.AddRectransform(parent, anchor, RectTransformPivotPosition.MiddleMiddle);

            var image = buttonGO.AddComponent<Image>();
            image.type = Image.Type.Simple;
            image.sprite = upSprite;

            buttonGO.AddComponent<ImagePhotoshop>();

            var button = buttonGO.AddComponent<StatCustomButton>();
            button.defaultSprite = upSprite;
            button.hoverSpirte = downSprite;
            button.hoverWaitTime = 0.7f;
            button.hoverExecuteDelay = 0.06f;

            switch(type) {
                case ButtonType.PlusUnit:
                    button.onClick.AddListener(() => RequestAddUnit(idxCatego));
                    button.onHover.AddListener(() => HoverChangeUnit(idxCatego, true));
                    break;
                case ButtonType.MinusUnit:
                    button.onClick.AddListener(() => RequestRemoveUnit(idxCatego));
                    button.onHover.AddListener(() => HoverChangeUnit(idxCatego, false));
                    break;
                case ButtonType.PlusCatego:
                    button.onClick.AddListener(() => RequestAddStatSlot());
                    break;
                case ButtonType.Label:
                default:
                    button.onClick.AddListener(() => RequestModifyCatego(idxCatego));
                    break;
            }

            return thisRT;
        }

        protected enum ButtonType {
            PlusUnit,
            MinusUnit,
            PlusCatego,
            Label
        };

        /// <summary>
        /// When on, each StatBinnable's callback removes the slot id it reports; when off, each one
        /// is cleaned. The add-category button cannot be used while bin mode is on.
        /// </summary>
        public void SetBinMode(bool toOn) {
            StatBinnable[] bins = GetComponentsInChildren<StatBinnable>();

            if (toOn) {
                foreach(StatBinnable bin in bins) {
                    bin.Callback = ((slotId) => { RequestRemoveStatSlot(slotId); });
                }
            }
            else {
                foreach(StatBinnable bin in bins) {
                    bin.Clean();
                }
            }

            Transform addCategoButton = transform.FindInChildren("AddCategoButton");

            if (addCategoButton) {
                addCategoButton.GetComponent<StatCustomButton>().interactable = !toOn;
            }
        }

        /// <summary>
        /// seed is incremented so index 0 does not produce black; for example, seed 0 becomes 1 and
        /// yields (134, 173, 176, 255). Alpha is always 255.
        /// </summary>
        protected Color32 GetRandomColor32(int seed) {
            seed += 1;
            return new Color32(
                (byte)((seed * 134) % 256),
                (byte)((seed * 685) % 256),
                (byte)((seed * 432) % 256),
                255);
        }

        protected enum ColorType {
            Label,
            Edge,
            Neutral
        }

        /// <summary>
        /// Neutral ignores idx. Indices below looks.Count use the palette's edge or label color.
        /// Larger indices get GetRandomColor32, which always returns the same color for the same
        /// index.
        /// </summary>
        protected Color32 GetColor(int idx, ColorType colorType = ColorType.Edge) {
            if (colorType == ColorType.Neutral) {
                return looks.NeutralColor;
            }

            if (idx < looks.Count) {
                if (colorType == ColorType.Edge) {
                    return looks.GetEdgeColor(idx);
                }
                return looks.GetLabelColor(idx);
            }

            return GetRandomColor32(idx);
        }

    }
}
