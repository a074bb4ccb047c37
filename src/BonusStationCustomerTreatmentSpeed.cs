/// <summary>
/// Clones only HeroService entries, keeping their names. It sets the clone's customer work duration
/// to the source duration times the bonus value, truncated to int: 10 × 0.75 gives 7. Other
/// services and the hero timed animation stay untouched.
/// </summary>
public class BonusStationCustomerTreatmentSpeed : BonusWithValue<float>
{
    public override void ApplyToUpgradable(IUpgradable upgradable)
    {
        base.ApplyToUpgradable(upgradable);
        Station station = upgradable as Station;

        if (!station)
            return;
        
        InstantiateStationParameters(station);

        //go through all services and scale TreatmentServices
        for (int i = station.parameters.services.Length - 1; i >= 0; i--)
        {
            var service = station.parameters.services[i] as HeroService;
            if (service)
            {
                var name = service.name;
                station.parameters.services[i] = UnityEngine.Object.Instantiate(service);
                station.parameters.services[i].name = name;
                (station.parameters.services[i] as HeroService).customerWorkAnimation.duration = (int) (service.customerWorkAnimation.duration * this.bonusValue);
            }
        }
    }
}
