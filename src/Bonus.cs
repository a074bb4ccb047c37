using UnityEngine;

[System.Serializable]
public abstract class Bonus : ScriptableObject
{
    /// <summary>
    /// Each applied bonus adds this amount to the score multiplier, with no upper limit on the
    /// total.
    /// </summary>
    [SerializeField, Range(0,1)]
    private float _addScoreMultiplier;
    [RequireBaseCall]
    public virtual void ApplyToUpgradable(IUpgradable upgradable)
    {
        ScoreSystem.Instance.AddScoreMultiplier(_addScoreMultiplier);
    }

    protected void InstantiateStationParameters(Station station) {
		if(!station.parameters) {
			throw new System.Exception("Station '"+station+"' has no StationParameters to instantiate!");
		}

		// Instantiate station because we want to modify its value (time?) ; save name first because we want to keep it
		string originalName = station.parameters.name;
		station.parameters = GameObject.Instantiate(station.parameters);
		station.parameters.name = originalName;
	}

}
