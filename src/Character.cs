/*
 * Builds the attribute allocation dialog, in which each attribute gets a row that shows the user's
 * values and holds a pending point delta. CharacterDialog creates one row per Attribute value,
 * main rows up to Intelligence and secondary rows after it. PointsLeft is the user's unspent
 * points minus the sum of all row deltas. Raise and lower clicks change a row's delta and redraw
 * that row, and through the parent they also redraw the points-left label. Apply sends all deltas
 * in row order; they return to zero only through Update(true), as called by Refresh and the row
 * constructors.
 */
using Client.MirControls;
using Client.MirGraphics;
using Client.MirObjects;
using Client.MirSounds;
using Client.MirNetwork;
using S = ServerPackets;
using C = ClientPackets;
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Client.MirScenes.Dialogs
{
    /// <summary>
    /// Row for a main attribute: name, level, points, a yellow pending delta, stacked raise and
    /// lower buttons, then experience. X positions chain from LevelLabel, so moving it shifts points
    /// (95), delta (135), the buttons (175) and experience (205) with it.
    /// </summary>
    public sealed class MainAttributeRow : AttributeRow
    {
        public MainAttributeRow(Attribute attribute) : base(attribute)
        {
            Type = attribute;
            DrawImage = false;

            Size = new Size(353, 24);

            // This name label is kept in no field; it shows the enum name and Update does not
            // touch it.
            new MirLabel
            {
                AutoSize = true,
                Parent = this,
                NotControl = true,
                Text = attribute.ToString()
            };

            LevelLabel = new MirLabel
            {
                AutoSize = true,
                Parent = this,
                NotControl = true,
                Location = new Point(45, 0)
            };

            PointsLabel = new MirLabel
            {
                AutoSize = true,
                Parent = this,
                NotControl = true,
                Location = new Point(LevelLabel.Location.X + 50, 0)
            };

            DeltaLabel = new MirLabel
            {
                AutoSize = true,
                Parent = this,
                NotControl = true,
                Location = new Point(PointsLabel.Location.X + 40, 0),
                ForeColour = Color.Yellow
            };

            IncreaseButton = new MirButton
            {
                Index = 1,
                Location = new Point(DeltaLabel.Location.X + 40, 0),
                Library = Libraries.Prguse,
                Parent = this,
                PressedIndex = 2,
                Sound = SoundList.ButtonA
            };
            IncreaseButton.Click += (o, e) => Increase();

            DecreaseButton = new MirButton
            {
                Index = 3,
                Location = new Point(IncreaseButton.Location.X, 11),
                Library = Libraries.Prguse,
                Parent = this,
                PressedIndex = 4,
                Sound = SoundList.ButtonA
            };
            DecreaseButton.Click += (o, e) => Decrease();

            // Placed relative to the buttons, at 175 + 30 = 205.
            ExperienceLabel = new MirLabel
            {
                AutoSize = true,
                Parent = this,
                NotControl = true,
                Location = new Point(IncreaseButton.Location.X + 30, 0)
            };

            // Fills the labels at once with the delta cleared; when built by CharacterDialog the
            // row has no parent yet, so the points-left label is not touched here.
            Update(true);
        }
    }

    /// <summary>
    /// Row for a secondary attribute: name, points, an orange pending delta and the raise and lower
    /// buttons. It has no level or experience label, so those fields stay null and Update skips
    /// them.
    /// </summary>
    public sealed class SecondaryAttributeRow : AttributeRow
    {
        public SecondaryAttributeRow(Attribute attribute) : base(attribute)
        {
            Type = attribute;
            DrawImage = false;

            Size = new Size(353, 24);

            new MirLabel
            {
                AutoSize = true,
                Parent = this,
                NotControl = true,
                Text = attribute.ToString()
            };

            // Points sit at 55, the delta at 55 + 35 = 90 and the buttons at 90 + 40 = 130.
            PointsLabel = new MirLabel
            {
                AutoSize = true,
                Parent = this,
                NotControl = true,
                Location = new Point(55, 0)
            };

            DeltaLabel = new MirLabel
            {
                AutoSize = true,
                Parent = this,
                NotControl = true,
                Location = new Point(PointsLabel.Location.X + 35, 0),
                ForeColour = Color.Orange
            };

            IncreaseButton = new MirButton
            {
                Index = 1,
                Location = new Point(DeltaLabel.Location.X + 40, 0),
                Library = Libraries.Prguse,
                Parent = this,
                PressedIndex = 2,
                Sound = SoundList.ButtonA
            };
            IncreaseButton.Click += (o, e) => Increase();

            DecreaseButton = new MirButton
            {
                Index = 3,
                Location = new Point(IncreaseButton.Location.X, 11),
                Library = Libraries.Prguse,
                Parent = this,
                PressedIndex = 4,
                Sound = SoundList.ButtonA
            };
            DecreaseButton.Click += (o, e) => Decrease();

            Update(true);
        }
    }
}

namespace Client.MirScenes.Dialogs
{
    /// <summary>
    /// Base of the attribute rows: the user's values for Type and a pending delta, which the character dialog
    /// sends on apply.
    /// </summary>
    public abstract class AttributeRow : MirImageControl
    {
        /// <summary>
        /// Its integer value indexes the user's AttributeLevels, AttributePoints and
        /// AttributeExperience arrays in Update.
        /// </summary>
        public Attribute Type;
        /// <summary>
        /// Points pending for this attribute, never below zero since Decrease stops at 0;
        /// PointsLeft subtracts the sum of these across all rows.
        /// </summary>
        public int Delta;
        public MirLabel LevelLabel, PointsLabel, DeltaLabel, ExperienceLabel;
        public MirButton IncreaseButton, DecreaseButton;

