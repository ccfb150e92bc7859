using System.Drawing;
using System.Windows.Forms;
using Client.MirGraphics;
using Client.MirObjects;
using Client.MirScenes;
using Client.MirScenes.Dialogs;

namespace Client.MirControls
{
    /// <summary>
    /// One item slot of the array that GridType names. The item's FriendlyName is its hint, standing in for the
    /// missing item art.
    /// </summary>
    public class MirItemCell : MirControl
    {
        public int ItemSlot;
        public MirGridType GridType;
        public bool Locked;
        public MLibrary Library = Libraries.Items;
        private readonly Font _font = new Font(Settings.FontName, 7F);

        private UserItem[] ItemArray
        {
            get
            {
                switch (GridType)
                {
                    case MirGridType.Inventory: return MapObject.User?.Inventory;
                    case MirGridType.Inspect: return InspectDialog.Items;
                    default: return CraftDialog.Slots;
                }
            }
        }

        public UserItem Item
        {
            get
            {
                UserItem[] items = ItemArray;
                return items != null && ItemSlot < items.Length ? items[ItemSlot] : null;
            }
            set { ItemArray[ItemSlot] = value; }
        }

        public UserItem ShadowItem
        {
            get { return GridType == MirGridType.CraftInventory ? CraftDialog.ShadowItems[ItemSlot] : null; }
            set { CraftDialog.ShadowItems[ItemSlot] = value; }
        }

        public override string Hint => (Item ?? ShadowItem)?.FriendlyName;

        /// <summary>
        /// In an inventory grid a left click picks the item up or puts it back, and a right click on a recipe
        /// item opens the craft dialog with it.
        /// </summary>
        public override void OnClick(MouseEventArgs e)
        {
            if (GridType == MirGridType.Inventory && e.Button == MouseButtons.Left)
                GameScene.SelectedCell = GameScene.SelectedCell == null && Item != null && !Locked ? this : null;
            else if (GridType == MirGridType.Inventory && Item != null && GameScene.Scene.CraftDialog.HasRecipe(Item.ItemIndex))
            {
                GameScene.Scene.CraftDialog.Show();
                GameScene.Scene.CraftDialog.RefreshCraftCells(Item);
            }
            base.OnClick(e);
        }

        /// <summary>
        /// The item, or the dimmed shadow item when empty, with its count; grey when locked.
        /// </summary>
        protected override void DrawControl()
        {
            UserItem item = Item ?? ShadowItem;
            if (item?.Info != null)
            {
                Library.Draw(item.Info.Image, DisplayLocation, Item == null ? Color.DimGray : Locked ? Color.Gray : Color.White, false);
                if (item.Count > 1)
                    TextRenderer.DrawText(DXManager.Graphics, item.Count.ToString(), _font, new Point(DisplayLocation.X, DisplayLocation.Y + Size.Height - 14), Color.Yellow);
            }
            if (GameScene.SelectedCell == this)
                DXManager.Graphics.DrawRectangle(Pens.Yellow, new Rectangle(DisplayLocation, Size));
        }
    }
}
