/*
 * Runs a hidden-object objective: the player clicks among a set of pointables, and only those
 * whose array index is listed count. At shift start it waits `delay` milliseconds, activates every
 * pointable and adds click listeners. Each first click on a listed object raises
 * hiddenObjectFound, updates progress as the found fraction, and ends the objective successfully
 * when all are found. After any click the object's sprite shows for delayClose milliseconds, then
 * is hidden and swapped for the empty sprite.
 */
namespace Pause
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using ELRENOR;
    using MiveRix;

    using UnityEngine;

    public class HiddenObjectMultipleObjective : BaseObjective
    {
        public override int MaxCount
        {
            // One count per listed index.
            get { return _objectIndicesToFind.Count; }
        }

        protected override void OnEnable()
        {
            // With nothing to search or find, the object disables itself before any base setup or
            // listener.
            if ((_objectsToSearch == null) || (_objectsToSearch.Length == 0) || (_objectIndicesToFind == null) || (_objectIndicesToFind.Count == 0))
            {
                gameObject.SetActive(false);
                return;
            }

            base.OnEnable();
            GameEventSystem.Events.startOfShift.AddListener(OnStartOfShift,this);
        }

        protected override void OnDisable()
        {
            // Removes this objective's event listeners; the base OnDisable is not called here.
            GameEventSystem.UnregisterFromAllEvents(this);
        }

        void OnStartOfShift(LevelComposition levelCompo)
        {
            StartCoroutine(DelayedInitialize());
        }

        private IEnumerator DelayedInitialize()
        {
            yield return new WaitForSeconds(delay / 1000f);
            Initialize();
        }

        protected override void Initialize()
        {
            base.Initialize();
            foundCount = 0;
            _foundObjects.Clear();
            var i = _objectsToSearch.Length;
            // Walks the array from last to first, and each listener is bound to its own pointable.
            while (--i >= 0)
            {
                var pt = _objectsToSearch[i];
                pt.gameObject.SetActive(true);

                pt.OnPointerClicked.AddListener(() => OnClic(pt));
            }
        }

        public override Vector3 MessagePosition 
        {
            // Messages appear at the last object that counted as found.
            get { return lastHiddenFound.transform.position;}
        }

        /// <summary>
        /// Milliseconds a clicked object's sprite stays visible; the default 500 gives 0.5 s.
        /// </summary>
        [SerializeField]
        int delayClose = 500;

        bool _waitingForClose;

        int foundCount;

        GameObject lastHiddenFound {get;set;}

        List<Pointable> _foundObjects = new List<Pointable>();

        void OnClic(Pointable pointableObject)
        {
            // Only one click is handled at a time; the flag clears in the delayed callback.
            if (_waitingForClose)
            {
                return;
            }

            _waitingForClose = true;
            var spriteRenderer = pointableObject.GetComponent<SpriteRenderer>();

            // A click on an unlisted or already-found object still shows its sprite but changes no
            // count.
            if (!_foundObjects.Contains(pointableObject) && _objectIndicesToFind.Contains(Array.IndexOf(_objectsToSearch, pointableObject)))
            {
                foundCount++;
                _foundObjects.Add(pointableObject);
                lastHiddenFound = pointableObject.gameObject;
                
                GameEventSystem.Events.hiddenObjectFound.Invoke(this);

                var max = _objectIndicesToFind.Count;
                // Finding 2 of 5 sets progress to 0.4.
                SetProgress((float)foundCount / max);
                if (foundCount == max)
                {
                    End(true);
                }
            }

            spriteRenderer.enabled = true;
            this.DelayExec(delayClose / 1000f, delegate
            {
                _waitingForClose = false;
                spriteRenderer.enabled = false;
                spriteRenderer.sprite = _emptySprite;
            });
        }

        [SerializeField]
        private Pointable[] _objectsToSearch;

        [SerializeField]
        private List<int> _objectIndicesToFind;

        /// <summary>
        /// Milliseconds waited after shift start before the objects appear.
        /// </summary>
        [SerializeField]
        private int delay;

        [SerializeField]
        private Sprite _emptySprite;
    }
}
