// Stand-in for the game server, which can't run here: a console program on loopback that reads its world from
// an XML file, sends it to the client that connects, then answers each client packet from that state.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Xml.Serialization;
using C = ClientPackets;
using S = ServerPackets;

namespace Server
{
    public class Castle
    {
        public int Index, Online;
        public string Name, OwnerGuildName;
        public ushort MinLevel;
        public List<string> Members = new List<string>();
        public S.CastleWarUpdate War = new S.CastleWarUpdate();
    }

    public class World
    {
        public const int InventorySize = 30;

        public S.UserInformation User;
        public S.MapInformation Map;
        /// <summary>
        /// The ItemIndex of what each of User.RecipeInfoList makes, in the same order.
        /// </summary>
        public List<int> Products = new List<int>();
        public List<Castle> Castles = new List<Castle>();

        public static World Load(string path)
        {
            using (FileStream file = File.OpenRead(path))
            {
                World world = (World)new XmlSerializer(typeof(World)).Deserialize(file);
                Array.Resize(ref world.User.Inventory, InventorySize);
                return world;
            }
        }
    }

    public static class Program
    {
        private static World World;
        private static Stream Stream;
        private static readonly Random Random = new Random();

        public static void Main(string[] args)
        {
            World = World.Load(args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "World.xml"));
            TcpListener listener = new TcpListener(IPAddress.Loopback, 7000);
            listener.Start();
            Console.WriteLine("Listening on 127.0.0.1:7000");

