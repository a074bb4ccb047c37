/*
 * Holds the hero's item slots and keeps them in step with game events. Each Slot is Empty,
 * Reserved (a pending product or compound recipe shown as a preview) or Full. Reserve only takes
 * empty slots, and Fill only takes an empty slot or one reserved for the same product. Once
 * RegisterEvents has run, loot fills the first fitting slot within size, and consumption and
 * removal events empty slots. A full inventory or a hero mistake clears pending reservations of
 * the product. Emptied slots are moved to the end of the list.
 */
using System.Collections.Generic;
using DG.Tweening;
using ELRENOR;
using ELRENOR.Core;
using MiveRix;
using UnityEngine;

public class Inventory
  {
    /// <summary>
    /// Number of usable slots. OnLoot, IsFull, CountFullSlots and the ContainsReservationFor
    /// overloads only scan indices below it, while the list holds capacity slots.
    /// </summary>
    protected int size;

    public void RegisterEvents()
    {
      using (GameEventSystem.Context(this))
      {
        EventHolder eventHolder = GameEventSystem.Events;
        eventHolder.loot.AddListener(OnLoot);
        eventHolder.productRemovedFromInventory.AddListener(OnProductDeleted);
        eventHolder.productRemovedFromInventoryWithAnimation.AddListener(OnProductDeleted);
        eventHolder.inventoryProductConsumed.AddListener(OnProductConsumed);
        eventHolder.inventoryFull.AddListener(OnInventoryIsFull);
        eventHolder.heroMistake.AddListener(OnHeroMistake);
        eventHolder.stateParamsEnqueued.AddListener(OnStateEnqueued);
      }
    }

    /// <summary>
    /// Last batch of enqueued state parameters. ReserveSlot hands it to the next successful
    /// reservation and then clears it.
    /// </summary>
    private BaseParam[] _lastWorkParams;
    private void OnStateEnqueued(BaseParam[] arg0)
    {
      _lastWorkParams = arg0;
    }

    public void UnregisterEvents()
    {
      GameEventSystem.UnregisterFromAllEvents(this);
    }

    /// <summary>
    /// Pending content of a reserved slot. inventorySlot stays null until Slot.Reserve sets it. The
    /// constructor sets the product silently, while the setter raises slotPreviewChanged.
    /// </summary>
    public abstract class SlotReservation
    {
      public Slot inventorySlot;
      public BaseParam[] BaseParams;
      protected Product _product;

      public Product product
      {
        get => _product;
        set
        {
          _product = value;
          GameEventSystem.Events.slotPreviewChanged.Invoke(inventorySlot);
        }
      }


      public SlotReservation(Product product)
      {
        _product = product;
      }

      public virtual Sprite GetPreviewSprite()
      {
        return product.sprite;
      }
    }

    public class ProductReservation:SlotReservation
    {
      public ProductReservation(Product product) : base(product)
      {
      }
    }
    /// <summary>
    /// Reservation for a multi-step recipe. Assigning a recipe also sets the product to the
    /// recipe's result, and the preview shows the current step's balloon sprite until the last
    /// step.
    /// </summary>
    public class CompoundReservation:SlotReservation
    {
      protected CompoundRecipe _compoundRecipe;
      public CompoundRecipe compoundRecipe
      {
        get => _compoundRecipe;
        set
        {
          _compoundRecipe = value;
          _product = _compoundRecipe.GetResult().product;
          GameEventSystem.Events.slotPreviewChanged.Invoke(inventorySlot);
        }
      }

      protected int _step;
      public int step
      {
        get => _step;
        set
        {
          // The deferred read takes whatever _lastWorkParams holds when it runs. That is null if
          // nothing was enqueued since the last ReserveSlot.
          _step = value;
          // Solution pour recuperer les parametres enqueued par le state lors de la reservation
          Hero.Instance.DelayExec(0f,()=>BaseParams = Hero.Instance.Inventory._lastWorkParams);
          GameEventSystem.Events.slotPreviewChanged.Invoke(inventorySlot);
        }
      }

      public CompoundReservation(CompoundRecipe compoundRecipe) : base(compoundRecipe.GetResult().product)
      {
        _compoundRecipe = compoundRecipe;
        _step = 0;
      }

      public override Sprite GetPreviewSprite()
      {
        if (compoundRecipe.IsLastStep(step))
        {
          return base.GetPreviewSprite();
        }
        return compoundRecipe.GetStep(step).balloonSprite;
      }
    }

    public enum SlotState
    {
      Empty,
      Reserved,
      Full
    }

    /// <summary>
    /// One inventory cell. While Reserved, product returns the reservation's product, so callers
    /// check IsFull or IsReserved to tell a held item from a pending one.
    /// </summary>
    public class Slot
    {
      protected Product _product;
      protected SlotState _state;
      protected SlotReservation _reservation;

      public Product product
      {
        get
        {
          if (IsEmpty()) return null;
          else if (IsReserved()) return _reservation.product;
          else return _product;
        }
      }

      public SlotState state
      {
        get => _state;
      }

      public SlotReservation SlotReservation
      {
        get => _reservation;
      }

      public Slot()
      {
        Clear();
      }

      /// <summary>
      /// Resets the slot and raises one of two removal events. Inventory listens to both and moves
      /// this slot to the end of its list.
      /// </summary>
      public void Empty(bool animate = false)
      {
        Clear();
        if (animate)
        {
          GameEventSystem.Events.productRemovedFromInventoryWithAnimation.Invoke(this);
        }
        else
        {
          GameEventSystem.Events.productRemovedFromInventory.Invoke(this);
        }
      }

      /// <summary>
      /// Resets without any event; the constructor uses it so that new slots announce nothing.
      /// </summary>
      private void Clear()
      {
        _product = null;
        _reservation = null;
        _state = SlotState.Empty;
      }

      /// <summary>
      /// Fails on null or on any non-empty slot, so a reserved slot cannot be re-reserved. On
      /// success the reservation learns its slot before slotReservedInInventory fires.
      /// </summary>
      public bool Reserve(SlotReservation reservation)
      {
        if (reservation == null) return false;
        if (!IsEmpty()) return false;

        _reservation = reservation;
        _reservation.inventorySlot = this;
        _state = SlotState.Reserved;
        GameEventSystem.Events.slotReservedInInventory.Invoke(this);
        return true;
      }

      /// <summary>
      /// Takes a product into an empty slot, or into a reserved slot only when it matches the
      /// reserved product. For example, a slot reserved for X refuses Y, but takes X and drops the
      /// reservation.
      /// </summary>
      public bool Fill(Product product)
      {
        if (!product) return false;

        if (IsFull()) return false;
        if (IsReserved() && product != this.product) return false;

        _product = product;
        _reservation = null;
        _state = SlotState.Full;
        GameEventSystem.Events.productAddedToInventory.Invoke(this);
        return true;
      }

      public Sprite GetPreviewSprite()
      {
        switch (state)
        {
          case SlotState.Empty:
            return null;
          case SlotState.Reserved:
            return _reservation.GetPreviewSprite();
          case SlotState.Full:
            return product.sprite;
          default:
            return null;
        }
      }

      public bool IsEmpty()
      {
        return state == SlotState.Empty;
      }
      public bool IsReserved()
      {
        return state == SlotState.Reserved;
      }
      public bool IsFull()
      {
        return state == SlotState.Full;
      }
    }

    protected List<Slot> inventorySlots = new List<Slot>();

    /// <summary>
    /// The constructor always creates this many slots, even when size is smaller. Slots past size
    /// exist, but several scans skip them.
    /// </summary>
    protected int capacity = 20;

    /// <summary>
    /// size is expected not to exceed capacity, because several loops index up to size.
    /// </summary>
    public Inventory(int size)
    {
      this.size = size;
      inventorySlots.Clear();
      for (int i = 0; i < capacity; i++)
      {
        inventorySlots.Add(new Slot());
      }

      GameEventSystem.Events.inventoryCreated.Invoke(this);
    }

    /// <summary>
    /// Returns the live list, not a copy; its order changes as slots are emptied.
    /// </summary>
    public List<Slot> GetAllSlots()
    {
      return inventorySlots;
    }

    private void OnLoot(LootObject theLoot)
    {
      if (theLoot == null)
      {
        Debug.LogError("Trying to add null LootObject to Inventory.");
        return;
      }

      // We look for the first free slot.
      for (int i = 0; i < size; i++)
      {
        // Fill skips full slots and slots reserved for another product. Loot therefore lands in
        // whichever comes first: its own reservation or an empty slot.
        if (inventorySlots[i].Fill(theLoot.product))
        {
          GameEventSystem.Events.lootToInventory.Invoke(new LootAndInventorySlot(){loot = theLoot, slot = inventorySlots[i]});
          return;
        }
      }

      // With no fitting slot within size, inventoryFull fires. This class handles that event by
      // clearing reservations of the product.
      GameEventSystem.Events.inventoryFull.Invoke(theLoot.product);
    }

    protected void OnInventoryIsFull(Product product)
    {
      ClearNextReservationsOfProduct(product);
    }

    /// <summary>
    /// Only an item button whose result is a LootObject leads to clearing; an ingredient button the
    /// hero cannot work on is ignored.
    /// </summary>
    private void OnHeroMistake(GameButton button)
    {

      if(!button) return;

      ItemButtonWithResult itemButtonWithResult = button as ItemButtonWithResult;
      if(button is IngredientButton && !button.CanHeroWorkOnButton(Hero.Instance)) return;
      if(!itemButtonWithResult) return;

      LootObject lootObject = itemButtonWithResult.result as LootObject;
      if(lootObject == null) return;

      ClearNextReservationsOfProduct(lootObject.product);
    }

    /// <summary>
    /// Empties the first run of consecutive slots reserved for the product, stopping at the first
    /// slot that differs. With events registered, reserved X, reserved X, full Y, reserved X clears
    /// the first two only.
    /// </summary>
    protected void ClearNextReservationsOfProduct(Product product)
    {
      if (!product) return;

      // Defaults to Count, so the clearing loop does nothing when no reservation is found.
      var firstReservationIndex = inventorySlots.Count;
      // Find first slot containing reservation of Product:
      for (int i = 0; i < inventorySlots.Count; i++)
      {
        if (inventorySlots[i].IsReserved() && inventorySlots[i].product == product)
        {
          firstReservationIndex = i;
          break;
        }
      }

      for (int i = firstReservationIndex; i < inventorySlots.Count; i++)
      {
        if (!inventorySlots[i].IsReserved() || inventorySlots[i].product != product)
        {
          break;
        }
        inventorySlots[i].Empty();
        // Empty can move the slot to the end of the list, so the next slot may now sit at index i.
        i--;
      }
    }

    /// <summary>
    /// Moving the slot to the end shifts every later slot down by one index.
    /// </summary>
    private void OnProductDeleted(Slot slot)
    {
      inventorySlots.Remove(slot);
      inventorySlots.Add(slot);
    }

    /// <summary>
    /// Replaces reserved slots whose reservation has no product with fresh empty slots, in place
    /// and without events.
    /// </summary>
    public void CleanInventory()
    {
      for (int i = 0; i < inventorySlots.Count; i++)
      {
        if (inventorySlots[i].IsReserved() && !inventorySlots[i].product)
        {
          inventorySlots[i] = new Slot();
        }
      }
    }

    /// <summary>
    /// Empties only the first full slot holding the product; reservations of the same product are
    /// left alone.
    /// </summary>
    private void OnProductConsumed(Product product)
    {
      if(!product) return;

      for (int i = 0; i < inventorySlots.Count; i++)
      {
        if (inventorySlots[i].IsFull() && inventorySlots[i].product == product)
        {
          inventorySlots[i].Empty();
          return;
        }
      }

      Debug.LogError("Trying to delete a product that is not present in the Inventory (" + product + ").");
    }

    public Slot GetSlotAt(int index)
    {
      return inventorySlots[index];
    }

    public int GetSize()
    {
      return size;
    }
    public int GetCapacity()
    {
      return capacity;
    }

    /// <summary>
    /// Matches reserved slots too, because Slot.product reports a reservation's product, and it
    /// scans the whole list. ContainsProduct only counts full slots.
    /// </summary>
    public bool Contains(Product product)
    {
      if(!product) return false;

      for (int i = 0; i < inventorySlots.Count; i++)
      {
        if (inventorySlots[i].product == product)
        {
          return true;
        }
      }

      return false;
    }
    public bool ContainsProduct(Product product)
    {
      if(!product) return false;

      for (int i = 0; i < inventorySlots.Count; i++)
      {
        if (inventorySlots[i].IsFull() && inventorySlots[i].product == product)
        {
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Only the first size slots are checked.
    /// </summary>
    public bool ContainsReservationFor(Product product)
    {
      if (!product) return false;

      for (int i = 0; i < size; i++)
      {
        if (inventorySlots[i].IsReserved() && inventorySlots[i].product == product)
        {
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// True if any slot within size is reserved for any listed product; an empty list gives false.
    /// </summary>
    public bool ContainsReservationFor(List<Product> products)
    {
      if (products == null) return false;

      for (int i = 0; i < size; i++)
      {
        if (inventorySlots[i].IsReserved())
        {
          foreach (var prod in products)
          {
            if (inventorySlots[i].product == prod)
            {
              return true;
            }
          }
        }
      }

      return false;
    }

    /// <summary>
    /// Takes the first empty slot in the whole list, not just within size, and hands it the last
    /// enqueued params. Returns null when no slot is empty or the reservation is null.
    /// </summary>
    public Slot ReserveSlot(SlotReservation reservation)
    {
      for (int i = 0; i < inventorySlots.Count; i++)
      {
        if (inventorySlots[i].Reserve(reservation))
        {
          reservation.BaseParams = _lastWorkParams;
          _lastWorkParams = null;
          return inventorySlots[i];
        }
      }

      return null;
    }

    /// <summary>
    /// Reserved slots count as taken, so this is true once no slot within size is empty.
    /// </summary>
    public bool IsFull()
    {
      for (int i = 0; i < size; i++)
      {
        if (inventorySlots[i].IsEmpty())
        {
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// Compares with index size - 1, the last usable slot, not the last slot in the list.
    /// </summary>
    public bool IsLastSlot(Slot slot)
    {
      return inventorySlots[size - 1] == slot;
    }

    public int CountFullSlots()
    {
      int result = 0;
      for (int i = 0; i < size; i++)
      {
        if (inventorySlots[i].IsFull())
        {
          result++;
        }
      }

      return result;
    }

    [CheatFunction(CheatCategory.InGame, true)]
    public static void CheatCancelAllReservations()
    {
      Hero.Instance.Inventory.CancelAllReservations();
    }

    /// <summary>
    /// Walks backwards. An emptied slot is moved to the end, which leaves the indices still to be
    /// visited unchanged.
    /// </summary>
    public void CancelAllReservations()
    {
      if(inventorySlots == null) return;
      var index = inventorySlots.Count;
      while (--index >= 0)
      {
        var iSlot = inventorySlots[index];
        if (iSlot.IsReserved())
        {
          iSlot.Empty();
        }
      }
    }

    public int NumberOfReservations()
    {
      var result = 0;
      foreach (var iSlot in inventorySlots)
      {
        if (iSlot.IsReserved())
        {
          result++;
        }
      }

      return result;
    }

  }
