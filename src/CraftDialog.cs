/*
 * Implements a crafting window that shows the recipe for a chosen item as a row of up to three
 * tool cells and a row of up to six ingredient cells, each showing a shadow of the required item.
 * RefreshCraftCells loads the recipe and its shadows, and the player then fills cells by clicking
 * with an inventory cell picked up or through AutoFill. Each placed item's source cell is locked
 * and recorded in Selected with the item's unique ID, and ClearGrid, CraftCanceled and
 * UpdateCraftCells undo those locks. RefreshCraftButton enables crafting once every shown cell is
 * filled and gold suffices, and CraftItem then sends the inventory indexes of the placed items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using Client.MirControls;
using Client.MirGraphics;
using Client.MirNetwork;
using Client.MirObjects;
using Client.MirSounds;
using C = ClientPackets;

namespace Client.MirScenes.Dialogs
{
    public sealed class CraftDialog : MirImageControl
    {
        /// <summary>
        /// Item the recipe was opened for; its ItemIndex keys the recipe lookup and its UniqueID is
        /// sent with the craft request.
        /// </summary>
        public UserItem RecipeItem;
        /// <summary>
        /// Recipe matched to RecipeItem, or null when none was found; AutoFill and CraftItem return
        /// at once while it is null, and RefreshCraftButton disables crafting.
        /// </summary>
        public ClientRecipeInfo Recipe;

        const int ToolCount = 3;
        const int IngredientCount = 6;
        static int TotalCount => ToolCount + IngredientCount; // 9 cells total

        /// <summary>
        /// Static per-cell arrays indexed like Grid; ClearGrid nulls both, and RefreshCraftCells
        /// writes the recipe requirements into ShadowItems.
        /// </summary>
        public static UserItem[] Slots = new UserItem[TotalCount];
        public static UserItem[] ShadowItems = new UserItem[TotalCount];

        public MirItemCell[] Grid;
        /// <summary>
        /// Maps each locked source cell (inventory or belt) to the UniqueID of the item it lent to
        /// the grid; every removal here must be paired with unlocking its key.
        /// </summary>
        public Dictionary<MirItemCell, ulong> Selected = new Dictionary<MirItemCell, ulong>();
        public MirButton CraftButton, AutoFillButton, CloseButton;

        // Recipe info labels
        public MirLabel RecipeLabel;
        public MirLabel PossibilityLabel;
        public MirLabel GoldLabel;
        public MirLabel MaterialsHeaderLabel;
        public MirLabel MaterialsLabel;

        // Built-in generated background for the craft box
        private MirGeneratedBox GeneratedBox;

        public CraftDialog()
        {
            DrawImage = false;
            AutoSize = false;
            Size = new Size(280, 250);
            Location = new Point(210, 210);
            Sort = true;
            Movable = true;

            BeforeDraw += CraftDialog_BeforeDraw;

            GeneratedBox = new MirGeneratedBox(142, Size)
            {
                Parent = this,
                Visible = true,
            };

            // Labels
            RecipeLabel = new MirLabel
            {
                AutoSize = true,
                Parent = this,
                Location = new Point(12, 8),
                Font = new Font(Settings.FontName, 10F, FontStyle.Bold),
                ForeColour = Color.BurlyWood,
                NotControl = true
            };
            PossibilityLabel = new MirLabel
            {
                AutoSize = true,
                ForeColour = Color.White,
                Parent = this,
                Location = new Point(12, 28),
                Font = new Font(Settings.FontName, 8F),
                NotControl = true
            };
            GoldLabel = new MirLabel
            {
                AutoSize = true,
                ForeColour = Color.Gold,
                Parent = this,
                Location = new Point(140, 28),
                Font = new Font(Settings.FontName, 8F),
                NotControl = true
            };
            MaterialsHeaderLabel = new MirLabel
            {
                AutoSize = true,
                ForeColour = Color.BurlyWood,
                Parent = this,
                Location = new Point(12, 120),
                Font = new Font(Settings.FontName, 8F, FontStyle.Bold),
                Text = "Materials needed:",
                NotControl = true
            };
            MaterialsLabel = new MirLabel
            {
                AutoSize = false,
                Size = new Size(250, 55),
                ForeColour = Color.White,
                Parent = this,
                Location = new Point(12, 138),
                Font = new Font(Settings.FontName, 8F),
                NotControl = true
            };

            // 9 grid cells: first 3 = tools row, last 6 = ingredient row
            Grid = new MirItemCell[TotalCount];
            // Cells 0..2 form the tool row at y 48 and cells 3..8 the ingredient row at y 78, both
            // on a 40 px pitch from x 12; for example cell 8 sits at (8 - 3) * 40 + 12 = 212. All
            // start hidden until a recipe reveals them.
            for (int i = 0; i < TotalCount; i++)
            {
                if (i < ToolCount)
                {
                    Grid[i] = new MirItemCell
                    {
                        ItemSlot = i,
                        GridType = MirGridType.CraftInventory,
                        Library = Libraries.Items,
                        Parent = this,
                        Size = new Size(35, 32),
                        Location = new Point((i % ToolCount) * 40 + 12, 48),
                        Border = true,
                        BorderColour = Color.Orange,
                        Visible = false,
                    };
                }
                else
                {
                    Grid[i] = new MirItemCell
                    {
                        ItemSlot = i,
                        GridType = MirGridType.CraftInventory,
                        Library = Libraries.Items,
                        Parent = this,
                        Size = new Size(35, 32),
                        Location = new Point((i - ToolCount) * 40 + 12, 78),
                        Border = true,
                        BorderColour = Color.Lime,
                        Visible = false,
                    };
                }
                // One handler serves every cell and reads the clicked cell from sender.
                Grid[i].Click += Grid_Click;
            }

            // Buttons
            CloseButton = new MirButton
            {
                Index = 360,
                HoverIndex = 361,
                PressedIndex = 362,
                Location = new Point(Size.Width - 23, 3),
                Library = Libraries.Prguse2,
                Parent = this,
                Sound = SoundList.ButtonA,
            };
            CloseButton.Click += (o, e) => Hide();

            AutoFillButton = new MirButton
            {
                Index = 226,
                PressedIndex = 227,
                DisabledIndex = 226,
                Location = new Point(30, 205),
                Library = Libraries.Prguse,
                Parent = this,
                Sound = SoundList.ButtonA,
                Text = "Auto Fill",
                CenterText = true
            };
            AutoFillButton.Click += (o, e) => AutoFill();

            CraftButton = new MirButton
            {
                Index = 226,
                PressedIndex = 227,
                DisabledIndex = 226,
                Location = new Point(150, 205),
                Library = Libraries.Prguse,
                Parent = this,
                Sound = SoundList.ButtonA,
                Text = "Craft",
                CenterText = true,
                Enabled = false,
                GrayScale = true
            };
            // The button starts disabled and grayed; after construction only RefreshCraftButton
            // and Reset change its enabled state.
            CraftButton.Click += (o, e) => CraftItem();
        }

        /// <summary>
        /// Keeps the window tied to the inventory: on the first draw where the inventory window is
        /// not visible it hides, which also clears the grid.
        /// </summary>
        private void CraftDialog_BeforeDraw(object sender, EventArgs e)
        {
            if (!GameScene.Scene.InventoryDialog.Visible)
                Hide();
        }

        private void Grid_Click(object sender, EventArgs e)
        {
            MirItemCell cell = (MirItemCell)sender;
            if (cell == null) return;

            // With nothing picked up, a click on a filled cell returns its item: every Selected
            // entry holding that UniqueID is unlocked and dropped, and the cell is emptied.
            if (GameScene.SelectedCell == null)
            {
                if (cell.Item != null)
                {
                    // ToList copies the matches first because the loop removes entries from
                    // Selected, which cannot change while it is being enumerated.
                    foreach (KeyValuePair<MirItemCell, ulong> pair in Selected.Where(x => x.Value == cell.Item.UniqueID).ToList())
                    {
                        pair.Key.Locked = false;
                        Selected.Remove(pair.Key);
                    }

                    cell.Item = null;
                    RefreshCraftButton();
                    UpdateMaterialsText();
                }
            }
            else
            {
                // A picked-up item can only go into a cell that shows a requirement, from an
                // unlocked inventory cell (a locked one is already lent to another grid cell),
                // into an empty cell whose required item has the same Info.
                if (cell.ShadowItem?.Info == null) return;
                if (GameScene.SelectedCell.GridType != MirGridType.Inventory || GameScene.SelectedCell.Locked) return;

                if (GameScene.SelectedCell.Item.Info != cell.ShadowItem.Info || cell.Item != null) return;

                // Ingredients (slot 3+): require count match
                if (cell.ItemSlot >= ToolCount)
                {
                    if (GameScene.SelectedCell.Item.Count < cell.ShadowItem.Count) return;
                    // Durability is compared only when the required ingredient is itself worn; for
                    // example a requirement at 500 of 1000 accepts items with CurrentDura of 500
                    // or more, while a full-durability requirement accepts any durability.
                    if (cell.ShadowItem.CurrentDura < cell.ShadowItem.MaxDura)
                        if (GameScene.SelectedCell.Item.CurrentDura < cell.ShadowItem.CurrentDura) return;
                }
                else if (GameScene.SelectedCell.Item.CurrentDura < 1000)
                {
                    // Tools are refused below 1000 current durability, whatever durability the
                    // requirement shows.
                    return;
                }

                // The grid cell references the same UserItem as the inventory cell; only the
                // source cell is locked and recorded.
                cell.Item = GameScene.SelectedCell.Item;

                Selected[GameScene.SelectedCell] = GameScene.SelectedCell.Item.UniqueID;
                GameScene.SelectedCell.Locked = true;
                // Clearing SelectedCell ends the pick-up once the item is placed.
                GameScene.SelectedCell = null;

                RefreshCraftButton();
                UpdateMaterialsText();
            }
        }

        /// <summary>
        /// Opens the inventory as well, because the BeforeDraw handler hides this window whenever
        /// the inventory is not visible.
        /// </summary>
        public override void Show()
        {
            Visible = true;
            GameScene.Scene.InventoryDialog.Show();
            BringToFront();
        }

        /// <summary>
        /// Hiding releases every lent item but keeps Recipe, the labels and cell visibility; Reset
        /// clears those too.
        /// </summary>
        public override void Hide()
        {
            ClearGrid();
            Visible = false;
        }

        public void Reset()
        {
            ClearGrid();
            Recipe = null;
            RecipeItem = null;
            RecipeLabel.Text = string.Empty;
            PossibilityLabel.Text = string.Empty;
            GoldLabel.Text = string.Empty;
            MaterialsLabel.Text = string.Empty;
            CraftButton.Enabled = false;
            for (int i = 0; i < Grid.Length; i++)
                Grid[i].Visible = false;
        }

        /// <summary>
        /// Unlocks every source cell before clearing Selected so no inventory cell stays locked,
        /// then empties the items and shadows of every cell and both static arrays.
        /// </summary>
        private void ClearGrid()
        {
            foreach (KeyValuePair<MirItemCell, ulong> pair in Selected)
                pair.Key.Locked = false;
            Selected.Clear();

            for (int i = 0; i < Grid.Length; i++)
            {
                Grid[i].Item = null;
                Grid[i].ShadowItem = null;
                Slots[i] = null;
                ShadowItems[i] = null;
            }
        }

        /// <summary>
        /// True when any synced recipe produces an item with this ItemIndex.
        /// </summary>
        public bool HasRecipe(int itemIndex) => GameScene.RecipeInfoList.Any(x => x.Item.ItemIndex == itemIndex);

        public void RefreshCraftCells(UserItem selectedItem)
        {
            // Switching to a different item drops all placed items; reopening the same item keeps
            // them, since the later loop resets only shadows and visibility, not cell items.
            bool same = RecipeItem != null && selectedItem != null && RecipeItem.ItemIndex == selectedItem.ItemIndex;
            if (!same) ClearGrid();

            RecipeItem = selectedItem;
            // SingleOrDefault expects at most one recipe per item index and throws if two match.
            Recipe = GameScene.RecipeInfoList.SingleOrDefault(x => x.Item.ItemIndex == selectedItem.ItemIndex);

            // Without recipe data only the labels are updated before returning.
            if (Recipe == null)
            {
                RecipeLabel.Text = selectedItem?.FriendlyName ?? string.Empty;
                PossibilityLabel.Text = "No recipe data";
                GoldLabel.Text = string.Empty;
                MaterialsLabel.Text = "Recipe not synced from server.";
                return;
            }

            // Bind recipe items so cell icons and names are populated
            if (Recipe.Item?.Info == null) GameScene.Bind(Recipe.Item);
            foreach (UserItem t in Recipe.Tools) if (t.Info == null) GameScene.Bind(t);
            foreach (UserItem ing in Recipe.Ingredients) if (ing.Info == null) GameScene.Bind(ing);

            // Falls back to the selected item's name when binding left the recipe output without
            // Info.
            RecipeLabel.Text = (Recipe.Item.Info != null) ? Recipe.Item.FriendlyName : selectedItem.FriendlyName;
            PossibilityLabel.Text = $"Success: {Recipe.Chance}%";
            GoldLabel.Text = $"Gold: {Recipe.Gold}";

            // Clear all cells first, then show only what this recipe needs
            for (int i = 0; i < TotalCount; i++)
            {
                Grid[i].ShadowItem = null;
                ShadowItems[i] = null;
                Grid[i].Visible = false;
            }

            // Tool cells: slots 0..ToolCount-1
            for (int i = 0; i < Recipe.Tools.Count && i < ToolCount; i++)
            {
                // Tools beyond the third and ingredients beyond the sixth get no cell, so a recipe
                // with four tools shows only three tool cells.
                ShadowItems[i] = Recipe.Tools[i];
                Grid[i].ShadowItem = Recipe.Tools[i];
                Grid[i].Visible = true;
            }

            // Ingredient cells: slots ToolCount..ToolCount+IngredientCount-1
            for (int i = 0; i < Recipe.Ingredients.Count && i < IngredientCount; i++)
            {
                int slot = ToolCount + i;
                ShadowItems[slot] = Recipe.Ingredients[i];
                Grid[slot].ShadowItem = Recipe.Ingredients[i];
                Grid[slot].Visible = true;
            }

            // The text and button state are rebuilt after the shadows change because both read the
            // grid.
            UpdateMaterialsText();
            RefreshCraftButton();
            BringToFront();
        }

        /// <summary>
        /// Builds one line per required tool and ingredient in recipe order, ticked when filled;
        /// ingredient lines also show placed/needed, so a stack of 8 in a cell that needs 5 reads
        /// "[OK] Name  8/5".
        /// </summary>
        private void UpdateMaterialsText()
        {
            if (Recipe == null) { MaterialsLabel.Text = string.Empty; return; }

            var lines = new List<string>();

            // Fixed tool slots
            for (int i = 0; i < Recipe.Tools.Count; i++)
            {
                UserItem tool = Recipe.Tools[i];
                // An unbound item falls back to its item index so the line is never blank.
                string name = tool.Info?.FriendlyName ?? $"Item#{tool.ItemIndex}";
                bool filled = i < Grid.Length && Grid[i].Item != null;
                lines.Add((filled ? "[OK]" : "[ ]") + " Tool: " + name);
            }

            // Ingredient slots with count comparison
            for (int i = 0; i < Recipe.Ingredients.Count; i++)
            {
                UserItem ing = Recipe.Ingredients[i];
                string name = ing.Info?.FriendlyName ?? $"Item#{ing.ItemIndex}";
                int slot = ToolCount + i;
                // Ingredients beyond the grid's capacity count as 0 placed.
                int placed = (slot < Grid.Length && Grid[slot].Item != null) ? Grid[slot].Item.Count : 0;
                lines.Add((placed >= ing.Count ? "[OK]" : "[ ]") + " " + name + "  " + placed + "/" + ing.Count);
            }

            MaterialsLabel.Text = lines.Count > 0 ? string.Join("\n", lines) : "(No materials listed for this recipe)";
        }

        /// <summary>
        /// Drops each placement whose source cell no longer holds the same item, or whose item's
        /// MaxDura is above 1000 and CurrentDura has fallen below 1000; for example a 5000-max tool
        /// at 900 is released. The grid cell holding that ID is emptied and the source unlocked,
        /// then RefreshCraftCells with the same RecipeItem redraws while keeping the remaining
        /// placements.
        /// </summary>
        public void UpdateCraftCells()
        {
            // Removals are collected and applied after the loop because Selected cannot be
            // modified while its keys are enumerated.
            List<MirItemCell> removedCells = new List<MirItemCell>();

            foreach (MirItemCell cell in Selected.Keys)
            {
                ulong id = Selected[cell];

                if (cell.Item == null || cell.Item.UniqueID != id || (cell.Item.MaxDura > 1000 && cell.Item.CurrentDura < 1000))
                {
                    MirItemCell gridCell = GetCell(id);
                    if (gridCell != null)
                        gridCell.Item = null;

                    cell.Locked = false;
                    removedCells.Add(cell);
                }
            }

            foreach (MirItemCell cell in removedCells)
                Selected.Remove(cell);

            if (RecipeItem != null)
                RefreshCraftCells(RecipeItem);
        }

        /// <summary>
        /// Returns the first grid cell holding an item with this UniqueID, or null.
        /// </summary>
        private MirItemCell GetCell(ulong id)
        {
            for (int i = 0; i < Grid.Length; i++)
            {
                if (Grid[i].Item != null && Grid[i].Item.UniqueID == id)
                    return Grid[i];
            }
            return null;
        }

        /// <summary>
        /// Fills each visible, empty cell that shows a requirement with the first inventory item
        /// that matches its Info, passes the same count and durability rules as a manual click, is
        /// not already in Selected, and has a cell in the inventory or belt window to lock. Unlike
        /// a click, belt cells qualify and the source cell's Locked flag is not checked.
        /// </summary>
        private void AutoFill()
        {
            if (Recipe == null) return;

            for (int i = 0; i < Grid.Length; i++)
            {
                // Skip hidden cells, cells without a shadow and cells already filled
                if (!Grid[i].Visible || Grid[i].ShadowItem?.Info == null || Grid[i].Item != null)
                    continue;

                for (int j = 0; j < MapObject.User.Inventory.Length; j++)
                {
                    // Skip cells with nothing in them
                    if (MapObject.User.Inventory[j] == null) continue;

                    // Skip items of the wrong type
                    if (MapObject.User.Inventory[j].Info != Grid[i].ShadowItem.Info) continue;

                    // Skip items already claimed by another dialog cell
                    if (Selected.Values.Contains(MapObject.User.Inventory[j].UniqueID)) continue;

                    // Check dura & count
                    if (i >= ToolCount)
                    {
                        if (MapObject.User.Inventory[j].Count < Grid[i].ShadowItem.Count) continue;
                        if (Grid[i].ShadowItem.CurrentDura < Grid[i].ShadowItem.MaxDura)
                            if (MapObject.User.Inventory[j].CurrentDura < Grid[i].ShadowItem.CurrentDura) continue;
                    }
                    else if (MapObject.User.Inventory[j].CurrentDura < 1000)
                    {
                        continue;
                    }

                    // Skip items that have no inventory or belt cell
                    MirItemCell cell = GameScene.Scene.InventoryDialog.GetCell(MapObject.User.Inventory[j].UniqueID)
                                    ?? GameScene.Scene.BeltDialog.GetCell(MapObject.User.Inventory[j].UniqueID);
                    if (cell == null) continue;

                    Grid[i].Item = MapObject.User.Inventory[j];
                    Selected[cell] = MapObject.User.Inventory[j].UniqueID;
                    cell.Locked = true;
                    // Stopping at the first match gives each grid cell at most one item.
                    break;
                }
            }

            RefreshCraftButton();
            UpdateMaterialsText();
        }

        /// <summary>
        /// Enables crafting only when no visible cell with a requirement is empty and
        /// GameScene.Gold covers Recipe.Gold; GrayScale is set to the opposite of Enabled.
        /// </summary>
        private void RefreshCraftButton()
        {
            if (Recipe == null)
            {
                CraftButton.Enabled = false;
                CraftButton.GrayScale = true;
                return;
            }

            bool allFilled = true;
            for (int i = 0; i < Grid.Length; i++)
            {
                if (Grid[i].Visible && Grid[i].ShadowItem != null && Grid[i].Item == null)
                {
                    allFilled = false;
                    break;
                }
            }

            allFilled = allFilled && GameScene.Gold >= Recipe.Gold;
            CraftButton.Enabled = allFilled;
            CraftButton.GrayScale = !allFilled;
        }

        /// <summary>
        /// Maps each filled grid cell, in grid order, to the index of the same UserItem object in
        /// the inventory array.
        /// </summary>
        private void CraftItem()
        {
            if (Recipe == null || RecipeItem == null || !CraftButton.Enabled) return;

            int totalSlots = Recipe.Tools.Count + Recipe.Ingredients.Count;
            int[] invSlots = new int[totalSlots];
            int count = 0;

            for (int i = 0; i < Grid.Length; i++)
            {
                if (Grid[i].Item == null) continue;

                for (int j = 0; j < MapObject.User.Inventory.Length; j++)
                {
                    if (MapObject.User.Inventory[j] != Grid[i].Item) continue;
                    invSlots[count++] = j;
                    break;
                }
            }

            // The request is sent only when every listed tool and ingredient was found; for
            // example a recipe with 2 tools and 3 ingredients needs 5 indexes, and if one item is
            // no longer in the inventory only 4 are found, so nothing is sent.
            if (count != totalSlots) return;

            // Count is fixed at one craft per request.
            Network.Enqueue(new C.CraftItem
            {
                UniqueID = RecipeItem.UniqueID,
                Count = 1,
                Slots = invSlots
            });
        }

        /// <summary>
        /// Returns all lent items and empties the cells but, unlike Hide, keeps the recipe and its
        /// shadows so the player can refill them.
        /// </summary>
        public void CraftCanceled()
        {
            foreach (KeyValuePair<MirItemCell, ulong> pair in Selected)
                pair.Key.Locked = false;

            Selected.Clear();

            for (int i = 0; i < Grid.Length; i++)
                Grid[i].Item = null;

            RefreshCraftButton();
            UpdateMaterialsText();
        }

        /// <summary>
        /// Hide clears the grid and unlocks every source cell.
        /// </summary>
        public void CraftCompleted()
        {
            Hide();
        }
    }

}
