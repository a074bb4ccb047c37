/*
 * Button whose work restocks other item buttons. It never has stock itself and registers as its
 * restock's parent, and the hero may only work on it while some target needs restocking.
 */
using ELRENOR;
using ELRENOR.Core;
using UnityEngine;
using UnityEngine.Audio;

public class RestockButton : ItemButtonWithResult, ISimpleGamePointProvider
{
  	[AnchorRef("CanHostSimpleGames", iconName = "simpleGame")] 
    public AnchorReference simpleGamePoint;
	
    public StartGame gameBeforeRestock;

  	[Tooltip("Time it takes for the moving sprite to reach its destination in milliseconds.")]
	public int movingSpriteTransitionDuration = 500;
    
	[Tooltip("The color the moving sprite between the Restocker and the ItemButton should take when moving.")]
	public Color movingSpriteColor;

	public Restock restock;
  
	public AnchorReference GetSimpleGamePoint()
	{
		return simpleGamePoint;
	}
	
	public override ServiceResult result
	{
		get
		{
			return restock;
		}
	}

	protected override AudioMixerGroup audioMixerGroup => ScriptableObjectSingleton<GameParameters>.Instance.restockersAMG;

	public override SFX onClickedSFX => ScriptableObjectSingleton<GameParameters>.Instance.restockersClickSFX;
	
	protected override void OnEnable()
	{
		// Set before the base OnEnable, so the base never listens for restock events on this
		// button; parentButton is what lets OnRestock read the colour and duration.
		hasStock = false;
		restock.parentButton = this;
		base.OnEnable();
	}

	public override void OnClicked()
	{
		base.OnClicked();
		GameEventSystem.Events.restockClicked.Invoke(this);
	}

	public override BaseParam[] CreateStateParams()
	{
		return new BaseParam[]
		{
			new HeroRestockStateParam(this) {timedAnimation = workAnimation}
		};
	}

	public override bool CanHeroWorkOnButton(Hero hero)
	{
		return restock.AnyItemNeedsRestocking();
	}

	public override void SanityCheck()
	{
		base.SanityCheck();
		if (restock == null)
			Debug.LogError("RestockButton " + name + " has no restock.");
	}
	/// <summary>
	/// Raises the restock event directly.
	/// </summary>
	public void DeliveryRestock()
	{
		restock.Execute();		}
	}
