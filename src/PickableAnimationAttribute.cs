/*
 * Property attribute holding animation tags split on commas without trimming; the parameterless
 * form holds none.
 */
using System;
using UnityEngine;

public class PickableAnimationAttribute : PropertyAttribute
{
  public readonly string[] tags;

  public PickableAnimationAttribute(string taglist)
  {
    this.tags = taglist.Split(',');
  }
  public PickableAnimationAttribute()
  {
    this.tags = new string[0];
  }

}
