/*
 * Text input dialog built on BasePopupDialog that renders every label through TextMeshPro and
 * treats Enter as a choice. Init adds an end-edit listener that calls back with submitIndex, or
 * with -1 for empty text. Opening disables cheat keys and focuses the field; OnClosed clears the
 * field's listeners and restores the cheat key state.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace ELRENOR
{
    public class TMPInputDialog : BasePopupDialog
    {
        [SerializeField] private GameObject placeHolder;
        [SerializeField] private TMP_InputField field;
        [LocalizedText] [SerializeField] private string placeHolderText;

        public int submitIndex;
        private bool cheatKeysActive;

        /// <summary>
        /// Overrides the base lookup, so the title, message, buttons and placeholder all need a
        /// TextMeshProUGUI child.
        /// </summary>
        protected override void SetText(GameObject o, string text)
        {
            o.GetComponentInChildren<TextMeshProUGUI>(true).SetText(Localization.Localize(text));
        }

        public override void Init(Action<int> onClick, string title, string message, params string[] choices)
        {
            base.Init(onClick, title, message, choices);

            SetPlaceHolderText(placeHolderText);

            // onEndEdit also fires when focus is lost, so only an Enter or keypad Enter press in
            // that frame counts. Example: Enter with "abc" invokes onClick(submitIndex), and Enter
            // on empty text invokes onClick(-1).
            UnityAction<string> valueChangedAction = (string s) =>
                {
                    if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
                        onClick.Invoke(string.IsNullOrEmpty(s) ? -1 : this.submitIndex);
                };
            
            field.onEndEdit.AddListener(valueChangedAction);
        }

        public void Init(Action<int> onClick, string title, string message, int characterLimit, params string[] choices)
        {
            Init(onClick, title, message, choices);
            field.characterLimit = characterLimit;
        }

        public void SetValidation(UnityAction<string> callback)
        {
            field.onValueChanged.AddListener(callback); //call the validation when the text field changes
        }

        public void SetInputTextColor(Color color)
        {
            field.textComponent.color = color;
        }

        public override void OnOpening()
        {
            base.OnOpening();
            // The prior state is saved here and put back in OnClosed, so cheat keys stay off while
            // the dialog is open.
            cheatKeysActive = BaseCheatManager.keysActive;
            BaseCheatManager.keysActive = false;
            this.field.ActivateInputField();
        }

        public override void OnClosed()
        {
            // Validation listeners and the onEndEdit listener from Init go here.
            field.onValueChanged.RemoveAllListeners();
            field.onEndEdit.RemoveAllListeners();
            
            base.OnClosed();
            BaseCheatManager.keysActive = cheatKeysActive;
        }

        public void SetPlaceHolderText(string text)
        {
            SetText(this.placeHolder, text);
        }

        public string Text
        {
            get => this.field.text;
            set => this.field.text = value;
        }
    }
}
