/*
 * Each packet goes out as a four-byte length followed by its BinaryFormatter bytes, and the
 * concrete packets are declared here: ServerPackets are what the server sends, ClientPackets what
 * the client sends. Write serializes into memory first so the length is known before anything
 * reaches the stream. Read takes the length, then exactly that many bytes, and deserializes them.
 * Both sides must hold the same packet classes, since the formatter rebuilds objects by their
 * type.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

/// <summary>
/// Every packet crosses the wire as its length, then its BinaryFormatter form. Client and server share this
/// one Read/Write pair.
/// </summary>
[Serializable]
public abstract class Packet
{
    public static void Write(Stream stream, Packet p)
    {
        // The length prefix can go out ahead of the bytes only because the whole serialized form
        // is buffered here first.
        MemoryStream data = new MemoryStream();
        new BinaryFormatter().Serialize(data, p);
        // The writer is never disposed, because disposing a BinaryWriter also closes the stream it
        // wraps, which here is the connection's stream.
        BinaryWriter writer = new BinaryWriter(stream);
        writer.Write((int)data.Length);
        writer.Write(data.ToArray());
        writer.Flush();
    }

    public static Packet Read(Stream stream)
    {
        BinaryReader reader = new BinaryReader(stream);
        // ReadInt32 runs first and consumes the prefix, then ReadBytes takes that many bytes; for
        // example, a prefix of 300 reads the next 300 bytes as one packet.
        byte[] data = reader.ReadBytes(reader.ReadInt32());
        return (Packet)new BinaryFormatter().Deserialize(new MemoryStream(data));
    }
}

namespace ServerPackets
{
    [Serializable]
    public sealed class UserInformation : Packet
    {
        public uint ObjectID;
        public string Name;
        public ushort Level;
        public MirClass Class;
        public Point Location;
        public UserItem[] Inventory;
        public uint Gold;
        public List<ClientMagic> Magics = new List<ClientMagic>();
        /// <summary>
        /// This is the table the client binds received items against, matching each item's
        /// ItemIndex to an entry's Index.
        /// </summary>
        public List<ItemInfo> ItemInfoList = new List<ItemInfo>();
        public List<ClientRecipeInfo> RecipeInfoList = new List<ClientRecipeInfo>();
        public List<string> GroupList = new List<string>();
        /// <summary>
        /// Indexed by Attribute.
        /// </summary>
        public int[] AttributeLevels, AttributePoints, AttributeExperience;
        public int UnspentPoints;
    }

    [Serializable]
    public sealed class MapInformation : Packet
    {
        public string Title;
        public int Width, Height, MiniMap;
        public List<ObjectInfo> Objects = new List<ObjectInfo>();
    }

    [Serializable]
    public sealed class UserInventory : Packet
    {
        /// <summary>
        /// The client swaps in this whole array and the gold rather than patching single slots.
        /// </summary>
        public UserItem[] Inventory;
        public uint Gold;
    }

    [Serializable]
    public sealed class UserAttributes : Packet
    {
        public int[] AttributePoints;
        public int UnspentPoints;
    }

    [Serializable]
    public sealed class PlayerInspect : Packet
    {
        public string Name;
        public ushort Level;
        public MirClass Class;
        public UserItem[] Equipment;
    }

    [Serializable]
    public sealed class CastleList : Packet
    {
        public List<ClientCastleInfo> Castles = new List<ClientCastleInfo>();
    }

    [Serializable]
    public sealed class CastleStatus : Packet
    {
        public int CastleIndex, PlayerCastleIndex, MemberCount, OnlineCount, SecondsRemaining;
        public string CastleName, OwnerGuildName;
        public ushort MinLevel;
        public bool CanJoin, CanLeave, CanClaim, WarActive;
    }

    [Serializable]
    public sealed class CastleWarUpdate : Packet
    {
        public string CastleName;
        public bool WarActive;
        public int SecondsRemaining;
        public List<CastleWarScore> Scores = new List<CastleWarScore>();
    }

    [Serializable]
    public sealed class CastleActionResult : Packet
    {
        public string Message;
    }

    [Serializable]
    public sealed class CraftItem : Packet
    {
        public bool Success;
    }
}

namespace ClientPackets
{
    [Serializable]
    public sealed class Inspect : Packet
    {
        public uint ObjectID;
    }

    [Serializable]
    public sealed class RequestCastleInfo : Packet
    {
        public int CastleIndex;
    }

    [Serializable]
    public sealed class JoinCastle : Packet
    {
        public int CastleIndex;
    }

    [Serializable]
    public sealed class LeaveCastle : Packet
    {
    }

    [Serializable]
    public sealed class ClaimCastle : Packet
    {
        public int CastleIndex;
    }

    /// <summary>
    /// It has the same name as ServerPackets.CraftItem, and only the namespace tells them apart,
    /// which is why the code refers to them through the S and C aliases.
    /// </summary>
    [Serializable]
    public sealed class CraftItem : Packet
    {
        public ulong UniqueID;
        public ushort Count;
        public int[] Slots;
    }

    [Serializable]
    public sealed class MagicKey : Packet
    {
        public string Name;
        public byte Key;
    }

    [Serializable]
    public sealed class AttributeDeltas : Packet
    {
        /// <summary>
        /// Indexed by Attribute.
        /// </summary>
        public int[] Deltas;
    }
}
