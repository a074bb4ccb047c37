using UnityEngine;

/**
 * A bonus which has a value.
 *
 * @param T The value type given to the bonus and can be accessed by code.
 **/
[System.Serializable]
public abstract class BonusWithValue<T> : Bonus
{
    /// <summary>
    /// Set per asset and read by subclasses.
    /// </summary>
    public T bonusValue;
}
