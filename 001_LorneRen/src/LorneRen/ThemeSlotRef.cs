using System.Linq;
using VelveRia;
using UnityEngine;
using Debug = System.Diagnostics.Debug;

namespace LorneRen {
    /// <summary>
    /// An abstract class for storing a theme ID that is used to reference to different themed items/variables.
    /// Ability to compare the referenced value.
    /// </summary>
    /// <typeparam name="TData">Return type of the referenced value to be used to</typeparam>
    public abstract partial class ThemeSlotRef<TData> {
        /// <summary>
        /// A null source gives false with a default value instead of throwing.
        /// </summary>
        public virtual bool TryGet<TItem>(KvDict<TItem, int, TData> source, out TData data)
            where TItem : KvPair<int, TData>, new() {
            data = default;
            return source != null && source.TryGetItem(id, out data);
        }

        /// <summary>
        /// Sources are tried in order, and the first one that holds the id wins.
        /// </summary>
        public bool TryGetFrom<TItem>(out TData data, params KvDict<TItem, int, TData>[] sources)
            where TItem : KvPair<int, TData>, new() {
            foreach (var source in sources)
                if (TryGet(source, out data))
                    return true;

            data = default;
            return false;
        }

        public virtual TData GetOrDefault<TItem>(KvDict<TItem, int, TData> source) where TItem : KvPair<int, TData>, new()
        {
            Debug.Assert(source != null);
            return source.GetItemOrDefault(id);
        }

        /// <summary>
        /// Returns the first non-null value. For value types such as Color this is always the first
        /// source.
        /// </summary>
        public TData GetFromOrDefault<TItem>(params KvDict<TItem, int, TData>[] sources)
            where TItem : KvPair<int, TData>, new() =>
            sources.Select(i => GetOrDefault(i)).FirstOrDefault(i => !Equals(i, null));
    }
}
