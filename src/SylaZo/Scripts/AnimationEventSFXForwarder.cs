/*
 * Plays a sound effect when an animation event calls PlaySFX. An SFX asset attached to the event
 * wins outright; otherwise the event's integer picks an entry from the SFX list of the service on
 * the current order of whoever occupies the parent character's current station.
 */
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace SylaZo.Scripts
{
	public class AnimationEventSFXForwarder : MonoBehaviour
	{
		/// <summary> Defines for which character this animation event forwarder sends SFX.How to PlaySFX based on animation event intParameter.</summary>
		private CharacterBehaviour _char;

		private void Awake()
		{
			_char = GetComponentInParent<CharacterBehaviour>();
		}

		public void PlaySFX(AnimationEvent animationEvent)
		{
			if (animationEvent == null)
			{
				return;
			}

			// A negative index becomes 0, so an intParameter of -3 plays the first list entry.
			var sfxEventId = animationEvent.intParameter >= 0 ? animationEvent.intParameter : 0;

			if (animationEvent.objectReferenceParameter != null && animationEvent.objectReferenceParameter is ELRENOR.SFX sfx)
			{
				ELRENOR.SFXSingletonPlayer.StaticPlay(sfx, ELRENOR.ScriptableObjectSingleton<GameParameters>.Instance.customerAMG);
				return;
			}

			if (!_char.currentStation) return;
			Service service = _char.currentStation.GetOccupant()?.currentOrder?.service;
			if (service == null || service.SFXList == null || sfxEventId >= service.SFXList.Count || sfxEventId < 0) return;

			ELRENOR.SFXSingletonPlayer.StaticPlay(service.SFXList[sfxEventId], ELRENOR.ScriptableObjectSingleton<GameParameters>.Instance.customerAMG);
		}
	}
	
}
