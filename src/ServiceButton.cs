/*
 * Abstract GameButton subclass that adds no members of its own.
 */
using UnityEngine;

public abstract class ServiceButton : GameButton
{
}
