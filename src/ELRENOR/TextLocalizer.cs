// Puts the localized text of localizationId on the TextMeshProUGUI of its object when enabled and
// again whenever the language is loaded or changed.
using TMPro;
using UnityEngine;

namespace ELRENOR
{
    [RequireComponent(typeof(TextMeshProUGUI))]
    public class TextLocalizer : MonoBehaviour
    {
        [SerializeField]
        [LocalizedText]
        public string localizationId;

        protected virtual string GetLocalizationId()
        {
            return localizationId;
        }

        protected virtual void OnEnable()
        {
            using (GameEventSystem.Context(this))
            {
                GameEventSystem.Events.localizationLoaded.AddListener(UpdateText);
                GameEventSystem.Events.localizationChanged.AddListener(UpdateText);
            }
            UpdateText();
        }

        protected virtual void OnDisable()
        {
            GameEventSystem.UnregisterFromAllEvents(this);
        }

        public void UpdateText()
        {
            var text = GetComponent<TextMeshProUGUI>();
            if (text)
            {
                text.text = Localization.Localize(GetLocalizationId());
            }
        }
    }
}
