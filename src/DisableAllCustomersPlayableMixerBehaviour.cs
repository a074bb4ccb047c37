/*
 * Calls Customer.DisableAllCustomers the first time any clip on the track has weight above zero.
 * _triggered lives on the mixer, so this happens once per mixer instance, and later clips on the
 * same track do nothing.
 */
using UnityEngine;
using UnityEngine.Playables;

public class DisableAllCustomersPlayableMixerBehaviour : PlayableBehaviour
{
    private bool _triggered;
    
	public override void ProcessFrame(Playable playable, FrameData info, object playerData)
	{
		int inputs = playable.GetInputCount();

		for (int i = 0; i < inputs; i++)
		{
			float inputWeight = playable.GetInputWeight(i);
			ScriptPlayable<DisableAllCustomersPlayableBehaviour> inputPlayable = (ScriptPlayable<DisableAllCustomersPlayableBehaviour>)playable.GetInput(i);
			DisableAllCustomersPlayableBehaviour input = inputPlayable.GetBehaviour();
			
			// Use the above variables to process each frame of this playable.
			if (inputWeight > 0f && !_triggered)
			{
                Customer.DisableAllCustomers();
                _triggered = true;
			}
		}
	}
}
