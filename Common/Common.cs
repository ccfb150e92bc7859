/*
 * Shared by client and server: the enums, the serializable item, magic, recipe, castle, quest and
 * map-object records that the packets carry, and two text-formatting helpers. An item crosses the
 * wire with only its ItemIndex, and the receiving side has to look up its ItemInfo again.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

public enum MirClass : byte { Warrior, Wizard, Taoist }

public enum EquipmentSlot : byte { Weapon, Armour, Helmet, Shield, Necklace, BraceletL, BraceletR, RingL }

public enum MirGridType : byte { Inventory, Inspect, CraftInventory }

public enum ObjectType : byte { None, Player, Item, NPC, Spell, Monster }

public enum QuestIcon : byte { None, ExclamationMark, QuestionMark, ExclamationMarkB, QuestionMarkB, ExclamationMarkG, QuestionMarkG, QuestionMarkY }

public enum ChatType : byte { Normal, System }

/// <summary>
/// The main attributes come first, up to Intelligence; the rest are secondary.
/// </summary>
public enum Attribute : byte { Strength, Vitality, Intelligence, Accuracy, Agility, Luck }

[Serializable]
public class ItemInfo
{
    public int Index, Image;
    public string FriendlyName;
    public ushort Durability;
}

[Serializable]
public class UserItem
{
    public ulong UniqueID;
    public int ItemIndex;
    public ushort Count = 1, CurrentDura, MaxDura;
    /// <summary>
    /// This field is left out of serialization, so every received item has a null Info until
    /// GameScene.Bind finds it by ItemIndex. Until then FriendlyName is null.
    /// </summary>
    [NonSerialized] public ItemInfo Info;

    public string FriendlyName => Info?.FriendlyName;
}

[Serializable]
public class ClientMagic
{
    public string Name;
    public byte Level, Key, Range;
    public int Icon, BaseCost, LevelCost;
    public long Delay;
    public ushort Experience, Need1, Need2, Need3;
}

[Serializable]
public class ClientRecipeInfo
{
    public UserItem Item;
    public List<UserItem> Tools = new List<UserItem>(), Ingredients = new List<UserItem>();
    public byte Chance;
    public uint Gold;
}

[Serializable]
public class ClientCastleInfo
{
    public int Index;
    public string Name;
}

[Serializable]
public class CastleWarScore
{
    public string CastleName;
    public int Kills;
}

[Serializable]
public class ClientQuestInfo
{
    public ushort MinLevelNeeded;
}

/// <summary>
/// An object on the map as the server sends it. Level, Class and Equipment are a player's.
/// </summary>
[Serializable]
public class ObjectInfo
{
    public uint ObjectID;
    public string Name;
    public Point Location;
    public ObjectType Race;
    public bool Dead;
    public byte AI;
    public QuestIcon QuestIcon;
    public List<ClientQuestInfo> Quests = new List<ClientQuestInfo>();
    public ushort Level;
    public MirClass Class;
    public UserItem[] Equipment;
}

public static class Functions
{
    public static string PointToString(Point p) => string.Format("{0}, {1}", p.X, p.Y);

    public static string PrintTimeSpanFromMilliSeconds(double milliseconds)
    {
        TimeSpan span = TimeSpan.FromMilliseconds(milliseconds);
        // The largest unit that reaches 1 is shown, with the next smaller unit as the remainder:
        // 5,400,000 ms is 1.5 hours and gives "1h 30m".
        if (span.TotalHours >= 1) return string.Format("{0}h {1}m", (int)span.TotalHours, span.Minutes);
        // 90,000 ms gives "1m 30s".
        if (span.TotalMinutes >= 1) return string.Format("{0}m {1}s", (int)span.TotalMinutes, span.Seconds);
        // Under a minute, seconds show with at most one decimal: 1,500 ms gives "1.5s" and 2,000
        // ms gives "2s".
        return span.TotalSeconds.ToString("0.#") + "s";
    }
}
