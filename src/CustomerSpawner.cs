/*
 * Spawns customers and tracks the ones still active. A spawn request picks a random spawn anchor;
 * InstantiateCustomer then draws a CustomerData from a pool refilled from customers when it
 * empties, so each entry is used once per round. The last entry drawn is kept out of the next
 * round's start when another entry exists. CustomerData instantiates its prefab, adds the customer
 * component, applies parameters and takes an outfit from its own refilling pool. Customers join
 * activeCustomers on spawn and leave it on exit or when their mood is dead. Exit positions come
 * from FarthestNavmeshPoint over the exit anchors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ELRENOR;
using ELRENOR.Core;
using Sirenix.OdinInspector;
using MiveRix;
using UnityEngine;
using UnityEngine.Serialization;
using Debug = UnityEngine.Debug;

[Serializable]
public class CustomerOutfit
{
    public Material headMaterial;
    public Material bodyMaterial;
}

[Serializable]
public class CustomerData
{
    public GameObject prefab;
    public CustomerOutfit[] outfits;
    
    /// <summary>
    /// Outfits not used yet in this round, refilled from outfits when empty; with three outfits,
    /// each is worn once before any repeats.
    /// </summary>
    readonly List<CustomerOutfit> outfitsPool = new List<CustomerOutfit>();
    /// <summary>
    /// Returns null without spawning if prefab is unset. The instance is placed at the spawn
    /// anchor, or at the origin when no anchor is given.
    /// </summary>
    public T SpawnCustomer<T>(CustomerParameters customerParameters, AnchorPoint spawnPoint)
        where T : Customer
    {
        if (!prefab)
        {
            Debug.LogError("Customer prefab has not been assigned in CustomerData");
            return null;
        }
       
        if (outfitsPool.Count < 1)
        {
            outfitsPool.AddRange(outfits);
        }
        
        var go = UnityEngine.Object.Instantiate(prefab, 
            spawnPoint != null ? spawnPoint.WorldPosition : Vector3.zero, 
            Quaternion.identity);

        T customer = go.AddComponent<T>();
        customer.LinkParameters();

        // Example: type Customer, time 12 and a body type named Tall give the name "Customer 12
        // Tall".
        string newName = typeof(T).Name;
        if (customerParameters != null)
        {
            newName += " " + customerParameters.time;
            customer.SetParameters(customerParameters);
        }

        go.name = newName + " " + customer.Character.BodyType.name;

        // Guards an empty outfits array, where the refill above adds nothing.
        if (outfitsPool.Any())
        {
            int index = UnityEngine.Random.Range(0, outfitsPool.Count);
            customer.ChangeOutfit(outfitsPool[index]);
            outfitsPool.RemoveAt(index);
        }

        return customer;
    }
}

public class CustomerSpawner : ELRENOR.Singleton<CustomerSpawner>
{
    [SerializeField] private CustomerData[] customers;

    [Space(6)]
    [SerializeField,AnchorRef(iconName = "GreenArrow", minCount = 1, mustBeOnNavmesh = true)] public AnchorReference spawnPoints;
    [SerializeField,AnchorRef(iconName = "RedArrow", minCount = 1, mustBeOnNavmesh = true)] public AnchorReference exitPoints;
    [SerializeField, AnchorRef(iconName = "AngryArrow", mustBeOnNavmesh = true)] public AnchorReference angryExitPoints;

    [SerializeField]
    private CustomerConstraint locationConstraints;

    /// <summary>
    /// Remembered so the next pool refill can leave it out.
    /// </summary>
    private CustomerData lastSpawnedCustomer;

    /// <summary>
    /// Entries not drawn yet in the current round.
    /// </summary>
    private readonly List<CustomerData> customersPool = new List<CustomerData>();
    
    /// <summary>
    /// Copied from presentSpecialDigFindCustomers on each level load and null before that;
    /// GetPresentSpecialDigFindCustomer and the tutorial limit read it without a null check.
    /// </summary>
    private List<CustomerData> _presentSpecialCustomers;
    [SerializeField, HideIf("IsPastLevel")] private CustomerData[] presentSpecialDigFindCustomers;

    [HideInInspector] public List<Customer> activeCustomers = new List<Customer>();


    /// <summary>
    /// Clears activeCustomers each time the spawner is enabled, then registers for the spawn, exit,
    /// mood and level events.
    /// </summary>
    void OnEnable()
    {
        activeCustomers.Clear();
        
        using (GameEventSystem.RegisteringContext e = GameEventSystem.Context(this))
        {
            EventHolder events = e;
            events.spawnCustomer.AddListener(OnSpawnCustomer);
            events.customerExit.AddListener(OnCustomerExit);
            events.moodDecreased.AddListener(OnMoodDecreased);
            events.levelLoaded.AddListener(OnLevelLoaded);
        }
    }

    private void OnLevelLoaded(LevelComposition arg0)
    {
        if (presentSpecialDigFindCustomers != null)
            _presentSpecialCustomers = new List<CustomerData>(presentSpecialDigFindCustomers);
    }

    /// <summary>
    /// Each call removes the entry it returns, so each special customer is handed out at most once
    /// per level load.
    /// </summary>
    public CustomerData GetPresentSpecialDigFindCustomer()
    {
        if (_presentSpecialCustomers.Count > 0)
            return _presentSpecialCustomers.RemoveRandomElement();
        
        Debug.LogError("Not enough 'presentSpecialDigFindCustomers'!");
        return null;
    }

    bool IsPastLevel()
    {
        return Location.GetCurrentLocation().timePeriod == LevelTimePeriod.Past;
    }

    public void TutorialForceCustomers(CustomerData[] forceCustomers)
    {
        customers = forceCustomers;
    }

    /// <summary>
    /// Keeps only the entry at index 0.
    /// </summary>
    public void TutorialLimitPresentSpecialCustomersToOne()
    {
        while (_presentSpecialCustomers.Count > 1)
        {
            _presentSpecialCustomers.RemoveAt(1);
        }
    }

    public static Vector3 GetFarthestExitPoint(CharacterBehaviour character, bool isAngry)
    {
        return Instance.GetFarthestExitPointNonStatic(character, isAngry);
    }

    /// <summary>
    /// Angry customers use angryExitPoints when that list has entries, and the regular exits
    /// otherwise.
    /// </summary>
    Vector3 GetFarthestExitPointNonStatic(CharacterBehaviour character, bool isAngry)
    {
        if (exitPoints.Length == 0)
        {
            Debug.LogError("You must have at least 1 exit point on Customer Spawner");
            return Vector3.zero;
        }

        return (isAngry && angryExitPoints != null && angryExitPoints.Length > 0 ? angryExitPoints : exitPoints)
            .FarthestNavmeshPoint(character).WorldPosition;
    }

    /// <summary>
    /// Customers whose mood is dead stop counting as active even before they exit.
    /// </summary>
    void OnMoodDecreased(Customer customer)
    {
        if (customer.mood.IsDead())
        {
            activeCustomers.Remove(customer);
        }
    }

    protected void OnDisable()
    {
        GameEventSystem.UnregisterFromAllEvents(this);
    }

    /// <summary>
    /// Uses Unity's object truth test, so a destroyed or null customer is skipped.
    /// </summary>
    protected void OnCustomerExit(Customer customer)
    {
        if (customer)
        {
            activeCustomers.Remove(customer);
        }
    }

    /// <summary>
    /// Each missing item is only logged; the spawner keeps running.
    /// </summary>
    public override void SanityCheck()
    {
        if (spawnPoints.Length <= 0)
        {
            Debug.LogError(name + ": No Spawn point.");
        }

        if (exitPoints.Length <= 0)
        {
            Debug.LogError(name + ": No Exit point");
        }

        if (customers == null || customers.Length < 1)
        {
            Debug.LogError(name + ": No customer prefabs.");
        }
    }

    /// <summary>
    /// Draws a random spawn anchor and customer, runs OnSpawn, plays the spawn sound, records the
    /// customer as active and raises customerSpawned.
    /// </summary>
    void OnSpawnCustomer(CustomerParameters customerParameters)
    {
        AnchorPoint spawn = GetRandomSpawnPoint();
        Customer go = InstantiateCustomer<Customer>(spawn, customerParameters);

        go.OnSpawn();
        
        SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<GameParameters>.Instance.customerSpawnSFX, 
            ScriptableObjectSingleton<GameParameters>.Instance.customerAMG);

        activeCustomers.Add(go);
        
        GameEventSystem.Events.customerSpawned.Invoke(go);
    }

    public T InstantiateCustomer<T>(AnchorPoint spawnPoint = null, CustomerParameters customerParameters = null)
        where T : Customer
    {
        // An empty customers array throws here rather than spawning nothing.
        if (customers.Length < 1)
        {
            throw new Exception("Setup error, Customer Spawner set up with zero customers");
        }
     
        // One AddRange fills the pool, because customers is known to be non-empty. The last
        // spawned entry is removed only if something else remains: with A and B where B came last,
        // the round holds only A; with a single entry, it stays.
        while (customersPool.Count < 1)
        {
            customersPool.AddRange(customers);
            //Avoid spawning the last spawned customer again right away.
            if (lastSpawnedCustomer != null && customersPool.Count > 1)
            {
                customersPool.Remove(lastSpawnedCustomer);
            }
        }
        
        int index = UnityEngine.Random.Range(0, customersPool.Count);

        T customer = customersPool[index].SpawnCustomer<T>(customerParameters, spawnPoint);
        // Read from the same index before RemoveAt shifts the list.
        lastSpawnedCustomer = customersPool[index];
        customersPool.RemoveAt(index);
        
        return customer;
    }

    public AnchorPoint GetRandomSpawnPoint()
    {
        if (spawnPoints.Length == 0)
        {
            Debug.LogError("You must have at least 1 spawn point on Customer Spawner");
            return null;
        }

        // The integer Range excludes its upper bound, so the index stays within spawnPoints.
        int index = UnityEngine.Random.Range(0, spawnPoints.Length);
        return spawnPoints[index];
    }

    public CustomerData GetRandomCustomerData()
    {
        return customers.GetElementAtRandomIndex();
    }

    public CustomerConstraint GetLocationConstraints()
    {
        return locationConstraints;
    }
}
