/*
 * Owns every dialog as a child control and routes three inputs into them: packets handed over by
 * Network.Process each frame, mouse events and keys. Server state lands in statics (Gold, the item
 * and recipe tables, MapObject.User) that the dialogs read while drawing. UserInformation has to
 * arrive before UserInventory or UserAttributes, because those write into User. ActiveControl is
 * kept from press to release, so a click needs both on the same control, and the hint for the
 * control under the mouse draws last.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Client.MirControls;
using Client.MirGraphics;
using Client.MirObjects;
using Client.MirScenes.Dialogs;
using S = ServerPackets;

namespace Client.MirScenes
{
    /// <summary>
    /// The whole window: the map and every dialog. It routes the server's packets, the mouse and the keys.
    /// </summary>
    public sealed class GameScene : MirControl
    {
        /// <summary>
        /// The constructor sets this, and dialogs and panels reach the live scene through it.
        /// </summary>
        public static GameScene Scene;
        public static MirItemCell SelectedCell;
        public static uint Gold;
        public static List<ClientRecipeInfo> RecipeInfoList = new List<ClientRecipeInfo>();
        public static List<ItemInfo> ItemInfoList = new List<ItemInfo>();

        public static UserObject User
        {
            get { return MapObject.User; }
            set { MapObject.User = value; }
        }

        public MapControl MapControl;
        public CharacterDialog MainCharacterDialog;
        public InspectDialog InspectDialog;
        public CastleDialog CastleDialog;
        public CraftDialog CraftDialog;
        public SkillDialog SkillDialog;
        public MiniMapDialog MiniMapDialog;
        public BigMapDialog BigMapDialog;
        public InventoryDialog InventoryDialog;
        public BeltDialog BeltDialog;
        public ChatDialog ChatDialog;

        private readonly Font _hintFont = new Font(Settings.FontName, 8F);
        private Point _mouse, _dragOffset;

        public GameScene()
        {
            Scene = this;
            SelectedCell = null;
            Size = new Size(Settings.ScreenWidth, Settings.ScreenHeight);

            // Child order is draw order. Later children draw over earlier ones and, because
            // ControlAt searches from the end, get the mouse first, so the chat and belt sit above
            // the map.
            MapControl = new MapControl { Parent = this };
            MainCharacterDialog = new CharacterDialog { Parent = this, Visible = false };
            InspectDialog = new InspectDialog { Parent = this, Visible = false };
            CastleDialog = new CastleDialog { Parent = this, Visible = false };
            CraftDialog = new CraftDialog { Parent = this, Visible = false };
            SkillDialog = new SkillDialog { Parent = this, Visible = false };
            MiniMapDialog = new MiniMapDialog { Parent = this };
            BigMapDialog = new BigMapDialog { Parent = this, Visible = false };
            InventoryDialog = new InventoryDialog { Parent = this, Visible = false };
            BeltDialog = new BeltDialog { Parent = this };
            ChatDialog = new ChatDialog { Parent = this };
        }

        /// <summary>
        /// Gives the item the ItemInfo of its kind, so that items of one kind share one ItemInfo.
        /// </summary>
        public static void Bind(UserItem item)
        {
            // If no entry in ItemInfoList has a matching Index, Info stays null and the item's
            // cell draws nothing.
            item.Info = ItemInfoList.FirstOrDefault(x => x.Index == item.ItemIndex);
        }

        private static void Bind(UserItem[] items)
        {
            // A null array counts as empty, and null entries, which are empty slots, are skipped.
            foreach (UserItem item in items ?? Array.Empty<UserItem>())
                if (item != null) Bind(item);
        }

        public void Process()
        {
            MiniMapDialog.Process();
        }

        public void ProcessPacket(Packet p)
        {
            // Packets of any other type fall through and are ignored.
            switch (p)
            {
                case S.UserInformation x: UserInformation(x); break;
                case S.MapInformation x: MapInformation(x); break;
                case S.UserInventory x:
                    // The array is replaced whole and bound before the craft cells update, so
                    // those cells see items that already have their Info.
                    User.Inventory = x.Inventory;
                    Gold = x.Gold;
                    Bind(x.Inventory);
                    CraftDialog.UpdateCraftCells();
                    break;
                case S.UserAttributes x:
                    User.AttributePoints = x.AttributePoints;
                    User.UnspentPoints = x.UnspentPoints;
                    MainCharacterDialog.Refresh();
                    break;
                case S.PlayerInspect x:
                    Bind(x.Equipment);
                    InspectDialog.Display(x);
                    break;
                case S.CastleList x: CastleDialog.UpdateList(x.Castles); break;
                case S.CastleStatus x: CastleDialog.UpdateStatus(x); break;
                case S.CastleWarUpdate x: CastleDialog.UpdateWar(x); break;
                case S.CastleActionResult x: CastleDialog.ShowResult(x); break;
                case S.CraftItem x:
                    if (x.Success) CraftDialog.CraftCompleted();
                    else CraftDialog.CraftCanceled();
                    break;
            }
        }

        private void UserInformation(S.UserInformation p)
        {
            // The tables are taken before Bind runs, because Bind looks items up in ItemInfoList.
            // In the other order the inventory would be bound against the old table.
            ItemInfoList = p.ItemInfoList;
            RecipeInfoList = p.RecipeInfoList;
            GroupDialog.GroupList = p.GroupList;
            Gold = p.Gold;
            Bind(p.Inventory);
            // A new UserObject replaces the old one, and its Inventory is the packet's own array,
            // already bound.
            User = new UserObject
            {
                ObjectID = p.ObjectID,
                Name = p.Name,
                Race = ObjectType.Player,
                CurrentLocation = p.Location,
                Level = p.Level,
                Class = p.Class,
                Inventory = p.Inventory,
                Magics = p.Magics,
                AttributeLevels = p.AttributeLevels,
                AttributePoints = p.AttributePoints,
                AttributeExperience = p.AttributeExperience,
                UnspentPoints = p.UnspentPoints
            };
            MainCharacterDialog.Refresh();
        }

        private void MapInformation(S.MapInformation p)
        {
            MapControl.Title = p.Title;
            MapControl.Width = p.Width;
            MapControl.Height = p.Height;
            MapControl.MiniMap = p.MiniMap;

            MapControl.Objects.Clear();
            foreach (ObjectInfo info in p.Objects)
            {
                // The class is chosen by Race: a Player gives a PlayerObject, an NPC gives an
                // NPCObject with its quest icon and quests, and anything else gives a plain
                // MapObject.
                MapObject o = info.Race == ObjectType.Player ? new PlayerObject()
                    : info.Race == ObjectType.NPC ? new NPCObject { QuestIcon = info.QuestIcon, Quests = info.Quests }
                    : new MapObject();
                o.ObjectID = info.ObjectID;
                o.Name = info.Name;
                o.CurrentLocation = info.Location;
                o.Race = info.Race;
                o.Dead = info.Dead;
                o.AI = info.AI;
                MapControl.Objects.Add(o);
            }
            // The user is added back after the clear, last in the list, once UserInformation has
            // created it.
            if (User != null) MapControl.Objects.Add(User);
        }

        public void KeyDown(KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.V: MiniMapDialog.Toggle(); break;
                case Keys.B: BigMapDialog.Toggle(); break;
                case Keys.I: Toggle(InventoryDialog); break;
                case Keys.C: Toggle(MainCharacterDialog); break;
                case Keys.S: SkillDialog.Toggle(); break;
                case Keys.K:
                    if (CastleDialog.Visible) CastleDialog.Hide();
                    else CastleDialog.Show();
                    break;
            }
        }

        /// <summary>
        /// This goes through the virtual Show and Hide, so a dialog that overrides them runs its
        /// own code rather than only flipping Visible.
        /// </summary>
        private static void Toggle(MirControl dialog)
        {
            if (dialog.Visible) dialog.Hide();
            else dialog.Show();
        }

        /// <summary>
        /// The pressed control and each Sort control above it come to the front; a Movable one drags.
        /// </summary>
        public void MouseDown(MouseEventArgs e)
        {
            ActiveControl = ControlAt(e.Location);
            // For a press on a cell in the bag: the cell has no Sort but the bag has, so the bag
            // moves to the end of the scene's children and draws on top.
            for (MirControl c = ActiveControl; c != null; c = c.Parent)
                if (c.Sort) c.BringToFront();
            if (ActiveControl != null)
                _dragOffset = new Point(e.X - ActiveControl.Location.X, e.Y - ActiveControl.Location.Y);
        }

        public void MouseMove(MouseEventArgs e)
        {
            if (ActiveControl != null && ActiveControl.Movable)
                ActiveControl.Location = new Point(e.X - _dragOffset.X, e.Y - _dragOffset.Y);
            // This is updated on every move, since button hover images and the hint both read it.
            MouseControl = ControlAt(e.Location);
            _mouse = e.Location;
        }

        /// <summary>
        /// A press and release on the same control clicks it.
        /// </summary>
        public void MouseUp(MouseEventArgs e)
        {
            MirControl control = ControlAt(e.Location);
            // Releasing over a different control, after dragging off the pressed one, clicks
            // nothing.
            if (control != null && control == ActiveControl)
                control.OnClick(e);
            ActiveControl = null;
        }

        public override void Draw()
        {
            base.Draw();
            string hint = MouseControl?.Hint;
            if (string.IsNullOrEmpty(hint)) return;
            // The hint box sits 16 pixels right of and below the mouse and is sized to the
            // measured text. It is drawn after base.Draw, so it covers every dialog.
            Rectangle bounds = new Rectangle(new Point(_mouse.X + 16, _mouse.Y + 16), TextRenderer.MeasureText(hint, _hintFont));
            DXManager.Graphics.FillRectangle(Brushes.Black, bounds);
            TextRenderer.DrawText(DXManager.Graphics, hint, _hintFont, bounds, Color.White);
        }
    }
}
