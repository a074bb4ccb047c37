/*
 * Serializable data holding the customer parameters and the optionals available. Each optional
 * list sits in a wrapper because Unity does not serialize a list of lists directly.
 */
using System;
using Sirenix.OdinInspector;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class CustomerOrderList
{
    public List<CustomerParameters> CustomerList = new List<CustomerParameters>();
    public List<OptionalListWrapper> AvailableOptionals = new List<OptionalListWrapper>();
}

[Serializable]
public class OptionalListWrapper
{
    /// <summary>
    /// The inspector shows the list at a fixed size: its add and remove buttons are hidden.
    /// </summary>
    [ListDrawerSettings(HideAddButton = true, HideRemoveButton = true)]
    public List<Optionals> wrappedList;

    public OptionalListWrapper(List<Optionals> optionalList)
    {
        // Keeps the given list reference as the wrapped list.
        this.wrappedList = optionalList;
    }
}
