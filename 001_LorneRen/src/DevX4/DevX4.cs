using System;
using System.Collections.Generic;

namespace DevX4
{
    public static class DictOf<T> where T : Enum
    {
        /// <summary>
        /// Maps every value of the enum to its name.
        /// </summary>
        public static void Populate(Dictionary<T, string> dict)
        {
            foreach (T value in Enum.GetValues(typeof(T)))
                dict[value] = value.ToString();
        }
    }

    public static class CollectionExtensions
    {
        public static bool IsEmpty<T>(this ICollection<T> collection) => collection.Count == 0;
    }
}
