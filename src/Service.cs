using ELRENOR;
using Sirenix.OdinInspector;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// Base asset for a service given by a hero, customer or table.
/// </summary>
[Serializable]
public abstract class Service : ScriptableObject
{
    public GenerationAction GenerationAction;
    public int quickServiceTime; //also used as interval between check points for Hero or Tables
    public bool IsAutomatic = false; //Case where only the customer/hero/table reaching to the timepoint gives gain, no interaction required.
    [FormerlySerializedAs("customerTimedAnimation"), Space(6f)]
    public TimedAnimation customerWorkAnimation;
    public TimedAnimation customerReceiveAnimation;
    public CustomerConstraint requiredConstraint;
    public bool NoWorkClock = false;

    [AssetsOnly]
    public ParticleSystem FxParticles;

    [AssetsOnly]
    public List<SFX> SFXList;

    public abstract Sprite GetBalloonSprite();
    public abstract int GetMaxMoodGain();

    public abstract bool CanBeProvidedInLevel(LevelBalancing levelBalancing);

    public override string ToString()
    {
        return GetType().Name + " " + name;
    }
}
