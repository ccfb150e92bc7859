/*
 * Client-side map objects are built from the server's ObjectInfo. User is the single static player
 * object, which GameScene replaces on each UserInformation packet and other code reads.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Client.MirObjects
{
    public class MapObject
    {
        public static UserObject User;

        public uint ObjectID;
        public string Name;
        public Point CurrentLocation;
        public ObjectType Race;
        public bool Dead;
        public byte AI;
    }

    public class PlayerObject : MapObject
    {
    }

    public class NPCObject : MapObject
    {
        public QuestIcon QuestIcon;
        /// <summary>
        /// With checkLevel true, a quest needing level 10 is left out for a user at level 9. That
        /// path reads User, so User must be set.
        /// </summary>
        public List<ClientQuestInfo> Quests = new List<ClientQuestInfo>();

        /// <summary>
        /// The quests this NPC offers; with checkLevel, only those the user's level allows.
        /// </summary>
        public List<ClientQuestInfo> GetAvailableQuests(bool checkLevel) =>
            Quests.Where(q => !checkLevel || q.MinLevelNeeded <= User.Level).ToList();
    }

    public sealed class UserObject : PlayerObject
    {
        public ushort Level;
        public MirClass Class;
        public UserItem[] Inventory;
        public List<ClientMagic> Magics;
        /// <summary>
        /// Indexed by Attribute.
        /// </summary>
        public int[] AttributeLevels, AttributePoints, AttributeExperience;
        public int UnspentPoints;
    }
}
