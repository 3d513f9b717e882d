using System.Collections.Generic;
using System.Linq;

namespace VelveRia
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Pairs each item with its index, index first.
        /// </summary>
        public static IEnumerable<(int index, T item)> Enumerate<T>(this IEnumerable<T> source) => source.Select((item, i) => (i, item));
    }
}
