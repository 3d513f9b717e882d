/*
 * Stores four serialized tables that map int ids to string names, one each for color, sprite, font
 * and old font slots, in a single singleton asset. It exposes each table statically as a sequence
 * of (Id, Name) tuples read through the shared instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using VelveRia;


namespace LorneRen
{

[CreateAssetMenu(fileName = "ThemeDefinition", menuName = "Theming/Theme Definition")]
public sealed class ThemeDefinition : SingletonScriptableObject<ThemeDefinition>
{
    [Serializable] public class KvSlot    : KvPair<int, string> { }
    [Serializable] public class SlotDict  : KvDict<KvSlot, int, string>
    {
        /// <summary>
        /// Projected lazily with Select, so each enumeration reads the dictionary's current pairs.
        /// </summary>
        public IEnumerable<(int Id, string Name)> Tuples
            => this.Select((slot) => (slot.Key, slot.Value));
    }

    public static ThemeDefinition Instance => SingletonScriptableObject<ThemeDefinition>.Instance;

    /// <summary>
    /// Each accessor resolves Instance on every call, so it depends on the singleton asset being
    /// found.
    /// </summary>
    public static IEnumerable<(int Id, string Name)> ColorSlots  => Instance._colorSlots .Tuples;
    public static IEnumerable<(int Id, string Name)> SpriteSlots => Instance._spriteSlots.Tuples;
    public static IEnumerable<(int Id, string Name)> FontSlots   => Instance._fontSlots  .Tuples;

    public static IEnumerable<(int Id, string Name)> OldFontSlots => Instance._oldFontSlots.Tuples;

    [AutoIntKvDict] [SerializeField] private SlotDict _colorSlots = new SlotDict();
    [AutoIntKvDict] [SerializeField] private SlotDict _spriteSlots = new SlotDict();
    [AutoIntKvDict] [SerializeField] private SlotDict _fontSlots  = new SlotDict();

    [AutoIntKvDict] [SerializeField] private SlotDict _oldFontSlots  = new SlotDict();
}

}
