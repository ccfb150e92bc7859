/*
 * Shows another player's name, level, class and equipment in a movable window, keeping the
 * equipment in a static array indexed by EquipmentSlot. Display fills that array from a
 * PlayerInspect packet and shows the window, and Hide empties it again.
 */
using System.Drawing;
using Client.MirControls;
using Client.MirGraphics;
using Client.MirNetwork;
using Client.MirObjects;
using Client.MirSounds;
using System;
using ClientPackets;
using ServerPackets;

namespace Client.MirScenes.Dialogs
{
    public sealed class InspectDialog : MirImageControl
    {
        /// <summary>
        /// Sized by the count of EquipmentSlot names so each slot's integer value indexes it,
        /// matching the ItemSlot of that slot's cell.
        /// </summary>
        public static UserItem[] Items = new UserItem[Enum.GetNames(typeof(EquipmentSlot)).Length];

        public MirButton CloseButton;
        public MirLabel NameLabel;
        public MirItemCell[] Grid;
        
        public InspectDialog()
        {
            Index = 137;
            Library = Libraries.Prguse;

            Movable = true;
            Sort = true;

            // The right edge sits 28 px from the screen edge and the bottom meets the top of the
            // main character window, so that window must exist before this one is built.
            Location = new Point(Settings.ScreenWidth - Size.Width - 28, GameScene.Scene.MainCharacterDialog.Location.Y - Size.Height);

            NameLabel = new MirLabel
            {
                AutoSize = true,
                Parent = this,
                NotControl = true,
                Location = new Point(20, 6)
            };

            CloseButton = new MirButton
            {
                HoverIndex = 361,
                Index = 360,
                Location = new Point(241, 3),
                Library = Libraries.Prguse2,
                Parent = this,
                PressedIndex = 362,
                Sound = SoundList.ButtonA,
            };
            CloseButton.Click += (o, e) => Hide();

            // Grid has an entry for every slot, but only eight are created here; the rest stay
            // null, and Display skips them.
            Grid = new MirItemCell[Enum.GetNames(typeof(EquipmentSlot)).Length];
            Grid[(int)EquipmentSlot.Weapon] = CreateCell(EquipmentSlot.Weapon, new Point(293, 43));
            Grid[(int)EquipmentSlot.Armour] = CreateCell(EquipmentSlot.Armour, new Point(157, 69));
            Grid[(int)EquipmentSlot.Helmet] = CreateCell(EquipmentSlot.Helmet, new Point(157, 13));
            Grid[(int)EquipmentSlot.Shield] = CreateCell(EquipmentSlot.Shield, new Point(19, 43));
            Grid[(int)EquipmentSlot.Necklace] = CreateCell(EquipmentSlot.Necklace, new Point(87, 13));
            Grid[(int)EquipmentSlot.BraceletL] = CreateCell(EquipmentSlot.BraceletL, new Point(225, 13));
            Grid[(int)EquipmentSlot.BraceletR] = CreateCell(EquipmentSlot.BraceletR, new Point(87, 69));
            Grid[(int)EquipmentSlot.RingL] = CreateCell(EquipmentSlot.RingL, new Point(225, 69));
        }

        /// <summary>
        /// Every cell is locked at creation and uses the Inspect grid type.
        /// </summary>
        private MirItemCell CreateCell(EquipmentSlot slot, Point location)
        {
            return new MirItemCell 
            {
                ItemSlot = (int)slot,
                GridType = MirGridType.Inspect,
                Parent = this,
                Location = location,
                Size = new Size(60, 45),
                Locked = true
            };
        }

        public void Display(PlayerInspect p)
        {
            NameLabel.Text = $"{p.Name}  Lv.{p.Level}  {p.Class}";

            // Cleared first so slots missing from a shorter Equipment array do not keep the
            // previous player's items.
            Array.Clear(Items, 0, Items.Length);

            // Copies only up to the shorter of the two lengths.
            if (p.Equipment != null)
                for (int i = 0; i < p.Equipment.Length && i < Items.Length; i++)
                    Items[i] = p.Equipment[i];

            for (int i = 0; i < Grid.Length; i++)
            {
                if (Grid[i] == null) continue;
                Grid[i].Locked = true;
            }

            Show();
        }

        public override void Show()
        {
            Visible = true;
        }

        /// <summary>
        /// Items is static, so clearing it on hide leaves no old equipment behind for the next
        /// Display.
        /// </summary>
        public override void Hide()
        {
            base.Hide();
            Array.Clear(Items, 0, Items.Length);
        }
    }
}
