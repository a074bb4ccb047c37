/*
 * Item button that exposes the ServiceResult its work produces.
 */
using UnityEngine;

public abstract class ItemButtonWithResult : ItemButton
{
	public abstract ServiceResult result { get; }
}
