/*
 * Finds the smallest non-negative id missing from a collection.
 */
using System.Collections.Generic;
using System.Linq;

public static class LogicUtils
{
    public static int FirstUnusedId(IEnumerable<int> usedIds)
    {
        // Only ids below the count can be the answer: {0, 1, 3} gives count 3, marks 0 and 1, and
        // returns 2; {0, 1, 2} returns 3.
        var count = usedIds.Count();
        var used = new bool[count];
        foreach (var id in usedIds.Where(id => id < count))
        {
            used[id] = true;
        }

        for (var i = 0; i < used.Length; i++)
        {
            if (!used[i])
            {
                return i;
            }
        }

        return count;
    }
}
