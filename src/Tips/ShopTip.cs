/*
 * Instead of an arrow tip, shows an unlock popup on the shop's canvas when the shop starts and the
 * current level equals the configured one. It first hides the object named by hideThis. Then, on a
 * coroutine run by the level scheduler, it waits delay milliseconds and queues the request through
 * the base RequestOpen. The popup's close callback marks the tip seen, shows the hidden object
 * again, and lifts the pointer block a tenth of a second later.
 */
using System.Collections;
using ELRENOR;
using UnityEngine;

namespace Tips
{
    public class ShopTip : TipDefinition
    {
        [SerializeField]
        private LevelBalancing level;

        [SerializeField]
        private UnlockPopup popup;

        [LocalizedText]
        [SerializeField]
        private string title;

        [LocalizedText]
        [SerializeField]
        private string secondMessage;

        [SerializeField]
        private Sprite sprite;

        /// <summary>
        /// In milliseconds, since Open divides by 1000: a value of 1500 waits 1.5 seconds.
        /// </summary>
        [SerializeField]
        private int delay;

        [SerializeField]
        private string hideThis = "BottomBarBackground";

        /// <summary>
        /// Kept so that the popup's close callback re-enables the same object. It stays null if no
        /// active object had that name.
        /// </summary>
        private GameObject hidden;

        protected override bool InternalInit(EventHolder events)
        {
            events.startOfShop.AddListener(StartShop);
            return true;
        }

        void StartShop()
        {
            var levelScheduler = Singleton<LevelScheduler>.Instance;
            
            if (levelScheduler.CurrentLevel == level)
            {
                hidden = GameObject.Find(hideThis);
                if (hidden)
                {
                    hidden.SetActive(false);
                }
                // The coroutine runs on the scheduler because a ScriptableObject cannot start
                // coroutines itself.
                levelScheduler.StartCoroutine(Open());
            }
        }

        IEnumerator Open()
        {
            yield return new WaitForSeconds(delay / 1000f);
            // Null corners are passed because this DoOpen never reads them.
            RequestOpen(null);
        }

        protected override Tip DoOpen(Vector3[] corners)
        {
            var popup = PopupManager.PopWindow(this.popup,
                wantedCanvas: Object.FindObjectOfType<Shop>().GetComponent<Canvas>());
            PointerManager.Block((int)TakeOffPointerManager.eTakeOffBlockedBy.Tips, true);
            popup.Init(title, GetMessage(), secondMessage, false, sprite, () =>
            {
                Seen();
                if (hidden)
                {
                    hidden.SetActive(true);
                }
                Singleton<PointerManager>.Instance.DelayExec(0.1f,
                    () => PointerManager.Block((int)TakeOffPointerManager.eTakeOffBlockedBy.Tips, false));
            });
            // Returns null, so this path never sets _openPopup and callers get no Tip.
            return null;
        }
    }
}
