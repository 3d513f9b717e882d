/*
 * Layers the theme dictionary component types. The non-generic base lets code ask for any
 * dictionary, and the two-parameter layer is what Theme looks up by data and slot type. The
 * four-parameter layer keeps int-keyed items in a serialized dictionary and answers lookups by
 * handing that dictionary to the slot reference.
 */
using System.Collections.Generic;
using VelveRia;
using UnityEngine;

namespace LorneRen
{
    public abstract class ThemeDictDef : MonoBehaviour
    { 
    }

    public abstract class ThemeDictDef<TData, TSlotRef> : ThemeDictDef
        where TSlotRef : ThemeSlotRef<TData>
    {
        public abstract bool TryGet(TSlotRef slotRef, out TData data);
        public abstract TData GetOrDefault(TSlotRef slotRef);
    }

    public abstract class ThemeDictDef<TPair, TSlotRef, TData, TDict> : ThemeDictDef<TData, TSlotRef>
        where TPair : KvPair<int, TData>, new()
        where TSlotRef : ThemeSlotRef<TData>
        where TDict : ThemeDictDef<TPair, TSlotRef, TData, TDict>.AbstractDict, new()
    {
        [System.Serializable] public abstract class AbstractItem : KvPair<int, TData> { }

        [System.Serializable] public abstract class AbstractDict : KvDict<TPair, int, TData> { }

        [SerializeField] private TDict _items;

        public override bool TryGet(TSlotRef slotRef, out TData data)
            => slotRef.TryGet<TPair>(Items, out data);

        public override TData GetOrDefault(TSlotRef slotRef)
            => slotRef.GetOrDefault<TPair>(Items);

        /// <summary>
        /// Created on first use when the serialized field is null, so lookups and overrides never
        /// see a null dictionary.
        /// </summary>
        private TDict Items => _items ??= new TDict();

        /// <summary>
        /// Writes each id's value through the indexer; ids absent from overrides are not touched by
        /// this loop.
        /// </summary>
        public void OverrideItems(IReadOnlyDictionary<int, TData> overrides)
        {
            foreach (var (id, data) in overrides)
            {
                Items[id] = data;
            }
        }
    }
}