        protected AttributeRow(Attribute attribute)
        {
            Type = attribute;
        }

        /// <summary>
        /// Raises the pending delta while the dialog has points left.
        /// </summary>
        public void Increase()
        {
            // Requires the parent to be a CharacterDialog, or the cast throws. With 3 unspent
            // points and deltas of 1 and 2 across rows, PointsLeft is 0 and the click is ignored.
            if (((CharacterDialog)Parent).PointsLeft <= 0) return;
            Delta++;
            Update(false);
        }

        public void Decrease()
        {
            // Stops at zero, so lowering can only undo raises still pending.
            if (Delta <= 0) return;
            Delta--;
            Update(false);
        }

        /// <summary>
        /// Reads the user's values for Type, clearing the delta when reset. Works before a user exists.
        /// </summary>
        public void Update(bool reset)
        {
            if (reset) Delta = 0;
            UserObject user = GameScene.User;
            // The enum value must be a valid position in the user's attribute arrays.
            int i = (int)Type;

            // Level and experience labels exist only on main rows; with no user every value reads
            // 0.
            if (LevelLabel != null) LevelLabel.Text = "Lv." + (user?.AttributeLevels[i] ?? 0);
            PointsLabel.Text = (user?.AttributePoints[i] ?? 0).ToString();
            // A zero delta shows nothing rather than "+0".
            DeltaLabel.Text = Delta > 0 ? "+" + Delta : string.Empty;
            if (ExperienceLabel != null) ExperienceLabel.Text = "Exp " + (user?.AttributeExperience[i] ?? 0);
            (Parent as CharacterDialog)?.RefreshPoints();
        }
    }

    /// <summary>
    /// The user's attributes: a row for each, the points left, and apply, which sends the pending deltas.
    /// </summary>
    public sealed class CharacterDialog : MirImageControl
    {
        /// <summary>
        /// One row per Attribute value, in the order of Enum.GetValues, which is also the order of
        /// the deltas Apply sends.
        /// </summary>
        public AttributeRow[] Rows;
        public MirLabel PointsLabel;
        public MirButton ApplyButton, CloseButton;

        public CharacterDialog()
        {
            DrawImage = false;
            AutoSize = false;
            Size = new Size(380, 260);
            Location = new Point(Settings.ScreenWidth - Size.Width - 28, Settings.ScreenHeight - Size.Height - 110);
            Movable = true;
            Sort = true;

            new MirGeneratedBox(142, Size) { Parent = this };
            new MirLabel { Text = "Attributes", Parent = this, NotControl = true, Font = new Font(Settings.FontName, 10F, FontStyle.Bold), AutoSize = true, Location = new Point(12, 6) };

            CloseButton = new MirButton { Parent = this, Index = 360, HoverIndex = 361, PressedIndex = 362, Library = Libraries.Prguse2, Location = new Point(Size.Width - 26, 6), Sound = SoundList.ButtonA };
            CloseButton.Click += (o, e) => Hide();

            PointsLabel = new MirLabel { Parent = this, NotControl = true, AutoSize = true, Location = new Point(14, 200) };

            // Enum.GetValues returns the values sorted by their underlying numbers, which fixes
            // both the row order and the order of deltas in the packet.
            Attribute[] types = (Attribute[])Enum.GetValues(typeof(Attribute));
            Rows = new AttributeRow[types.Length];
            for (int i = 0; i < types.Length; i++)
            {
                // Values at or below Intelligence get main rows with level and experience; later
                // values get secondary rows.
                Rows[i] = types[i] <= Attribute.Intelligence ? (AttributeRow)new MainAttributeRow(types[i]) : new SecondaryAttributeRow(types[i]);
                // Parent is set only after the row is built, so its constructor's Update ran with
                // no parent and skipped RefreshPoints, whose Sum would reach the still-null later
                // entries of Rows.
                Rows[i].Parent = this;
                // Rows are 26 pixels apart from y 34: the third row, i = 2, sits at 34 + 52 = 86.
                Rows[i].Location = new Point(14, 34 + i * 26);
            }

            ApplyButton = new MirButton { Parent = this, Library = Libraries.Prguse, Index = 226, PressedIndex = 227, Sound = SoundList.ButtonA, Location = new Point(Size.Width - 100, 224), Text = "Apply", CenterText = true };
            // Sends one delta per row in row order; the deltas are not cleared here and stay
            // pending until Refresh.
            ApplyButton.Click += (o, e) => Network.Enqueue(new C.AttributeDeltas { Deltas = Rows.Select(r => r.Delta).ToArray() });

            // Runs once every row has its parent, so each row's Update also refreshes the
            // points-left label.
            Refresh();
        }

        /// <summary>
        /// Unspent points minus all pending deltas; with no user it counts from 0, so it is never
        /// above 0 and every Increase is refused.
        /// </summary>
        public int PointsLeft => (GameScene.User?.UnspentPoints ?? 0) - Rows.Sum(r => r.Delta);

        public void RefreshPoints()
        {
            PointsLabel.Text = "Points left: " + PointsLeft;
        }

        /// <summary>
        /// Reads the user's values into every row and clears the pending deltas.
        /// </summary>
        public void Refresh()
        {
            // Each Update(true) also calls RefreshPoints, so the label is rewritten once per row
            // and is correct after the last one, when every delta is zero.
            foreach (AttributeRow row in Rows)
                row.Update(true);
        }
    }
}
