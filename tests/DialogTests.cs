/*
 * NUnit tests that drive the client's game scene the way a player would, through keys, clicks and
 * server packets passed to Receive. They then check dialog text, item-cell locks and the client
 * packets taken with Sent. Every fixture derives from SceneTest, which supplies Scene, GameScene,
 * World and these helpers. The tests depend on its starting world: the user Kael, his items,
 * magics and castles, and map objects such as Aldric with object ID 11. Where a test fakes a
 * server reply, it builds the reply from World the same way the server does.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Client;
using Client.MirControls;
using Client.MirObjects;
using Client.MirScenes;
using Client.MirScenes.Dialogs;
using NUnit.Framework;
using C = ClientPackets;
using S = ServerPackets;

namespace Tests
{
    /// <summary>
    /// Checks only the state left by the opening packets, with no key, click or further packet.
    /// </summary>
    public class StartTests : SceneTest
    {
        [Test]
        public void FirstPacketsGiveTheUserBoundItemsAndTheMapObjects()
        {
            Assert.AreEqual("Kael", GameScene.User.Name);
            UserItem[] hammers = GameScene.User.Inventory.Where(i => i?.ItemIndex == 2).ToArray();
            Assert.AreEqual(2, hammers.Length);
            Assert.AreEqual("Hammer", hammers[0].FriendlyName);
            // Both hammers hold the very same ItemInfo instance, and that instance is the
            // ItemInfoList entry with Index 2, so items are bound to the shared list entry.
            Assert.AreSame(hammers[0].Info, hammers[1].Info);
            Assert.AreSame(GameScene.ItemInfoList.Single(i => i.Index == 2), hammers[0].Info);

            // The client holds one object more than the server's map, and each NPC and player from
            // the map arrives as its own object class.
            Assert.AreEqual(World.Map.Objects.Count + 1, MapControl.Objects.Count);
            Assert.IsInstanceOf<NPCObject>(MapControl.Objects.Single(o => o.Name == "Elder"));
            Assert.IsInstanceOf<PlayerObject>(MapControl.Objects.Single(o => o.Name == "Aldric"));
        }
    }

    public class MiniMapTests : SceneTest
    {
        /// <summary>
        /// The dot of an object at map pixel (x, y) of the drawn view: white, blue, green, red or none.
        /// </summary>
        private string Dot(Bitmap screen, float x, float y)
        {
            Point at = Scene.MiniMapDialog.DisplayLocation;
            Color c = screen.GetPixel(at.X + 10 + (int)x, at.Y + 26 + (int)y);
            return c.R > 100 && c.G > 100 && c.B > 100 ? "white" : c.B > 100 ? "blue" : c.G > 100 ? "green" : c.R > 100 ? "red" : "none";
        }

        /// <summary>
        /// Every test object stands on row 10 at column x, and the test reads each dot at pixel (x,
        /// 10), so it expects one pixel per cell on the 140 by 110 map below.
        /// </summary>
        private static ObjectInfo Info(string name, ObjectType race, int x) => new ObjectInfo { Name = name, Race = race, Location = new Point(x, 10) };

        [Test]
        public void DotsAreColouredByKindAndAnNpcWithAQuestGetsItsMarker()
        {
            ObjectInfo npc = Info("Elder", ObjectType.NPC, 50);
            npc.QuestIcon = QuestIcon.QuestionMarkB;
            npc.Quests.Add(new ClientQuestInfo { MinLevelNeeded = 22 });
            ObjectInfo farNpc = Info("Sage", ObjectType.NPC, 80);
            farNpc.Quests.Add(new ClientQuestInfo { MinLevelNeeded = 23 });
            ObjectInfo dead = Info("Deer", ObjectType.Monster, 100);
            dead.Dead = true;
            ObjectInfo tame = Info("Hound", ObjectType.Monster, 110);
            tame.AI = 6;

            S.MapInformation map = new S.MapInformation { Title = "Test", Width = 140, Height = 110 };
            map.Objects.AddRange(new[] { Info("Aldric", ObjectType.Player, 10), Info("Mira", ObjectType.Player, 20), Info("Wolf(Kael)", ObjectType.Monster, 30),
                                         Info("Hen", ObjectType.Monster, 40), npc, farNpc, Info("Gold", ObjectType.Item, 90), dead, tame });
            Receive(map);
            Bitmap screen = DrawScene();

            // Read in pairs: Aldric is white, Mira and Wolf(Kael) are blue, and Hen is red. Elder
            // and Sage are green, while the Gold item and the dead Deer have no dot. Hound, whose
            // AI is 6, is green even though it is a monster like Hen.
            CollectionAssert.AreEqual(new[] { "white", "blue", "blue", "red", "green", "green", "none", "none", "green" },
                new[] { 10, 20, 30, 40, 50, 80, 90, 100, 110 }.Select(x => Dot(screen, x, 10)));

            // Only Elder, which has a QuestIcon set, gets a marker label; Sage also has a quest
            // but no icon, so no label appears for it.
            MirLabel[] markers = Scene.MiniMapDialog.Controls.OfType<MirLabel>().Where(l => l.Text == "?" || l.Text == "!").ToArray();
            Assert.AreEqual(1, markers.Length);
            Assert.AreEqual("?", markers[0].Text);
            Assert.AreEqual(Color.DodgerBlue, markers[0].ForeColour);
        }

        [Test]
        public void ViewIsClampedAtTheImageEdge()
        {
            // The user stands 8 cells from the left of a 2-pixels-a-cell image, so the view starts at the
            // image's left edge and Aldric, 3 cells right of the user, sits 22 pixels in.
            Bitmap screen = DrawScene();
            // The view's top row is the user's pixel row less 55, at two pixels a cell, truncated
            // to a whole cell. For a user on row 38, (76 − 55) / 2 = 10.5 gives row 10, and row 38
            // then lies (38 − 10) × 2 = 56 pixels down.
            float viewY = (int)((GameScene.User.CurrentLocation.Y * 2 - 55) / 2F);
            Assert.AreEqual("white", Dot(screen, 22, (38 - viewY) * 2));
            Assert.AreEqual("none", Dot(screen, 22 + 54, (38 - viewY) * 2));

            // V hides the minimap, which has been shown until now, and B shows the big map.
            Key(Keys.V);
            Assert.IsFalse(Scene.MiniMapDialog.Visible);
            Key(Keys.B);
            Assert.IsTrue(Scene.BigMapDialog.Visible);
        }
    }
}

namespace Tests
{
    public class SkillTests : SceneTest
    {
        [Test]
        public void ListPagesAndDetailsTheUsersMagics()
        {
            SkillDialog dialog = Scene.SkillDialog;
            Key(Keys.S);
            Assert.AreEqual("1 / 2", dialog.PageLabel.Text);
            Assert.AreEqual("Fire Ball  Lv.3", dialog.SkillButtons[0].Text);
            StringAssert.EndsWith("Key: F1", dialog.SkillButtons[0].Hint);
            // The first magic's XP reads "300 (Max)", unlike the "current / needed" form shown by
            // Fire Wall below.
            StringAssert.EndsWith("XP: 300 (Max)", dialog.DetailLabel.Text);

            // A second Next on the last page stays on page 2.
            Click(dialog.NextButton);
            Click(dialog.NextButton);
            Assert.AreEqual("2 / 2", dialog.PageLabel.Text);
            // Page 2 holds fewer magics than there are buttons, so its third button is hidden.
            Assert.IsFalse(dialog.SkillButtons[2].Visible);

            Click(dialog.SkillButtons[1]);
            // Seven lines joined by \n in a fixed order; a magic with no key shows "None".
            Assert.AreEqual("Fire Wall\nLevel: 2\nMP Cost: 40\nCooldown: 8s\nRange: 6\nKey: None\nXP: 90 / 600", dialog.DetailLabel.Text);
            Assert.AreEqual(9, dialog.DetailIcon.Index);

            Click(dialog.PrevButton);
            Click(dialog.SkillButtons[2]);
            // The magic on the first page's third button shows "Self" in place of a range number.
            StringAssert.Contains("Range: Self", dialog.DetailLabel.Text);
        }

        [Test]
        public void AssignKeyMovesTheKeyFromAnotherMagicAndSendsIt()
        {
            SkillDialog dialog = Scene.SkillDialog;
            Key(Keys.S);
            Click(dialog.SkillButtons[3]);
            Click(dialog.AssignKeyButton);
            AssignKeyPanel panel = Scene.Controls.OfType<AssignKeyPanel>().Single();

            Click(panel.KeyButtons[10]);
            C.MagicKey sent = Sent<C.MagicKey>();
            Assert.AreEqual("Lightning", sent.Name);
            Assert.AreEqual(11, sent.Key);
            Assert.AreEqual(0, GameScene.User.Magics.Single(m => m.Name == "Push Back").Key);
            StringAssert.EndsWith("Key: Ctrl+F3", dialog.SkillButtons[3].Hint);
            StringAssert.Contains("Key: Ctrl+F3", dialog.DetailLabel.Text);
            // The key panel detaches itself once a key is chosen.
            Assert.IsNull(panel.Parent);
        }
    }

    public class CraftTests : SceneTest
    {
        private CraftDialog Craft => Scene.CraftDialog;

        /// <summary>
        /// Looks in the inventory dialog first, then the belt, so a test can find an item by
        /// UniqueID wherever it shows.
        /// </summary>
        private MirItemCell Cell(ulong uniqueID) => Scene.InventoryDialog.GetCell(uniqueID) ?? Scene.BeltDialog.GetCell(uniqueID);

        private void OpenSwordRecipe()
        {
            Key(Keys.I);
            // Right-clicking the recipe item, UniqueID 102, opens the craft dialog for that
            // recipe.
            Click(Cell(102), MouseButtons.Right);
        }

        [Test]
        public void RecipeItemToAutoFillToTheCraftPacket()
        {
            OpenSwordRecipe();
            Assert.IsTrue(Craft.Visible);
            Assert.AreEqual("Sword Recipe", Craft.RecipeLabel.Text);
            Assert.AreEqual("Success: 90%", Craft.PossibilityLabel.Text);
            Assert.AreEqual("Gold: 200", Craft.GoldLabel.Text);
            // Craft stays disabled until the grid is full; the refresh test below shows it turning
            // off again when a placement is lost.
            Assert.IsFalse(Craft.CraftButton.Enabled);

            Click(Craft.AutoFillButton);
            Assert.IsTrue(Craft.CraftButton.Enabled);
            // Auto-fill places 104 and 101 but not 103, and locks only the items it placed.
            Assert.IsTrue(Cell(104).Locked);
            Assert.IsFalse(Cell(103).Locked);
            Assert.IsTrue(Cell(101).Locked);

            Click(Craft.CraftButton);
            C.CraftItem sent = Sent<C.CraftItem>();
            Assert.AreEqual(102, sent.UniqueID);
            // Slots are inventory indices, tools first and ingredients after, which is the order
            // the server's Craft matches against recipe.Tools and then recipe.Ingredients: here 8,
            // 9 and 0.
            CollectionAssert.AreEqual(new[] { 8, 9, 0 }, sent.Slots);

            // A failed craft clears the grid and releases the locks.
            Receive(new S.CraftItem { Success = false });
            Assert.IsNull(Craft.Grid[0].Item);
            Assert.IsFalse(Cell(104).Locked);
        }

        [Test]
        public void DropsOfTheWrongItemTooFewOrAWornToolAreRefused()
        {
            GameScene.User.Inventory[9].Count = 2;
            OpenSwordRecipe();
            // Each of the three drops is refused: the grid cell stays empty and the item stays
            // unlocked.
            foreach (var drop in new[] { new { Item = 103UL, Cell = 0 }, new { Item = 107UL, Cell = 3 }, new { Item = 105UL, Cell = 3 } })
            {
                Click(Cell(drop.Item));
                Assert.AreSame(Cell(drop.Item), GameScene.SelectedCell);
                Click(Craft.Grid[drop.Cell]);
                Assert.IsNull(Craft.Grid[drop.Cell].Item);
                Assert.IsFalse(Cell(drop.Item).Locked);
                // A refused drop keeps the item selected, so this second click on it clears the
                // selection before the next drop.
                Click(Cell(drop.Item));
                Assert.IsNull(GameScene.SelectedCell);
            }

            // An accepted drop locks the item; clicking the filled grid cell takes it back out and
            // unlocks it.
            Click(Cell(104));
            Click(Craft.Grid[0]);
            Assert.AreEqual(104, Craft.Grid[0].Item.UniqueID);
            Assert.IsTrue(Cell(104).Locked);
            Click(Craft.Grid[0]);
            Assert.IsNull(Craft.Grid[0].Item);
            Assert.IsFalse(Cell(104).Locked);
        }

        [Test]
        public void InventoryRefreshDropsThePlacementWhoseItemIsGone()
        {
            OpenSwordRecipe();
            Click(Craft.AutoFillButton);
            // Clone gives a separate array, so nulling slot 9 changes only the packet, and the
            // client learns of the loss through Receive alone.
            UserItem[] inventory = (UserItem[])GameScene.User.Inventory.Clone();
            inventory[9] = null;
            Receive(new S.UserInventory { Inventory = inventory, Gold = 1000 });

            // The placement at grid cell 3 came from slot 9 and is dropped while the rest stay, so
            // two of the three selections remain and Craft turns disabled.
            Assert.IsNull(Craft.Grid[3].Item);
            Assert.AreEqual(104, Craft.Grid[0].Item.UniqueID);
            Assert.IsFalse(Craft.CraftButton.Enabled);
            Assert.AreEqual(2, Craft.Selected.Count);

            Key(Keys.I);
            DrawScene();
            Assert.IsFalse(Craft.Visible);
            Assert.IsFalse(Cell(104).Locked);
        }
    }
}

namespace Tests
{
    public class CastleTests : SceneTest
    {
        private CastleDialog Castles => Scene.CastleDialog;

        [Test]
        public void ListSelectStatusWarAndJoin()
        {
            // K opens the castle dialog and asks for index −1, which the server answers with the
            // castle list.
            Key(Keys.K);
            Assert.AreEqual(-1, Sent<C.RequestCastleInfo>().CastleIndex);

            S.CastleList list = new S.CastleList();
            list.Castles.Add(new ClientCastleInfo { Index = 1, Name = "North Keep" });
            list.Castles.Add(new ClientCastleInfo { Index = 3, Name = "River Tower" });
            Receive(list);
            // On receiving a list, the dialog requests the first listed castle's status by itself:
            // index 1.
            Assert.AreEqual(1, Sent<C.RequestCastleInfo>().CastleIndex);
            Assert.AreEqual("River Tower", Castles.CastleButtons[1].Text);
            // Only as many buttons show as there are castles.
            Assert.IsFalse(Castles.CastleButtons[2].Visible);

            Receive(new S.CastleStatus { CastleIndex = 1, CastleName = "North Keep", MinLevel = 10, OwnerGuildName = "Red Guild", MemberCount = 2, OnlineCount = 1, PlayerCastleIndex = -1 });
            Assert.AreEqual("North Keep\nMin Level: 10\nOwner: Red Guild\nMembers: 2 (1 online)\nYour Castle #: None", Castles.StatusLabel.Text);
            // CanJoin is left false in this status, so Join is disabled.
            Assert.IsFalse(Castles.JoinButton.Enabled);

            S.CastleWarUpdate war = new S.CastleWarUpdate { CastleName = "North Keep", WarActive = true, SecondsRemaining = 600 };
            war.Scores.Add(new CastleWarScore { CastleName = "North Keep", Kills = 12 });
            Receive(war);
            Assert.AreEqual("WAR @ North Keep\n600s left\nNorth Keep: 12", Castles.WarLabel.Text);

            Click(Castles.CastleButtons[1]);
            Assert.AreEqual(3, Sent<C.RequestCastleInfo>().CastleIndex);
            Receive(new S.CastleStatus { CastleIndex = 3, CastleName = "River Tower", PlayerCastleIndex = -1, CanJoin = true });
            Click(Castles.JoinButton);
            Assert.AreEqual(3, Sent<C.JoinCastle>().CastleIndex);

            Receive(new S.CastleActionResult { Message = "You joined River Tower." });
            // An action result makes the dialog ask again for the castle shown, 3, so its status
            // is refreshed.
            Assert.AreEqual(3, Sent<C.RequestCastleInfo>().CastleIndex);
        }

        [Test]
        public void WarTextIsKeptWhileTheLastWarIsActive()
        {
            Receive(new S.CastleStatus { CastleIndex = 2, WarActive = true, SecondsRemaining = 30 });
            Assert.AreEqual("WAR ACTIVE\n30s remaining", Castles.WarLabel.Text);
            Receive(new S.CastleWarUpdate { CastleName = "East Fort", WarActive = true, SecondsRemaining = 20 });
            Receive(new S.CastleStatus { CastleIndex = 2 });
            Assert.AreEqual("WAR @ East Fort\n20s left", Castles.WarLabel.Text);

            // Index −1 is the server's reply when it has no castles: the status text says so and
            // the war text stays.
            Receive(new S.CastleStatus { CastleIndex = -1 });
            Assert.AreEqual("No castles available.", Castles.StatusLabel.Text);
            Assert.AreEqual("WAR @ East Fort\n20s left", Castles.WarLabel.Text);

            Receive(new S.CastleWarUpdate { WarActive = false });
            Receive(new S.CastleStatus { CastleIndex = 2, WarActive = true, SecondsRemaining = 5 });
            Receive(new S.CastleStatus { CastleIndex = 2 });
            Assert.AreEqual("War: inactive", Castles.WarLabel.Text);
        }
    }

    public class InspectTests : SceneTest
    {
        /// <summary>
        /// Puts the click at the middle of map cell (x, y). MapControl's origin is the screen
        /// centre less half a cell less the user's cell times the cell size, so e.X − origin.X = x
        /// × 48 + 24. With a 1024-wide screen and the user at X 8, cell 11 is clicked at 512 + 3 ×
        /// 48 = 656. origin.X is then 512 − 24 − 384 = 104, and (656 − 104) / 48 = 11.5, which
        /// truncates to 11.
        /// </summary>
        private void RightClickCell(int x, int y)
        {
            Point user = GameScene.User.CurrentLocation;
            Click(new Point(Settings.ScreenWidth / 2 + (x - user.X) * MapControl.CellWidth, Settings.ScreenHeight / 2 + (y - user.Y) * MapControl.CellHeight), MouseButtons.Right);
        }

        [Test]
        public void RightClickOnAPlayerShowsTheirEquipment()
        {
            // Cell (11, 38) holds Aldric, whose object ID is 11.
            RightClickCell(11, 38);
            uint id = Sent<C.Inspect>().ObjectID;
            Assert.AreEqual(11, id);

            ObjectInfo aldric = World.Map.Objects.Single(o => o.ObjectID == id);
            // The reply is built from Aldric's map entry in the same way the server's Inspect
            // handler builds it.
            Receive(new S.PlayerInspect { Name = aldric.Name, Level = aldric.Level, Class = aldric.Class, Equipment = aldric.Equipment });
            InspectDialog dialog = Scene.InspectDialog;
            Assert.IsTrue(dialog.Visible);
            // Two spaces separate name, level and class; grid cells are indexed by EquipmentSlot,
            // and an empty slot has no item.
            Assert.AreEqual("Aldric  Lv.30  Warrior", dialog.NameLabel.Text);
            Assert.AreEqual("Battle Axe", dialog.Grid[(int)EquipmentSlot.Weapon].Item.FriendlyName);
            Assert.AreEqual("Bronze Helmet", dialog.Grid[(int)EquipmentSlot.Helmet].Hint);
            Assert.IsNull(dialog.Grid[(int)EquipmentSlot.Shield].Item);
            Assert.That(dialog.Location.Y, Is.GreaterThanOrEqualTo(0));

            // Closing hides the dialog and empties its grid, so a later inspect starts without
            // stale gear.
            Click(dialog.CloseButton);
            Assert.IsFalse(dialog.Visible);
            Assert.IsNull(dialog.Grid[(int)EquipmentSlot.Weapon].Item);
        }

        [Test]
        public void RightClickOnAnythingButAnotherPlayerSendsNothing()
        {
            // None of these four clicks may send anything, because MapControl.OnClick sends
            // Inspect only for a PlayerObject other than the user on the clicked cell.
            RightClickCell(12, 44);
            RightClickCell(17, 39);
            RightClickCell(8, 40);
            RightClickCell(20, 30);
            AssertNothingSent();
        }
    }

    public class CharacterTests : SceneTest
    {
        private CharacterDialog Character => Scene.MainCharacterDialog;

        [Test]
        public void RaisesStopWhenThePointsRunOutAndApplySendsTheDeltas()
        {
            // The user starts with 5 unspent points: four Strength raises and one Luck raise use
            // them, and the second Luck click is refused, leaving Luck at +1.
            Key(Keys.C);
            for (int i = 0; i < 4; i++)
                Click(Character.Rows[(int)Attribute.Strength].IncreaseButton);
            Click(Character.Rows[(int)Attribute.Luck].IncreaseButton);
            Click(Character.Rows[(int)Attribute.Luck].IncreaseButton);
            Assert.AreEqual("Points left: 0", Character.PointsLabel.Text);
            Assert.AreEqual("+1", Character.Rows[(int)Attribute.Luck].DeltaLabel.Text);
            AttributeRow strength = Character.Rows[(int)Attribute.Strength];
            Assert.AreEqual("+4", strength.DeltaLabel.Text);
            Assert.That(strength.IncreaseButton.Location.X, Is.GreaterThan(strength.DeltaLabel.Location.X + strength.DeltaLabel.Size.Width), "the delta shows beside the buttons");

            Click(Character.ApplyButton);
            // Deltas are in Attribute order, with Strength first and Luck sixth; the server clamps
            // each delta to the points left before adding it.
            CollectionAssert.AreEqual(new[] { 4, 0, 0, 0, 0, 1 }, Sent<C.AttributeDeltas>().Deltas);

            // The server's reply replaces the shown points and clears the pending deltas.
            Receive(new S.UserAttributes { AttributePoints = new[] { 24, 15, 25, 8, 6, 4 }, UnspentPoints = 0 });
            Assert.AreEqual("24", Character.Rows[(int)Attribute.Strength].PointsLabel.Text);
            Assert.AreEqual(string.Empty, Character.Rows[(int)Attribute.Strength].DeltaLabel.Text);
        }

        [Test]
        public void LowerStopsAtZero()
        {
            // One raise and then two lowers leave the delta at 0 rather than −1, and the 5 points
            // return.
            Key(Keys.C);
            AttributeRow row = Character.Rows[(int)Attribute.Agility];
            Click(row.IncreaseButton);
            Click(row.DecreaseButton);
            Click(row.DecreaseButton);
            Assert.AreEqual(0, row.Delta);
            Assert.AreEqual("Points left: 5", Character.PointsLabel.Text);
        }
    }
}
