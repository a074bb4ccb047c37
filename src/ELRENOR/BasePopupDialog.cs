/*
 * Dialog showing a title, an optional message and one button per choice, all localized. It reports
 * the clicked choice's index to the callback passed to Init, or -1 when any close button is
 * clicked. Init clones the first Button under buttonsParent for every choice after the first, so
 * that template button serves as choice 0. Init can be called again on the same dialog: it
 * destroys the earlier clones and swaps the close listener. OnClosing strips the choice buttons'
 * listeners.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace ELRENOR
{
    public class BasePopupDialog : PopupBaseWindow
    {
        [SerializeField] private Transform buttonsParent;
        [SerializeField] private GameObject title;
        [SerializeField] private GameObject message;

        [LocalizedText] [SerializeField] public string no = "No";
        [LocalizedText] [SerializeField] public string yes = "Yes";
        [LocalizedText] [SerializeField] public string ok = "Ok";
        [LocalizedText] [SerializeField] public string cancel = "Cancel";

        private Button[] buttons;
        private UnityAction closeListener;

        public void SetButtonsInteractable(bool interactable, params int[] buttonIndices)
        {
            foreach (int b in buttonIndices)
                buttons[b].interactable = interactable;
        }

        protected virtual void SetText(GameObject o, string text)
        {
            o.GetComponentInChildren<Text>(true).text = Localization.Localize(text);
        }

        /// <summary>
        /// Needs at least one choice, since choices[0] always goes to the template button; with
        /// none, the indexing throws. Example: choices ("Yes", "No") give Yes on the template at
        /// index 0 and No on a clone at index 1, so clicking No invokes onClick(1).
        /// </summary>
        public virtual void Init(Action<int> onClick, string title, string message, params string[] choices)
        {
            name = title;

            // Destroy only takes effect at the end of the frame, so the old clones are still
            // children when the template is looked up below; the template is still found first
            // because clones are appended after it.
            if (buttons != null)
                for (int i = 1; i < buttons.Length; i++)
                    Destroy(buttons[i].gameObject);

            buttons = new Button[choices.Length];

            SetText(this.title, title);

            if (this.message)
                SetText(this.message, message);

            if (closeListener != null)
                foreach (Button closeButton in closeButtons)
                    closeButton.onClick.RemoveListener(closeListener);

            closeListener = () => onClick.Invoke(-1);
            foreach (Button closeButton in closeButtons)
            {
                closeButton.onClick.AddListener(closeListener);
            }

            GameObject theGameobject = buttonsParent.GetComponentInChildren<Button>(true).gameObject;

            InitButton(onClick, choices, theGameobject, 0);

            for (int i = 1; i < buttons.Length; i++)
            {
                GameObject ngo = Instantiate(theGameobject, buttonsParent);
                InitButton(onClick, choices, ngo, i);
            }
        }

        private void InitButton(Action<int> onClick, string[] choices, GameObject buttongGameObject, int index)
        {
            Button b = buttongGameObject.GetComponent<Button>();
            b.name = choices[index];
            int thisButtonIndex = index;
            b.onClick.AddListener(() => onClick.Invoke(thisButtonIndex));

            SetText(buttongGameObject, choices[index]);

            buttons[index] = b;
        }

        /// <summary>
        /// Only choice buttons lose their listeners here; close buttons keep both until the next
        /// Init replaces the -1 callback.
        /// </summary>
        public override void OnClosing()
        {
            foreach (Button closeButton in buttons)
            {
                closeButton.onClick.RemoveAllListeners();
            }

            base.OnClosing();
        }
    }
}
