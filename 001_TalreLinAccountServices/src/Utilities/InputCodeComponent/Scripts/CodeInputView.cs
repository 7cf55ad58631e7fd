/*
 * Shows a fixed-length code entry as a row of per-character slots backed by one InputField. Awake
 * builds codeSize slot views. Each text change normalizes the text, refills the slots, moves the
 * cursor slot, and enables validation only at exactly codeSize characters. Update polls the
 * field's focus and raises OnFocusIn or OnFocusOut when it changes. The validate button raises
 * OnValidateInputCode with the stored code, and can swap itself for a spinner until Reinitialize
 * restores it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Object = UnityEngine.Object;

namespace TalreLin.AccountServices.Utilities.InputCodeComponent.Scripts
{
    public class CodeInputView : MonoBehaviour
    {
        [Inject]
        public IInstantiator instantiator = null!;

        [SerializeField]
        private int codeSize = 5;

        [SerializeField]
        private bool isCodeCaseSensitive = false;

        [SerializeField]
        private CodeInputItemView codeInputItemPrefab = null!;

        [SerializeField]
        private Transform codeItemContainer = null!;

        [SerializeField]
        private Button focusArea = null!;

        [SerializeField]
        private InputField codeInput = null!;

        [SerializeField]
        private Button validateButton = null!;

        [SerializeField]
        private valrovia.ViewSystem.View spinner = null!;
        
        [SerializeField]
        private bool useSpinner = false;

        public event Action? OnFocusIn;

        public event Action? OnFocusOut;

        public event Action<string>? OnValidateInputCode; 

        private readonly List<CodeInputItemView> items = new List<CodeInputItemView>();

        private string code = string.Empty;

        private bool isFocused = false;

        /// <summary>
        /// The getter returns the normalized copy, so with case insensitivity, setting "ab1" reads
        /// back as "AB1". The setter writes to the field, whose change callback is only attached
        /// from Start onward.
        /// </summary>
        public string Code
        {
            get => code;
            set => codeInput.text = value;
        }

        private void Awake()
        {
            Initialize();
        }

        private void Start()
        {
            codeInput.onValueChanged.AddListener(OnValueChanged);
            validateButton.onClick.AddListener(OnValidateButtonClicked);
            focusArea.onClick.AddListener(OnFocusAreaClicked);

            validateButton.interactable = false;
        }

        private void OnDestroy()
        {
            codeInput.onValueChanged.RemoveListener(OnValueChanged);
            validateButton.onClick.RemoveListener(OnValidateButtonClicked);
            focusArea.onClick.RemoveListener(OnFocusAreaClicked);
        }

        private void Update()
        {
            // Focus is polled every frame, but the events fire only when focus actually changes,
            // not on each frame while focused.
            if(isFocused != codeInput.isFocused)
            {
                isFocused = codeInput.isFocused;

                if(isFocused)
                {
                    FocusIn();
                }
                else
                {
                    FocusOut();
                }
            }
        }

        private void OnFocusAreaClicked()
        {
            codeInput.Select();
        }

        private void OnValidateButtonClicked()
        {
            if(useSpinner)
            {
                spinner.SetVisible(true);
                validateButton.gameObject.SetActive(false);
            }
            
            OnValidateInputCode?.Invoke(code);
        }
        
        /// <summary>
        /// Clearing the text also empties the slots through OnValueChanged. Forcing isFocused to
        /// false and calling FocusOut raises OnFocusOut even when already unfocused. If the field
        /// still has focus, the next Update sees the mismatch and focuses in again. The spinner is
        /// hidden whatever useSpinner says.
        /// </summary>
        public void Reinitialize()
        {
            code = string.Empty;
            codeInput.text = string.Empty;
            spinner.SetVisible(false);
            validateButton.gameObject.SetActive(true);
            isFocused = false;
            FocusOut();
        }

        private void Initialize()
        {
            // Destroy is deferred to the end of the frame, so removing children while iterating
            // the container does not disturb the loop.
            foreach(Transform item in codeItemContainer)
            {
                Destroy(item.gameObject);
            }

            for(var i = 0; i < codeSize; i++)
            {
                items.Add(instantiator.InstantiatePrefabForComponent<CodeInputItemView>(codeInputItemPrefab, codeItemContainer));
            }
        }

        private void OnValueChanged(string code)
        {
            if(!isCodeCaseSensitive)
            {
                code = code.ToUpper();
            }

            this.code = code;
            
            // Only codeSize slots are visited, so extra characters are never shown. For example,
            // with codeSize 5 and "AB", slots 0 and 1 hold A and B, slots 2 to 4 are emptied, the
            // cursor goes to slot 2, and validation stays disabled.
            for(var i = 0; i < codeSize; i++)
            {
                if(i < code.Length)
                {
                    // Slots that already show the right character are left untouched.
                    if(items[i].Content != code[i])
                    {
                        items[i].Fulfill(code[i]);
                    }
                }
                else
                {
                    items[i].Empty();
                }
            }
            
            DisplayCursor();

            validateButton.interactable = this.code.Length == codeSize;
        }

        private void DisplayCursor()
        {
            // The cursor sits on the next empty slot, or on the last one when full; a code longer
            // than codeSize also keeps it on the last one.
            if(code.Length < codeSize)
            {
                items[code.Length].Select();
            }
            else
            {
                items[codeSize - 1].Select();
            }
        }

        private void FocusIn()
        {
            OnFocusIn?.Invoke();
            DisplayCursor();
        }
        
        private void FocusOut()
        {
            OnFocusOut?.Invoke();

            if(code.Length < codeSize)
            {
                items[code.Length].Deselect();
            }
            else
            {
                items[codeSize - 1].Deselect();
            }
        }
    }
}
