using VelveRia;

namespace LorneRen {
    public abstract class ThemeDictDef<TData, TSlotRef> : ThemeDictDef where TSlotRef : ThemeSlotRef<TData> {
        public abstract bool TryGet(TSlotRef slotRef, out TData data);
        public abstract TData GetOrDefault(TSlotRef slotRef);
    }

    public abstract partial class ThemeDictDef<TPair, TSlotRef, TData, TDict> : ThemeDictDef<TData, TSlotRef>
        where TPair : KvPair<int, TData>, new()
        where TSlotRef : ThemeSlotRef<TData>
        where TDict : ThemeDictDef<TPair, TSlotRef, TData, TDict>.AbstractDict, new() {
    }
}
