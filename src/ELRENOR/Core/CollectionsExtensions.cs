namespace ELRENOR.Core
{
    using System;
    using System.Collections.Generic;
    using global::ELRENOR.Core;

    public static class CollectionsExtensions
    {
        /// <summary>
        /// Shared by both random pickers. System.Random is not thread-safe, so call these from one
        /// thread.
        /// </summary>
        private static readonly System.Random random = new System.Random();

        /// <summary>
        /// Index % array.Length, but in a way that also solves the out-of-index-bounds problem for negative numbers
        /// </summary>
        public static T Modulo<T>(this T[] array, int index)
        {
            // Adding Length before the second modulo keeps negative indices in range, e.g. index
            // -1 with length 5: (-1 % 5 + 5) % 5 = 4. An empty array throws.
            return array[((index % array.Length) + array.Length) % array.Length];
        }

        /// <summary>
        /// Picks an element at random from the T[] array
        /// </summary>
        public static T GetElementAtRandomIndex<T>(this T[] array)
        {
            // Next's upper bound is exclusive, so every index can be picked. An empty array
            // throws.
            return array[random.Next(0, array.Length)];
        }

        /// <summary>
        /// Picks an element at random from the List 
        /// </summary>
        public static T GetElementAtRandomIndex<T>(this List<T> array)
        {
            return array[random.Next(0, array.Count)];
        }

        /// <summary>
        /// Checks if the argument index exits in the T[] array, which can be null
        /// </summary>
        public static bool InRange<T>(this T[] array, int index)
        {
            return array != null && 0 <= index && index < array.Length;
        }

        /// <summary>
        /// Checks if the argument index exits in the List, which can be null
        /// </summary>
        public static bool InRange<T>(this List<T> list, int index)
        {
            return list != null && 0 <= index && index < list.Count;
        }

        /// <summary>
        /// Creates and returns a T[] array of the same size, with all the same elements, or null if the array argument is null
        /// </summary>
        public static T[] GetCopy<T>(this T[] array)
        {
            if (array == null) return null;

            T[] newArray = new T[array.Length];
            int index = array.Length;
            while(--index >= 0)
            {
                newArray[index] = array[index];
            }
            
            return newArray;
        }

        /// <summary>
        /// Creates and returns a List of the same size of the T[] array argument
        /// </summary>
        public static List<T> ToList<T>(this T[] array)
        {
            // Throws on a null array, unlike GetCopy.
            List<T> list = new List<T>(array.Length);
            list.AddRange(array);
            return list;
        }
    }
}
