/*
 * Declares the payload types carried through GameEventSystem: a VFXPosition struct and a long list
 * of empty [Serializable] classes. Each class closes GameEvent<T> over one payload type so the
 * event can be declared as a concrete, non-generic field. All behaviour comes from GameEvent<T>;
 * the classes add nothing. Listeners receive the payload as their single argument, as
 * FindTheMouseGame's OnStartOfShift and OnLevelLoaded do with a LevelComposition.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using ELRENOR;

/// <summary>
/// Value type that pairs the transform an effect goes with and the particle to play; it is the
/// payload of VFXEvent.
/// </summary>
public struct VFXPosition
{
    public Transform target;
    /// <summary>
    /// The particle is named by a string; the struct does not check it.
    /// </summary>
    public string particle;
    /// <summary>
    /// Fills both fields so an event can be raised with a single expression.
    /// </summary>
    public VFXPosition(Transform t, string p)
    {
        target = t;
        particle = p;
    }
}

//----------------------------------------------------------------
//
//   Custom Event Types for strongly typed access and setup in inspector
//
//----------------------------------------------------------------

[Serializable]
public class HeroEvent : GameEvent<Hero>
{
}

/// <summary>
/// Each of these classes closes GameEvent&lt;T&gt; over one type, and fields declared with that
/// class depend on it.
/// </summary>
[Serializable]
public class RestockEvent : GameEvent<Restock>
{
}

[Serializable]
public class ItemButtonRestockEvent : GameEvent<ItemButtonRestock>
{
}

[Serializable]
public class ProductClicked : GameEvent<ProductButton>
{
}

/// <summary>
/// The payload is Inventory's nested Slot type, not the inventory; InventoryEvent below carries the
/// whole inventory.
/// </summary>
[Serializable]
public class InventorySlotEvent : GameEvent<Inventory.Slot>
{
}

[Serializable]
public class TrayItemUIEvent : GameEvent<TrayItemUI>
{
}

[Serializable]
public class InventoryEvent : GameEvent<Inventory>
{
}

[Serializable]
public class IngredientClicked : GameEvent<IngredientButton>
{
}

[Serializable]
public class RestockClicked : GameEvent<RestockButton>
{
}

[Serializable]
public class CookerClicked : GameEvent<CookerButton>
{
}

[Serializable]
public class SelfCookingItemButtonEvent : GameEvent<SelfCookingItemButton>
{
}

[Serializable]
public class LootEvent : GameEvent<LootObject>
{
}


/// <summary>
/// Carries a LootAndInventorySlot as one argument, so listeners get both parts in a single call.
/// </summary>
[Serializable]
public class LootToInventoryEvent : GameEvent<LootAndInventorySlot>
{
}

[Serializable]
public class ProductEvent : GameEvent<Product>
{
}

[Serializable]
public class CustomerEvent : GameEvent<Customer>
{
}

[Serializable]
public class CustomerTimedEvent : GameEvent<CustomerAndAnimation>
{
}

[Serializable]
public class CompoundAsemblerEvent : GameEvent<CompoundAssembler>
{
}

[Serializable]
public class CompoundStepEvent : GameEvent<CompoundRecipe.Step>
{
}

[Serializable]
public class CustomerSpawnEvent : GameEvent<CustomerParameters>
{
}

/// <summary>
/// Closed over an interface, so any implementing type can be the payload.
/// </summary>
[Serializable]
public class CharacterDestinationEvent : GameEvent<ICharacterDestination>
{
}

[Serializable]
public class StationEvent : GameEvent<Station>
{
}

//----------------------------------------------------------------
//   MINIGAMES AND GESTURES
//----------------------------------------------------------------
[Serializable]
public class MiniGameEvent : GameEvent<MiniGame>
{
}

/// <summary>
/// Uses the same payload type as MiniGameEvent; the separate class makes window events a distinct
/// field type.
/// </summary>
[Serializable]
public class MiniGameWindowEvent : GameEvent<MiniGame>
{
}

[Serializable]
public class SimpleGameEvent : GameEvent<SimpleGame>
{
}

[Serializable]
public class GestureEvent : GameEvent<BaseGesture>
{
}

//----------------------------------------------------------------
//   LEVELS
//----------------------------------------------------------------
[Serializable]
public class LevelCompositionEvent : GameEvent<LevelComposition>
{
}

/// <summary>
/// Carries only the balancing, whereas LevelCompositionEvent carries the composition whose
/// balancing field handlers read.
/// </summary>
[Serializable]
public class LevelBalancingEvent : GameEvent<LevelBalancing>
{
}

[Serializable]
public class LocationEvent : GameEvent<Location>
{
}

[Serializable]
public class GameButtonEvent : GameEvent<GameButton>
{
}

/// <summary>
/// RatingEvent's unlockedPlayed handler receives this payload type.
/// </summary>
[Serializable]
public class WorldMapDayButtonEvent : GameEvent<WorldMapDayButton_UI>
{
}

/// <summary>
/// FindTheMouseGame.Found raises mouseFound with itself, a payload of this type.
/// </summary>
[Serializable]
public class FindTheMouseGameEvent : GameEvent<FindTheMouseGame>
{
}

[Serializable]
public class ItemButtonEvent : GameEvent<ItemButton>
{
}

[Serializable]
public class ObjectiveEvent : GameEvent<BaseObjective>
{
}

[Serializable]
public class DeliveryEvent : GameEvent<Delivery>
{
}

[Serializable]
public class FeedbackMessageEvent : GameEvent<FeedbackSimpleText>
{
}

//----------------------------------------------------------------
//   VFX
//----------------------------------------------------------------
[Serializable]
public class VFXEvent : GameEvent<VFXPosition>
{
}

//----------------------------------------------------------------
//   SERVICES
//----------------------------------------------------------------
[Serializable]
public class ServiceEvent : GameEvent<Service>
{
}


//----------------------------------------------------------------
//   TROPHY ROOM
//----------------------------------------------------------------
[Serializable]
public class TrophyUnlockableEvent : GameEvent<TrophyRoomUnlockable>
{
}

//----------------------------------------------------------------
//   ACHIEVEMENT
//----------------------------------------------------------------
[Serializable]
public class AchievementEvent : GameEvent<Achievements.AchievementDefinition>
{ }

/// <summary>
/// The body is left empty like the others; only the payload type differs.
/// </summary>
[Serializable]
public class AchievementPageEvent : GameEvent<AchievementPage>
{

}

//----------------------------------------------------------------
//   Upgrade
//----------------------------------------------------------------
[Serializable]
public class UpgradableEvent : GameEvent<IUpgradable>
{ }

//----------------------------------------------------------------
//   QualityEvent
//----------------------------------------------------------------
[Serializable]
public class QualityEvent : GameEvent<PerformanceManager.Quality>
{ }
//----------------------------------------------------------------
//   Tips
//----------------------------------------------------------------
[Serializable]
public class TipEvent : GameEvent<Tips.TipDefinition>
{ }

/// <summary>
/// Closed over a type from the ghsdk namespace, which RatingEvent also imports.
/// </summary>
[Serializable]
public class InAppEvent : GameEvent<ghsdk.InAppPurchaseEvent>
{ }
