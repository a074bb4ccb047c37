using System.Linq;
using UnityEngine;

/// <summary>
/// Helper script to play particles in all children at the same time as a button is pushed
/// </summary>
public class PlayParticlesInChildren : MonoBehaviour {
	public void PlayParticles() {
		// Includes inactive children.
		GetComponentsInChildren<ParticleSystem>(true).ToList().ForEach(p => p.Play());
	}
	
	public void StopParticles() {
		// Stops emitting but lets particles already alive finish.
		GetComponentsInChildren<ParticleSystem>(true).ToList().ForEach(p => p.Stop(true, ParticleSystemStopBehavior.StopEmitting));
	} 
}
