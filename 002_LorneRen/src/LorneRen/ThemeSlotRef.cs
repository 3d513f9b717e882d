/*
 * Names one theme slot by a serialized int id and reads it from int-keyed dictionaries, either one
 * or several in priority order.
 */
using UnityEngine;
using VelveRia;

namespace LorneRen
{
    public abstract class ThemeSlotRef<TData>
    {
        [SerializeField] private int _id;

        public virtual bool TryGet<TItem>(KvDict<TItem, int, TData> source, out TData data)
            where TItem : KvPair<int, TData>, new()
        {
            return source.TryGetValue(_id, out data);
        }

        /// <summary>
        /// Sources are tried in order and the first that holds the id wins; with no sources, data
        /// stays default and the result is false.
        /// </summary>
        public bool TryGetFrom<TItem>(out TData data, params KvDict<TItem, int, TData>[] sources)
            where TItem : KvPair<int, TData>, new()
        {
            data = default;
            foreach (var source in sources)
            {
                if (TryGet(source, out data))
                {
                    return true;
                }
            }

            return false;
        }

        public virtual TData GetOrDefault<TItem>(KvDict<TItem, int, TData> source)
            where TItem : KvPair<int, TData>, new()
        {
            // Goes through the virtual TryGet, so overrides such as ThemeColor's alpha also apply
            // here.
            TryGet(source, out var data);
            return data;
        }

        public TData GetFromOrDefault<TItem>(params KvDict<TItem, int, TData>[] sources)
            where TItem : KvPair<int, TData>, new()
        {
            TryGetFrom(out var data, sources);
            return data;
        }
    }
}
