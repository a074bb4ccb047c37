/*
 * Holds a station's service list, balloon sprite, customer mood timings and ordering options as a
 * shared asset. Two instances compare equal with == and != when their names match, which lets
 * Station's upgrade copies match the original asset. The inspector field
 * CopyOverwriteFromRectTransform copies a RectTransform's anchored position and size into
 * PositionSizeOverwrite, then clears itself.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;

public class StationParameters : ScriptableObject
{
    public Service[] services;
    public Sprite balloonSprite;
    
    public int beforeCustomerMoodDroppingDuration;
    public int customerMoodDroppingDuration;
    public bool customerIsPersistant;
    
    /// <summary>
    /// Each option is disabled in the inspector while the other is set, so at most one is chosen
    /// there.
    /// </summary>
    [DisableIf("orderByPriority")]
    public bool goToNearestStation;
    [DisableIf("goToNearestStation")]
    public bool orderByPriority;
    
    public PositionSizeOverwrite PositionSizeOverwrite;
    
    [NonSerialized, OnValueChanged("CopyFrom", false), ShowInInspector]
    public RectTransform CopyOverwriteFromRectTransform;

    private void CopyFrom(RectTransform value)
    {
        PositionSizeOverwrite = new PositionSizeOverwrite();
        PositionSizeOverwrite.Position = value.anchoredPosition;
        PositionSizeOverwrite.Size = value.sizeDelta;
        CopyOverwriteFromRectTransform = null;
    }

    [Button]
    private void CopyOverrideValues()
    {
        PositionSizeOverwrite = new PositionSizeOverwrite();
        PositionSizeOverwrite.Position = CopyOverwriteFromRectTransform.anchoredPosition;
        PositionSizeOverwrite.Size = CopyOverwriteFromRectTransform.sizeDelta;
        CopyOverwriteFromRectTransform = null;
    }


    public static bool operator == (StationParameters sp1, StationParameters sp2)
    {
        // Null equals only null; otherwise the names decide.
        if ((object)sp1 == null || (object)sp2 == null)
            return (object)sp1 == (object)sp2;
        return sp1.name == sp2.name;
    }

    public static bool operator != (StationParameters sp1, StationParameters sp2)
    {
        if ((object)sp1 == null || (object)sp2 == null)
            return (object)sp1 != (object)sp2;
        return sp1.name != sp2.name;
    }

    public int Count
    {
        get
        {
            if (services != null)
            {
                return services.Length;
            }

            return 0;
        }
    }

    public Service GetServiceByName (string serviceName)
    {
        // Scans from the end, so with duplicate names the last entry wins. Empty slots are logged
        // and skipped.
        for (int i = services.Length - 1; i >= 0; i--)
        {
            if (!services[i])
                Debug.LogError(name + " no service in list at " + i, this);
            else if (serviceName == services[i].name)
            {
                return services[i];
            }
        }

        return null;
    }

    public bool ContainsAny (List<Service> otherServices)
    {
        // A null list on either side gives false.
        if (services == null)
            return false;
        
        if (otherServices == null)
            return false;

        foreach (var service in services)
        {
            if (otherServices.Contains(service))
                return true;
        }

        return false;
    }
    
    /// <summary>
    /// Equals and GetHashCode keep the base behaviour, so collections that use Equals do not follow
    /// the name comparison of ==.
    /// </summary>
    public override int GetHashCode()
    {
        return base.GetHashCode();
    }

    public override bool Equals(object other)
    {
        return base.Equals(other);
    }
}
