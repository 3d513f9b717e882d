/*
 * Returns the smallest positive integer that isn't among the used ids.
 */
using System.Collections.Generic;
using System.Linq;

public static class LogicUtils {
    /// <summary>
    /// An empty input gives 1. Otherwise 0 to max+1 is searched. Example: {1, 2, 4} leaves 0, 3, 5
    /// and gives 3, and {1, 2, 3} gives 4.
    /// </summary>
    public static int FirstUnusedId(IEnumerable<int> usedIds) =>
        usedIds.Count() == 0 ? 1 : Enumerable.Range(0, usedIds.Max() + 2).Except(usedIds).First(i => i != 0);
}
