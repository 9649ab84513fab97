/*
 * Each edit builds and returns a new array instead of changing the one passed in. Append, Prepend
 * and Insert treat a null array as empty and return a one-element array. Insert hands indices at
 * or past either end to Prepend or Append, so it never throws on range. Remove hands back the same
 * instance when the value is absent. DeepCopy clones elements that implement ICloneable and copies
 * the rest as they are.
 */
using System;
using Garbenia.EAC.Utilities;

namespace System
{
    public static class ArrayExtensions
    {
        public static T[] Append<T>(this T[] array, T value)
        {
            if (array == null)
                return new[] { value };
            else
            {
                // The result is one slot longer; existing elements keep their indices and the
                // value fills the last slot.
                T[] results = new T[array.Length + 1];
                Array.Copy(array, results, array.Length);
                results[array.Length] = value;
                return results;
            }
        }
        public static T[] Prepend<T>(this T[] array, T value)
        {
            if (array == null)
                return new[] { value };
            else
            {
                T[] results = new T[array.Length + 1];
                // Every element shifts one slot right so that index 0 is free for the new value.
                Array.Copy(array, 0, results, 1, array.Length);
                results[0] = value;
                return results;
            }
        }
        public static T[] DeepCopy<T>(this T[] array)
        {
            if (array == null)
                return null;
            return DeepCopy<T>(array, array.Length);
        }
        public static T[] DeepCopy<T>(this T[] array, int length)
        {
            if (array == null)
                return null;
            // A length above the source length is clamped to it, while a negative length makes the
            // allocation below throw.
            if (length > array.Length)
                length = array.Length;
            T[] result = new T[length];
            T item = default(T);
            for (int index = 0; index < length; index++)
            {
                item = array[index];
                // ICloneable elements are replaced by their Clone result; other reference elements
                // end up shared by both arrays.
                if (item is ICloneable)
                    item = (T)(item as ICloneable).Clone();
                result[index] = item;
            }
            return result;
        }

        public static T[] Insert<T>(this T[] array, int index, T value)
        {
            if (array == null)
                return new[] { value };
            else if (index <= 0)
                return Prepend<T>(array, value);
            else if (index >= array.Length)
                return Append<T>(array, value);
            else
            {
                T[] results = new T[array.Length + 1];
                // With {a,b,c}, index 1 and x, a is copied to slot 0 and b,c to slots 2 and 3,
                // then x fills slot 1, giving {a,x,b,c}.
                Array.Copy(array, 0, results, 0, index);
                Array.Copy(array, index, results, index + 1, array.Length - index);
                results[index] = value;
                return results;
            }
        }

        public static T[] Remove<T>(this T[] array, T value)
        {
            if (array == null)
                return null;
            else
            {
                // Only the first element that Equals the value is removed.
                int index = Array.IndexOf(array, value);
                if (index >= 0)
                {
                    T[] results = new T[array.Length - 1];
                    // These guards skip the zero-length copy when the match is the first or last
                    // element.
                    if (index > 0)
                        Array.Copy(array, 0, results, 0, index);
                    if (index < array.Length - 1)
                        Array.Copy(array, index + 1, results, index, array.Length - index - 1);
                    return results;
                }
                else
                    return array;
            }
        }

        /// <summary>
        /// Two uppercase hex characters for each byte, as SerialNumberUtility writes them.
        /// </summary>
        public static string ToHex(this byte[] bytes)
        {
            return new string(Garbenia.EAC.UI.Infrastructure.SerialNumberUtility.ToHexString(bytes));
        }
    }
}
