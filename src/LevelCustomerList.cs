/*
 * Scene component that supplies a level's customer order. Past levels use the serialized
 * _customerList. Present-day levels choose one CustomerOrderList in PickCustomerList, and until
 * that runs customerList returns null for them. The chosen index is saved in PlayerData under the
 * level's name and passed back on the next pick, and each pick also registers currency optionals
 * with ScoreSystem.
 */
using System;
using System.Collections.Generic;
using ELRENOR;
using Sirenix.OdinInspector;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityEngine.Serialization;
using MiveRix;

public class LevelCustomerList : ELRENORMono
{
    [SerializeField]
    [FormerlySerializedAs("customerList")]
    [ShowIf("IsPastLevel")]
    private List<CustomerParameters> _customerList;
    
    [SerializeField]
    public CustomerConstraint balancingConstraint;

    [SerializeField]
    private List<CustomerOrderList> _presentDayCustomerLists;
    
    private CustomerOrderList _pickedPresentCustomerList;

    /// <summary>
    /// Static override: when it is zero or more, that list index is used instead of a random pick;
    /// -1 turns it off.
    /// </summary>
    public static int TutorialForceCustomerListIndex = -1;
    
    public int DebugSpecificCustomerListIndex = -1;

    public List<CustomerParameters> customerList
    {
        get
        {
            if (IsPastLevel())
            {
                return _customerList;
            }

            return PresentCustomerList;
        }

        set
        {
            _customerList = value;
        }
    }

    public bool IsPastLevel()
    {
        // Returns false when there is no scheduler or current level, so the component then behaves
        // as a present-day list.
        return LevelScheduler.Instance != null && LevelScheduler.Instance.CurrentLevel != null && LevelScheduler.Instance.CurrentLevel.location.timePeriod == LevelTimePeriod.Past;
    }

    public List<CustomerOrderList> PresentDayCustomerLists
    {
        get
        {
            return _presentDayCustomerLists;
        }

        set
        {
            _presentDayCustomerLists = value;
        }
    }

    private void OnEnable()
    {
        // Gives a present-day level at least one option by wrapping the serialized list, so
        // PickCustomerList has something to pick.
        if (!IsPastLevel() && PresentDayCustomerLists.Count == 0)
        {
            PresentDayCustomerLists.Add(new CustomerOrderList {CustomerList = _customerList});
        }
    }

    public void PickCustomerList(LevelBalancing levelBalancing)
    {
        if (IsPastLevel())
        {
            return;
        }
        
        if (TutorialForceCustomerListIndex >= 0)
        {
            _pickedPresentCustomerList = _presentDayCustomerLists[TutorialForceCustomerListIndex];

            ELRENOR.PlayerData.SaveInt(levelBalancing.name + "_lastCustomerListIndex", TutorialForceCustomerListIndex);
            Debug.Log($"Picking present customer list, <b>tutorial</b> index {TutorialForceCustomerListIndex}");
        }
        else
        {
            var lastIndex = ELRENOR.PlayerData.LoadInt(levelBalancing.name + "_lastCustomerListIndex", -1);
            // The previously saved index, or -1 when there is none, is passed to GetRandomElement,
            // and the index actually chosen is saved under the same key for the next pick.
            _pickedPresentCustomerList = _presentDayCustomerLists.GetRandomElement(out var index, lastIndex);
            ELRENOR.PlayerData.SaveInt(levelBalancing.name + "_lastCustomerListIndex", index);
            Debug.Log($"Picking present customer list, <b>normal</b> index {index}");
        }

        PrepareCurrencyFindList();
    }

    private List<CustomerParameters> PresentCustomerList
    {
        get { return _pickedPresentCustomerList?.CustomerList; }
    }

    private void PrepareCurrencyFindList()
    {
        if (IsPastLevel())
        {
            return;
        }
        // Takes one random entry of the picked list's AvailableOptionals, then flags each optional
        // in it as a currency optional and adds it to ScoreSystem; nothing is added when no entry
        // comes back.
        var availableOptionals = _pickedPresentCustomerList.AvailableOptionals.GetRandomElement()?.wrappedList;

        if (availableOptionals != null)
        {
            foreach (var optionals in availableOptionals)
            {
                optionals.IsCurrencyOptional = true;
                ScoreSystem.Instance.AvailableCurrencyOptionals.Add(optionals);
            }
        }
    }
    
    
}
