/*
 * Extension helpers for lists: a bounds-checked read that yields null past the end, and a search
 * that returns every position whose Content equals a given item's.
 */
using System.Collections;
using System.Collections.Generic;
using POPsAPI.Helper;

namespace POPsAPI.CSharp
{
    static class ListExt
    {
        internal static T GetValueOrNull<T>(this IList array, int index)
        {
            return (T)(array.Count > index ? array[index] : null);
        }

        internal static int[] FindAllIndexesOf(this List<OrderItemContent> list, OrderItemContent content)
        { 
            List<int> lstIndexes = new List<int>();
            for (int i = 0; i < list.Count; i++)
            {
                // For example, contents A, B, A searched for A give {0, 2}; no match gives an
                // empty array.
                if (list[i].Content == content.Content)
                    lstIndexes.Add(i);
            }

            return lstIndexes.ToArray();
        }
    }
}
