/*
 * Gathers general-purpose helpers for a Unity project as static extension methods: swapping
 * values, readable names, walking a Transform's parents, camera and distance tests, random picks
 * from ranges and lists, time formatting, layer changes, math mapping, and reflection type checks.
 * Most helpers are independent and keep no state; only the name regex is a shared static field.
 * The random helpers read UnityEngine.Random, so seeding that generator makes them repeatable. The
 * serializable RangeInt struct is consumed by the range helpers, and the EventDelegate list
 * wrappers at the end forward to UIEventDelegate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using DG.Tweening;
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using UnityEngine;
using Random = UnityEngine.Random;

namespace MiveRix
{
    /// <summary>
    /// Static holder for extension methods grouped by region; nothing in it is stored between calls
    /// except the compiled name regex.
    /// </summary>
    public static class UnityUtils
    {
        #region Swap

        public static void Swap<T>(ref T a, ref T b)
        {
            // The temp local holds the old value of a while it is overwritten, so the two refs end
            // up exchanged.
            T temp = a;
            a = b;
            b = temp;
        }

        /// <summary>
        /// Swaps in place and returns the same list so calls can be chained; equal indexes leave
        /// the list unchanged, and an index out of range throws from the list indexer.
        /// </summary>
        public static IList<T> Swap<T>(this IList<T> list, int indexA, int indexB)
        {
            T tmp = list[indexA];
            list[indexA] = list[indexB];
            list[indexB] = tmp;
            return list;
        }

        #endregion

        #region Readable String

        /// <summary>
        /// The first alternative matches an underscore plus lowercase run, and the second matches
        /// one capitalized word; text matching neither stays as it is.
        /// </summary>
        private static Regex _readableFieldNameRegex = new Regex("_([a-z]+)|([A-Z][a-z]+)");

        /// <summary>
        /// For "_moveSpeed" the first match "_move" becomes "Move" and the next match "Speed"
        /// becomes " Speed", giving "Move Speed"; a space goes before every match except the first
        /// one found.
        /// </summary>
        public static string GetReadableFieldName(string str)
        {
            // Captured by the lambda, so the flag is fresh for each call and flips after the first
            // match.
            bool first = true;
            return _readableFieldNameRegex.Replace(str, m =>
            {
                string s = m.ToString();
                if (first)
                {
                    if (s.StartsWith("_")) s = s.Substring(1);
                    s = char.ToUpper(s[0]) + s.Substring(1);
                    first = false;
                }
                else s = " " + s;

                return s;
            });
        }

        /// <summary>
        /// Prepends each parent name going up, so a button under Panel under Root gives
        /// "Root/Panel/Button".
        /// </summary>
        public static string GetGameobjectHierarchyString(GameObject go)
        {
            var str = go.name;
            while (go.transform.parent != null)
            {
                str = go.transform.parent.name + "/" + str;
                go = go.transform.parent.gameObject;
            }

            return str;
        }

        #endregion

        #region Parents

        /// <summary>
        /// Searches for a component in the gameObject and all parent Gameobjects
        /// </summary>
        /// <param name="searchOnlyUntilThisParent">Stop Searching then going upwards in the hierarchy
        /// if this parent is reached. (exclusive)</param>
        public static T FindInParents<T>(GameObject go, GameObject searchOnlyUntilThisParent = null) where T : Component
        {
            // Searches go first, then each ancestor in turn.
            if (go == null) return null;

            var comp = go.GetComponent<T>();

            if (comp == null)
            {
                Transform t = go.transform.parent;
                while (t != null && comp == null)
                {
                    comp = t.gameObject.GetComponent<T>();
                    // The stop parent's own component has already been read on the line above
                    // before the loop breaks.
                    if (t.gameObject == searchOnlyUntilThisParent) break;
                    t = t.parent;
                }
            }

            return comp;
        }

        /// <summary>
        /// Returns go's own transform when it has no parent.
        /// </summary>
        public static Transform FindRootParent(GameObject go)
        {
            var t = go.transform;
            while (t.parent != null) t = t.parent;
            return t;
        }

        /// <summary>
        /// The list holds only ancestors, ordered root first, so index 0 is the root and go itself
        /// is never included; an object with no parent leaves the list empty and any index throws.
        /// </summary>
        public static Transform FindRootParent(GameObject go, int depthFromTop)
        {
            var list = new List<Transform>();
            var parent = go.transform;
            while (parent.parent != null)
            {
                parent = parent.parent;
                list.Insert(0, parent);
            }

            return list[depthFromTop];
        }

        #endregion

        #region Camera

        /// <summary>
        /// Viewport coordinates span 0 to 1 across the main camera, and factor widens that margin;
        /// with factor 0.1, x 1.05 counts as inside and x 1.15 as outside.
        /// </summary>
        public static bool IsOutsideCam(this Transform t, float factor)
        {
            Vector3 camLocalPos = Camera.main.WorldToViewportPoint(t.position);
            return camLocalPos.x > 1 + factor || camLocalPos.x < 0 - factor ||
                   camLocalPos.y > 1 + factor || camLocalPos.y < 0 - factor;
        }

        #endregion

        #region RNG

        /// <summary>
        /// Unity's float Random.Range includes both min and max.
        /// </summary>
        public static float RandomBetween(this RangeFloat rf)
        {
            return Random.Range(rf.min, rf.max);
        }

        #endregion

        #region Vector

        /// <summary>
        /// Vector3 is a struct, so this and the other With/Add helpers return a changed copy and
        /// leave the caller's vector untouched.
        /// </summary>
        public static Vector3 WithX(this Vector3 vector3, float newX)
        {
            return new Vector3(newX, vector3.y, vector3.z);
        }

        public static Vector3 AddX(this Vector3 vector3, float addX)
        {
            return new Vector3(vector3.x + addX, vector3.y, vector3.z);
        }

        public static Vector3 WithY(this Vector3 vector3, float newY)
        {
            return new Vector3(vector3.x, newY, vector3.z);
        }

        public static Vector3 AddY(this Vector3 vector3, float addY)
        {
            return new Vector3(vector3.x, vector3.y + addY, vector3.z);
        }

        public static Vector3 WithZ(this Vector3 vector3, float newZ)
        {
            return new Vector3(vector3.x, vector3.y, newZ);
        }

        public static Vector3 AddZ(this Vector3 vector3, float addZ)
        {
            return new Vector3(vector3.x, vector3.y, vector3.z + addZ);
        }

        /// <summary>
        /// Comparing squared lengths avoids a square root; because distance is squared, a negative
        /// distance behaves like its positive value.
        /// </summary>
        public static bool DistanceGreaterThan(this Vector3 self, Vector3 other, float distance)
        {
            return (self - other).sqrMagnitude > distance * distance;
        }

        public static bool DistanceGreaterOrEqualThan(this Vector3 self, Vector3 other, float distance)
        {
            return (self - other).sqrMagnitude >= distance * distance;
        }

        public static bool DistanceSmallerThan(this Vector3 self, Vector3 other, float distance)
        {
            return (self - other).sqrMagnitude < distance * distance;
        }

        public static bool DistanceSmallerOrEqualThan(this Vector3 self, Vector3 other, float distance)
        {
            return (self - other).sqrMagnitude <= distance * distance;
        }

        /// <summary>
        /// Squared values are compared within Mathf.Epsilon, so this is true only when they match
        /// almost exactly.
        /// </summary>
        public static bool DistanceEquals(this Vector3 self, Vector3 other, float distance)
        {
            return Math.Abs((self - other).sqrMagnitude - distance * distance) < Mathf.Epsilon;
        }

        public static bool DistanceGreaterThan(this Vector2 self, Vector2 other, float distance)
        {
            return (self - other).sqrMagnitude > distance * distance;
        }

        public static bool DistanceGreaterOrEqualThan(this Vector2 self, Vector2 other, float distance)
        {
            return (self - other).sqrMagnitude >= distance * distance;
        }

        public static bool DistanceSmallerThan(this Vector2 self, Vector2 other, float distance)
        {
            return (self - other).sqrMagnitude < distance * distance;
        }

        public static bool DistanceSmallerOrEqualThan(this Vector2 self, Vector2 other, float distance)
        {
            return (self - other).sqrMagnitude <= distance * distance;
        }

        public static bool DistanceEquals(this Vector2 self, Vector2 other, float distance)
        {
            return Math.Abs((self - other).sqrMagnitude - distance * distance) < Mathf.Epsilon;
        }

        public static float SqrDistance(this Vector3 self, Vector3 other)
        {
            return (self - other).sqrMagnitude;
        }

        public static float SqrDistance(this Vector2 self, Vector2 other)
        {
            return (self - other).sqrMagnitude;
        }

        #endregion

        #region Ranges

        /// <summary>
        /// Lower bound inclusive, upper exclusive, which fits checking an index against a Count.
        /// </summary>
        public static bool IsInRange(this int index, int upperBoundary)
        {
            return index >= 0 && index < upperBoundary;
        }

        public static bool IsInRange(this int index, int lowerBoundary, int upperBoundary)
        {
            return index >= lowerBoundary && index < upperBoundary;
        }

        #endregion

        #region Ranges

        /// <summary>
        /// Integer Random.Range excludes max, so inclusive adds one; with min 2 and max 5 the
        /// result is 2 to 4, or 2 to 5 when inclusive.
        /// </summary>
        public static int RandomBetween(this RangeInt rangeInt, bool inclusive = false)
        {
            return Random.Range(rangeInt.min, rangeInt.max + (inclusive ? 1 : 0));
        }

        /// <summary>
        /// Both ends count as inside.
        /// </summary>
        public static bool IsBetween(this RangeInt rangeInt, float value)
        {
            return value >= rangeInt.min && value <= rangeInt.max;
        }

        #endregion

        #region Arrays

        /// <summary>
        /// Returns default(T) for a null or empty list instead of throwing.
        /// </summary>
        public static T GetRandomElement<T>(this IList<T> list)
        {
            if (list == null || list.Count == 0)
                return default(T);

            return list[Random.Range(0, list.Count)];
        }

        /// <summary>
        /// Rerolls until the picked index differs from exceptIndex; index is set to exceptIndex
        /// first so it has a value on the early returns.
        /// </summary>
        public static T GetRandomElement<T>(this IList<T> list, out int index, int exceptIndex)
        {
            index = exceptIndex;

            if (list == null || list.Count == 0)
                return default(T);

            // A single-element list can't produce another index, so its only element is returned
            // when that element is the excluded one.
            if (list.Count == 1 && exceptIndex == 0)
                return list[0];

            do
            {
                index = Random.Range(0, list.Count);
            } while (index == exceptIndex);

            return list[index];
        }

        public static T RemoveRandomElement<T>(this IList<T> list)
        {
            if (list == null || list.Count == 0)
                return default(T);

            var item = list[Random.Range(0, list.Count)];
            // Remove deletes the first element equal to item, which with duplicates may sit at an
            // earlier index than the one picked.
            list.Remove(item);

            return item;
        }

        /// <summary>
        /// Copies the input and drops random elements until at most amount remain, so the survivors
        /// keep their original order; an amount at or above the count returns a full copy.
        /// </summary>
        public static List<T> GetRandomAmount<T>(this IEnumerable<T> list, int amount)
        {
            var result = new List<T>(list);
            while (result.Count > amount)
            {
                result.RemoveAt(Random.Range(0, result.Count));
            }

            return result;
        }

        #endregion

        /// <summary>
        /// Mathf.Lerp clamps t to the range 0 to 1.
        /// </summary>
        public static float Lerp(this float a, float b, float t)
        {
            return Mathf.Lerp(a, b, t);
        }

        /// <summary>
        /// Builds 0 to i-1 and keeps amount of them at random in ascending order; for i 5 and
        /// amount 2 a result could be [1, 4].
        /// </summary>
        public static List<int> GetRandomArrayInts(this int i, int amount)
        {
            var tempList = new List<int>();
            for (int j = 0; j < i; j++)
            {
                tempList.Add(j);
            }

            return tempList.GetRandomAmount(amount);
        }

        #region TimeSpan

        /// <summary>
        /// <para>Converts TimeSpan to a more readable form</para>
        /// <para>for Ex. '1h 5m 15s'</para>
        /// </summary>
        public static string ToReadable(this TimeSpan value)
        {
            var sb = new StringBuilder();

            // Seconds are shown only when the whole span is under an hour; 3725 seconds gives "1h
            // 5m", while 45 seconds gives "45s".
            bool shortForm = value.TotalMinutes < 60;

            int days = (int) value.TotalDays;
            if (days >= 1)
            {
                sb.Append(days + "d");
                // Each unit is subtracted after it is printed so the next Total property reads
                // only the remainder.
                value = value.Add(TimeSpan.FromDays(-1 * days));
            }

            int hours = (int) value.TotalHours;
            if (hours >= 1)
            {
                if (days >= 1)
                    sb.Append(" ");
                sb.Append(hours + "h");
                value = value.Add(TimeSpan.FromHours(-1 * hours));
            }

            int minutes = (int) value.TotalMinutes;
            if (minutes >= 1)
            {
                if (hours >= 1)
                    sb.Append(" ");
                sb.Append(minutes + "m");
                value = value.Add(TimeSpan.FromMinutes(-1 * minutes));
            }

            int seconds = (int) value.TotalSeconds;
            // In short form seconds are always written, so a zero span gives "0s".
            if (shortForm)
            {
                if (minutes >= 1)
                    sb.Append(" ");
                sb.Append(seconds + "s");
            }

            return sb.ToString();
        }

        public static Vector3 ToVector3(this float value)
        {
            return new Vector3(value, value, value);
        }

        #endregion

        /// <summary>
        /// Resolves the layer name with LayerMask.NameToLayer and delegates to the index overload.
        /// </summary>
        public static void SetLayer(this GameObject root, string layer, bool withChildren, params Transform[] skipChildren)
        {
            var layerIndex = LayerMask.NameToLayer(layer);
            SetLayer(root, layerIndex, withChildren, skipChildren);
        }

        public static void SetLayer(this GameObject root, int layer, bool withChildren, params Transform[] skipChildren)
        {
            root.layer = layer;

            if (!withChildren)
                return;

            // Iterating a Transform yields its direct children; recursion reaches deeper levels.
            foreach (Transform child in root.transform)
            {
                // A skipped child is not recursed into, so its whole subtree keeps its layers.
                if (skipChildren != null && skipChildren.Contains(child))
                    continue;

                SetLayer(child.gameObject, layer, true, skipChildren);
            }
        }

        #region Math Extensions

        /// <summary>
        /// Linear remap that also extrapolates outside the source range; 5 from 0..10 to 0..100
        /// gives 50, and equal source bounds divide by zero.
        /// </summary>
        public static float Map(this float value, float fromSource, float toSource, float fromTarget, float toTarget)
        {
            return (value - fromSource) / (toSource - fromSource) * (toTarget - fromTarget) + fromTarget;
        }

        public static Vector3 Map(this Vector3 value, float fromSource, float toSource, float fromTarget,
            float toTarget)
        {
            return new Vector3
            {
                x = Map(value.x, fromSource, toSource, fromTarget, toTarget),
                y = Map(value.y, fromSource, toSource, fromTarget, toTarget),
                z = Map(value.z, fromSource, toSource, fromTarget, toTarget),
            };
        }

        /// <summary>
        /// planeNormal is a copied struct, so normalizing it does not affect the caller; point
        /// (0,5,0) with normal (0,2,0) through the origin gives distance -5 and the result (0,0,0).
        /// </summary>
        public static Vector3 ProjectPointOnPlane(this Vector3 point, Vector3 planeNormal, Vector3 planePoint)
        {
            planeNormal.Normalize();
            var distance = -Vector3.Dot(planeNormal.normalized, (point - planePoint));
            return point + planeNormal * distance;
        }

        /// <summary>
        /// Rotates the offset from the pivot, then adds the pivot back so the pivot stays fixed.
        /// </summary>
        public static Vector3 RotateAroundPivot(this Vector3 Point, Vector3 Pivot, Quaternion Angle)
        {
            return Angle * (Point - Pivot) + Pivot;
        }

        public static Vector3 RotateAroundPivot(this Vector3 Point, Vector3 Pivot, Vector3 Euler)
        {
            return Point.RotateAroundPivot(Pivot, Quaternion.Euler(Euler));
        }

        /// <summary>
        /// Moves only the position; the transform's own rotation is left as it was.
        /// </summary>
        public static void RotateAroundPivot(this Transform Me, Vector3 Pivot, Quaternion Angle)
        {
            Me.position = Me.position.RotateAroundPivot(Pivot, Angle);
        }

        public static void RotateAroundPivot(this Transform Me, Vector3 Pivot, Vector3 Euler)
        {
            Me.position = Me.position.RotateAroundPivot(Pivot, Quaternion.Euler(Euler));
        }

        public static bool IsBetween(this float value, RangeFloat range)
        {
            return value >= range.min && value <= range.max;
        }

        #endregion

        #region Components / GameObjects

        /// <summary>
        /// Returns the first Parent that has no more Parents
        /// </summary>
        public static GameObject TopMostParent(this Component comp)
        {
            // Returns the component's own GameObject when it has no parent.
            Transform parent = comp.transform.parent;
            if (parent == null) return comp.gameObject;
            while (parent.parent != null)
            {
                parent = parent.parent;
            }

            return parent.gameObject;
        }

        /// <summary>
        /// Returns true if this component is a child of this transform.
        /// </summary>
        public static bool HasParent(this Component comp, Transform searchParent)
        {
            // Only ancestors are checked, so the component's own transform never counts as its
            // parent.
            if (searchParent == null) return false;
            Transform parent = comp.transform.parent;
            while (parent != null)
            {
                if (parent == searchParent)
                    return true;
                parent = parent.parent;
            }

            return false;
        }

        public static void SetActiveAll(this GameObject[] objs, bool enable)
        {
            if (objs == null) return;
            for (int i = 0; i < objs.Length; i++)
            {
                // Null entries are skipped so one destroyed or empty slot does not stop the rest.
                if (objs[i] == null) continue;
                objs[i].SetActive(enable);
            }
        }

        public static void SetActiveAll(this List<GameObject> objs, bool enable)
        {
            if (objs == null) return;
            for (int i = 0; i < objs.Count; i++)
            {
                if (objs[i] == null) continue;
                objs[i].SetActive(enable);
            }
        }

        public static void SetGameObjectActiveAll(this Component[] objs, bool enable)
        {
            if (objs == null) return;
            for (int i = 0; i < objs.Length; i++)
            {
                objs[i].gameObject.SetActive(enable);
            }
        }

        #endregion

        /// <summary>
        /// Reads the time of the last key, which Unity keeps ordered by time; the curve needs at
        /// least one key.
        /// </summary>
        public static float GetDuration(this AnimationCurve curve)
        {
            return curve[curve.length - 1].time;
        }

        /// <summary>
        /// The JetBrains annotations mark this as an IDE source template, and the Macro attributes
        /// define the index, type and name placeholders with their edit order; the empty body does
        /// nothing at runtime.
        /// </summary>
        [SourceTemplate]
        [Macro(Expression = "suggestIndexVariable()", Target = "index", Editable = 0)]
        [Macro(Expression = "suggestVariableType()", Target = "seltype", Editable = 1)]
        [Macro(Expression = "suggestVariableName()", Target = "selsingle", Editable = 2)]
        public static void foreachAsFor<T>(this List<T> list)
        {
        }

        [SourceTemplate]
        [Macro(Expression = "suggestIndexVariable()", Target = "index", Editable = 0)]
        [Macro(Expression = "suggestVariableType()", Target = "seltype", Editable = 1)]
        [Macro(Expression = "suggestVariableName()", Target = "selsingle", Editable = 2)]
        public static void foreachAsFor(this Array list)
        {
        }

        /// <summary>
        /// Lazy: elements are yielded in source order, and only the first one for each key is kept,
        /// using the key type's default equality.
        /// </summary>
        public static IEnumerable<TSource> DistinctBy<TSource, TKey>(
            this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
        {
            var seenKeys = new HashSet<TKey>();
            foreach (var element in source)
            {
                if (seenKeys.Add(keySelector(element)))
                {
                    yield return element;
                }
            }
        }

        public static Color WithA(this Color c, float alpha)
        {
            return new Color(c.r, c.g, c.b, alpha);
        }

        public static IEnumerable<T> TakeLast<T>(this IEnumerable<T> source, int N)
        {
            // Count() and Skip each enumerate the source, so it is walked twice; with five items
            // and N 2 the first three are skipped, and N above the count returns everything.
            return source.Skip(Math.Max(0, source.Count() - N));
        }

        /// <summary>
        /// Checks whether a type is derived from the specified type/'baseType' which can be either a class or an interface.
        /// Alternative to System.Type.IsAssignableFrom in some cases.
        /// </summary>
        public static bool InheritsFrom(this Type type, Type baseType)
        {
            // this is the simple case where baseType is a class, and type is derived from it
            if (baseType.IsAssignableFrom(type))
                return true;

            // this is the case when baseType is an interface, and type or any of its derived classes implements it
            if (type.IsInterface && !baseType.IsInterface)
                return false;

            // Matches any implemented interface, and for an open generic such as IList<> also any
            // constructed form such as IList<int>.
            if (baseType.IsInterface)
                return type.GetInterfaces().Any(i => i == baseType || baseType.IsGenericTypeDefinition && i.IsGenericType && i.GetGenericTypeDefinition() == baseType);

            // this is the case when baseType is a generic type definition (IList<>) and a type implements a constructed generic type
            // for example: inheriting from Stack<T>, type check Stack<String> inheritsFrom Stack<>
            for (Type t = type; t != null; t = t.BaseType)
            {
                // Walks up the base-class chain comparing each class, and each open generic
                // definition, with baseType.
                if (t == baseType || baseType.IsGenericTypeDefinition && t.IsGenericType && t.GetGenericTypeDefinition() == baseType)
                    return true;
            }

            return false;
        }
    }

    #region Struct Range

    /// <summary>
    /// Serialization struct for representing a RangeInt
    /// </summary>
    [Serializable]
    public struct RangeInt
    {
        /// <summary>
        /// Both bounds are plain serialized fields with no check that min is at most max.
        /// </summary>
        public int min;
        public int max;

        public RangeInt(int min, int max)
        {
            this.min = min;
            this.max = max;
        }

        public static implicit operator Vector2(RangeInt ri)
        {
            return new Vector2(ri.min, ri.max);
        }

        /// <summary>
        /// Casting truncates toward zero, so (2.7, -1.5) becomes min 2 and max -1.
        /// </summary>
        public static implicit operator RangeInt(Vector2 v)
        {
            return new RangeInt((int) v.x, (int) v.y);
        }

        public bool Contains(int i)
        {
            // Inclusive at both ends: with min 1 and max 3, the values 1, 2 and 3 are contained.
            return min <= i && !(max < i);
        }
    }

    #endregion

    public static class EvExtensions
    {
        /// <summary>
        /// Passes the whole list to UIEventDelegate.EventDelegate.Execute in one call.
        /// </summary>
        public static void Invoke(this List<UIEventDelegate.EventDelegate> list)
        {
            UIEventDelegate.EventDelegate.Execute(list);
        }
    }

    [Serializable] // UnityEvent with unity-like usability (Reorderable list with details of callbacks inside IT)   
    public class EventDelegates
    {
        /// <summary>
        /// The Odin InlineProperty attribute draws the list inline in the inspector instead of
        /// behind a foldout.
        /// </summary>
        [InlineProperty] public List<UIEventDelegate.EventDelegate> Events;
    }
}
