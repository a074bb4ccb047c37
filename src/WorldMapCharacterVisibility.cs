/*
 * Shows a world-map character as locked or unlocked from the stars saved for its LevelBalancing.
 * Each time the object is enabled, Setup reads the saved result and, if any star was reached,
 * switches to the unlocked object and fires "unlocked". The firstResultPlayed listener is
 * registered in Awake and removed in OnDestroy. When a played result matches this balancing, it
 * reveals the unlocked object and fires the "unlock" animation.
 */
using UnityEngine;
using ELRENOR;
using UnityEngine.Events;
using UnityEngine.Timeline;

internal class WorldMapCharacterVisibility : ELRENORMono
{
   [SerializeField] LevelBalancing balancing;
   [SerializeField] GameObject     lockedObject;
   [SerializeField] GameObject     unlockedObject;
   [SerializeField] Animator       animator;
   
   void Awake()
   {
      using (GameEventSystem.RegisteringContext context = GameEventSystem.Context(this))
      {
          EventHolder events = context;
          events.firstResultPlayed.AddListener(OnFirstResultPlayed);
      }
   }

   void OnEnable()
   {
      Setup();
   }

   private void Setup()
   {
      ScoreSystem.LevelResult result = ScoreSystem.GetLevelResult(balancing);
      int stars = 0;
      // No saved result counts as zero stars.
      if (result != null)
      {
         stars = result.starsPreviouslyReached;
      }

      // With zero stars nothing is changed, so the objects keep the state they were set to in the
      // scene.
      if (stars > 0)
      {
         lockedObject.SetActive(false);
         unlockedObject.SetActive(true);
         animator.SetTrigger("unlocked");
      }

   }

   void OnDestroy()
   {
       GameEventSystem.UnregisterFromAllEvents(this);
   }

   void OnFirstResultPlayed(WorldMapDayButton_UI firstResult)
   {
      // Only the event whose button uses this same balancing asset reacts.
      if (firstResult.balancing == this.balancing)
      {
         unlockedObject.SetActive(true);
         animator.SetTrigger("unlock");
      }
   }
}
