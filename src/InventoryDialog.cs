/*
 * Item cells bound to consecutive inventory slots are laid out in a grid sized from the slot count
 * and column count. The bag and the belt are two instances of this grid over different slot
 * ranges. Each cell reads its item live from the user's inventory, so the dialogs hold no item
 * state of their own.
 */
using System.Drawing;
using System.Linq;
using Client.MirControls;
using Client.MirGraphics;
using Client.MirSounds;

namespace Client.MirScenes.Dialogs
{
    /// <summary>
    /// The bag: inventory slots 6 and up, eight to a row, and the gold.
    /// </summary>
    public class InventoryDialog : MirImageControl
    {
        public MirItemCell[] Grid;
        public MirLabel GoldLabel;

        /// <summary>
        /// The protected constructor runs first, so Size is already set when the gold label and
        /// close button are placed from it.
        /// </summary>
        public InventoryDialog() : this(6, 24, 8)
        {
            Location = new Point(560, 160);
            Movable = true;
            Sort = true;

            GoldLabel = new MirLabel { Parent = this, NotControl = true, AutoSize = true, ForeColour = Color.Gold, Location = new Point(8, Size.Height - 20) };
            BeforeDraw += (o, e) => GoldLabel.Text = "Gold: " + GameScene.Gold;

            MirButton closeButton = new MirButton { Parent = this, Index = 360, HoverIndex = 361, PressedIndex = 362, Library = Libraries.Prguse2, Location = new Point(Size.Width - 22, 4), Sound = SoundList.ButtonA };
            closeButton.Click += (o, e) => Hide();
        }

        protected InventoryDialog(int firstSlot, int count, int columns)
        {
            DrawImage = false;
            AutoSize = false;
            // For the bag's 24 slots in 8 columns: the width is 8 × 40 + 16 = 336, there are (24 +
            // 7) / 8 = 3 rows, and the height is 3 × 36 + 52 = 160. The belt's single row gives 36
            // + 16 = 52.
            Size = new Size(columns * 40 + 16, (count + columns - 1) / columns * 36 + (firstSlot > 0 ? 52 : 16));
            new MirGeneratedBox(142, Size) { Parent = this };

            Grid = new MirItemCell[count];
            for (int i = 0; i < count; i++)
                Grid[i] = new MirItemCell
                {
                    ItemSlot = firstSlot + i,
                    GridType = MirGridType.Inventory,
                    Parent = this,
                    Size = new Size(36, 32),
                    Location = new Point(8 + i % columns * 40, (firstSlot > 0 ? 26 : 8) + i / columns * 36),
                    Border = true,
                    BorderColour = Color.DimGray
                };
        }

        /// <summary>
        /// Returns null when no cell holds that UniqueID. Empty cells never match, since their
        /// null-propagated ID is null.
        /// </summary>
        public MirItemCell GetCell(ulong uniqueID) => Grid.FirstOrDefault(x => x.Item?.UniqueID == uniqueID);
    }

    /// <summary>
    /// The belt: inventory slots 0-5, at the bottom of the screen.
    /// </summary>
    public sealed class BeltDialog : InventoryDialog
    {
        public BeltDialog() : base(0, 6, 6)
        {
            Location = new Point((Settings.ScreenWidth - Size.Width) / 2, Settings.ScreenHeight - Size.Height);
        }
    }
}
