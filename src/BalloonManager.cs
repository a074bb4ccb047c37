using ELRENOR;
using UnityEngine;

/// <summary>
/// Creates every balloon (station, service, dialog, objective, generator) on its own world canvas
/// under this object, and clears them all.
/// </summary>
public class BalloonManager : Singleton<BalloonManager>
{
    [SerializeField] private BalloonParameters parameters;

    public BalloonParameters Parameters => parameters;

    public StationBalloon CreateStationBalloon(Vector3 position, StationParameters station)
    {
        StationBalloon balloon = Create(parameters.stationBalloonPrefab, position, true);
        balloon.InitWithStationParameters(station);
        return balloon;
    }

    public ServiceBalloon CreateServiceBalloon(Vector3 position, Service service, ServiceBalloon prefab = null)
    {
        ServiceBalloon balloon = Create(prefab ? prefab : parameters.serviceBalloonPrefab, position, true);
        balloon.InitWithService(service);
        // Listeners get the balloon's canvas object, not the balloon.
        GameEventSystem.Events.onServiceBalloonCreated.Invoke(balloon.parentCanvas.gameObject);
        return balloon;
    }

    public DialogBalloon CreateDialogBalloon(Vector3 position, BalloonParameters.BalloonPointer pointer, string textValue, DialogBalloon prefab = null)
    {
        // Dialog balloons are not hidden in stories; without a given prefab the first Normal
        // dialog prefab is used.
        DialogBalloon balloon = Create(prefab ? prefab : parameters.GetDialogPrefab(DialogBalloon.eTypeOfDialog.Normal), position, false);
        balloon.InitDialog(pointer, textValue);
        return balloon;
    }

    public ObjectiveBallon CreateObjectiveBalloon(Vector3 position, BaseObjective objective)
    {
        ObjectiveBallon balloon = Create(parameters.objectiveBalloonPrefab, position, true);
        balloon.InitWithObjective(objective);
        return balloon;
    }

    public GeneratorBalloon CreateGeneratorBalloon(Vector3 position, Product product, Generator generator)
    {
        GeneratorBalloon balloon = Create(parameters.generatorBalloonPrefab, position, true);
        balloon.InitWithProduct(product, generator);
        return balloon;
    }

    // Destroys every balloon now, with its canvas, without playing the close animation.
    public static void ClearAllBalloons()
    {
        // FindObjectsOfType returns only active balloons; inactive ones are left.
        foreach (Balloon balloon in FindObjectsOfType<Balloon>())
        {
            balloon.DestroyBalloonAndCanvas();
        }
    }

    private T Create<T>(T prefab, Vector3 position, bool hideInStories) where T : Balloon
    {
        if (!prefab)
        {
            Debug.LogError("BalloonManager: no prefab for " + typeof(T).Name);
            return null;
        }
        // Every balloon gets its own canvas at the given position.
        Canvas canvas = PlaneProjHelper.AddBalloonCanvas(position, hideInStories);
        T balloon = Instantiate(prefab, canvas.transform);
        // Stored so the balloon can later destroy its canvas with itself.
        balloon.parentCanvas = canvas;
        return balloon;
    }
}