            while (true)
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    Stream = client.GetStream();
                    try
                    {
                        Send(World.User);
                        Send(World.Map);
                        while (true) Process(Packet.Read(Stream));
                    }
                    catch (IOException)
                    {
                    }
                }
        }

        private static void Send(Packet p)
        {
            Packet.Write(Stream, p);
        }

        private static void Process(Packet p)
        {
            S.UserInformation user = World.User;
            switch (p)
            {
                case C.Inspect x:
                    ObjectInfo player = World.Map.Objects.Find(o => o.ObjectID == x.ObjectID && o.Race == ObjectType.Player);
                    if (player != null)
                        Send(new S.PlayerInspect { Name = player.Name, Level = player.Level, Class = player.Class, Equipment = player.Equipment });
                    break;
                case C.RequestCastleInfo x:
                    if (x.CastleIndex < 0)
                    {
                        Send(new S.CastleList { Castles = World.Castles.Select(c => new ClientCastleInfo { Index = c.Index, Name = c.Name }).ToList() });
                        if (World.Castles.Count == 0) Send(new S.CastleStatus { CastleIndex = -1 });
                        break;
                    }
                    Castle castle = World.Castles.Find(c => c.Index == x.CastleIndex);
                    if (castle == null) break;
                    Send(Status(castle));
                    castle.War.CastleName = castle.Name;
                    Send(castle.War);
                    break;
                case C.JoinCastle x:
                    castle = World.Castles.Find(c => c.Index == x.CastleIndex);
                    S.CastleStatus status = Status(castle);
                    if (status.CanJoin) castle.Members.Add(user.Name);
                    Result(status.CanJoin ? "You joined " + castle.Name + "."
                        : status.PlayerCastleIndex >= 0 ? "You are already in a castle."
                        : "You need level " + castle.MinLevel + " to join " + castle.Name + ".");
                    break;
                case C.LeaveCastle _:
                    castle = World.Castles.Find(c => c.Members.Contains(user.Name));
                    castle?.Members.Remove(user.Name);
                    Result(castle == null ? "You are in no castle." : "You left " + castle.Name + ".");
                    break;
                case C.ClaimCastle x:
                    castle = World.Castles.Find(c => c.Index == x.CastleIndex);
                    status = Status(castle);
                    if (status.CanClaim) castle.OwnerGuildName = user.Name;
                    Result(status.CanClaim ? "You claimed " + castle.Name + "."
                        : !status.CanLeave ? "You are not in " + castle.Name + "."
                        : castle.Name + " already has an owner.");
                    break;
                case C.CraftItem x:
                    Craft(x);
                    break;
                case C.MagicKey x:
                    foreach (ClientMagic magic in user.Magics)
                        if (magic.Name == x.Name) magic.Key = x.Key;
                        else if (magic.Key == x.Key) magic.Key = 0;
                    break;
                case C.AttributeDeltas x:
                    for (int i = 0; i < x.Deltas.Length && i < user.AttributePoints.Length; i++)
                    {
                        int delta = Math.Max(0, Math.Min(x.Deltas[i], user.UnspentPoints));
                        user.AttributePoints[i] += delta;
                        user.UnspentPoints -= delta;
                    }
                    Send(new S.UserAttributes { AttributePoints = user.AttributePoints, UnspentPoints = user.UnspentPoints });
                    break;
            }
        }

        private static void Result(string message)
        {
            Send(new S.CastleActionResult { Message = message });
        }

        private static S.CastleStatus Status(Castle castle)
        {
            Castle mine = World.Castles.Find(c => c.Members.Contains(World.User.Name));
            return new S.CastleStatus
            {
                CastleIndex = castle.Index,
                CastleName = castle.Name,
                MinLevel = castle.MinLevel,
                OwnerGuildName = castle.OwnerGuildName,
                MemberCount = castle.Members.Count,
                OnlineCount = castle.Online + (mine == castle ? 1 : 0),
                PlayerCastleIndex = mine?.Index ?? -1,
                CanJoin = World.User.Level >= castle.MinLevel && mine == null,
                CanLeave = mine == castle,
                CanClaim = mine == castle && string.IsNullOrEmpty(castle.OwnerGuildName),
                WarActive = castle.War.WarActive,
                SecondsRemaining = castle.War.SecondsRemaining
            };
        }

        /// <summary>
        /// The slots name the inventory item for each tool, then each ingredient. On success the ingredients
        /// and gold go and the product takes the first free bag slot; on any failure nothing is taken.
        /// </summary>
        private static void Craft(C.CraftItem p)
        {
            S.UserInformation user = World.User;
            UserItem[] inventory = user.Inventory;
            UserItem recipeItem = inventory.FirstOrDefault(i => i?.UniqueID == p.UniqueID);
            int index = recipeItem == null ? -1 : user.RecipeInfoList.FindIndex(r => r.Item.ItemIndex == recipeItem.ItemIndex);
            ClientRecipeInfo recipe = index < 0 ? null : user.RecipeInfoList[index];
            int free = Array.FindIndex(inventory, 6, i => i == null);

            bool success = recipe != null && free >= 0 && user.Gold >= recipe.Gold
                && p.Slots.Length == recipe.Tools.Count + recipe.Ingredients.Count;
            for (int i = 0; success && i < p.Slots.Length; i++)
            {
                UserItem item = p.Slots[i] >= 0 && p.Slots[i] < inventory.Length ? inventory[p.Slots[i]] : null;
                UserItem need = i < recipe.Tools.Count ? recipe.Tools[i] : recipe.Ingredients[i - recipe.Tools.Count];
                success = item != null && item.ItemIndex == need.ItemIndex
                    && (i < recipe.Tools.Count ? item.CurrentDura >= 1000 : item.Count >= need.Count);
            }
            success = success && Random.Next(100) < recipe.Chance;

            if (success)
            {
                for (int i = recipe.Tools.Count; i < p.Slots.Length; i++)
                {
                    UserItem item = inventory[p.Slots[i]];
                    item.Count -= recipe.Ingredients[i - recipe.Tools.Count].Count;
                    if (item.Count == 0) inventory[p.Slots[i]] = null;
                }
                user.Gold -= recipe.Gold;
                ItemInfo info = user.ItemInfoList.Find(x => x.Index == World.Products[index]);
                inventory[free] = new UserItem
                {
                    UniqueID = inventory.Max(i => i?.UniqueID ?? 0) + 1,
                    ItemIndex = info.Index,
                    CurrentDura = info.Durability,
                    MaxDura = info.Durability
                };
                Send(new S.UserInventory { Inventory = inventory, Gold = user.Gold });
            }
            Send(new S.CraftItem { Success = success });
        }
    }
}
