/*
 * Scales either the customer work duration or the hero work duration of the services on one
 * Station target, as chosen by treatmentDuration. Each non-null service in the array is replaced
 * by an Object.Instantiate copy that keeps the original name. The new value is computed from the
 * original's duration and written only to the copy. Targets that are not a Station get only the
 * base bonus step.
 */
using UnityEngine;

public class BonusTreatmentSpeed : BonusWithValue<float>
{
    public enum TreatmentSpeedType
    {
        customerWorkDuration,
        heroWorkDuration
    }

    public TreatmentSpeedType treatmentDuration;

    public override void ApplyToUpgradable(IUpgradable upgradable)
    {
        base.ApplyToUpgradable(upgradable);
        Station station = upgradable as Station;
        if (!station)
        {
            return;
        }
        InstantiateStationParameters(station);
        for (int serviceIndex = station.parameters.services.Length - 1; serviceIndex >= 0; serviceIndex--)
        {
            Service service = station.parameters.services[serviceIndex];
            if ((bool)service)
            {
                station.parameters.services[serviceIndex] = Object.Instantiate(service);
                station.parameters.services[serviceIndex].name = service.name;
                if (treatmentDuration == TreatmentSpeedType.customerWorkDuration)
                {
                    station.parameters.services[serviceIndex].customerWorkAnimation.duration = (int)((float)service.customerWorkAnimation.duration * bonusValue);
                }
                else if (treatmentDuration == TreatmentSpeedType.heroWorkDuration)
                {
                    // In heroWorkDuration mode only HeroService entries change; other services are
                    // still copied but keep their durations.
                    HeroService heroService = station.parameters.services[serviceIndex] as HeroService;
                    if (heroService != null)
                    {
                        heroService.heroTimedAnimation.duration = (int)((float)(service as HeroService).heroTimedAnimation.duration * bonusValue);
                    }
                }
            }
        }
    }
}
