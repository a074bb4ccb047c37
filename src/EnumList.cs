/*
 * Declares an attribute type with no members that carries no data.
 */
using System;
using UnityEngine;

public class EnumList : Attribute
{
}
