using System;

namespace DallaVo.Legacy.Linq
{
    public static class ArrayExtensions
    {
        /// <summary>
        /// Binary search of a sorted array. The comparer gives key minus element (negative when the key comes first).
        /// Returns the index of a match, or the complement of the index where the key would be inserted.
        /// </summary>
        public static int BinarySearch<T, TKey>(this T[] array, TKey key, Func<TKey, T, int> comparer)
        {
            int low = 0;
            int high = array.Length - 1;
            while (low <= high)
            {
                int middle = low + (high - low) / 2;
                int order = comparer(key, array[middle]);
                if (order == 0)
                {
                    return middle;
                }

                if (order < 0)
                {
                    high = middle - 1;
                }
                else
                {
                    low = middle + 1;
                }
            }

            return ~low;
        }
    }
}
