/// <summary>
/// Scales every service animation on a station by the bonus value. Each service is replaced by a
/// clone that keeps the original's name. The clone's customer work and receive durations are set to
/// the source value times the bonus. For a HeroService, the hero timed animation is scaled the same
/// way. Results are truncated to int: 7 × 0.5 = 3.5 becomes 3.
/// </summary>
public class BonusStationAllTreatmentSpeed : BonusWithValue<float>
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
            var service = station.parameters.services[i];
            var heroService = service as HeroService;

            var name = service.name;
            var instantiate = UnityEngine.Object.Instantiate(service);
            station.parameters.services[i] = instantiate;

            instantiate.name = name;
            
            //Scale the animation duration
            if (heroService != null)
            {
                (instantiate as HeroService).heroTimedAnimation.duration =
                    (int) (heroService.heroTimedAnimation.duration * this.bonusValue);
            }

            instantiate.customerWorkAnimation.duration =
                (int) (service.customerWorkAnimation.duration * this.bonusValue);

            instantiate.customerReceiveAnimation.duration =
                (int) (service.customerReceiveAnimation.duration * this.bonusValue);
        }
    }
}
