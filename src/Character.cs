using Client.MirControls;
using Client.MirGraphics;
using Client.MirObjects;
using Client.MirSounds;
using Client.MirNetwork;
using S = ServerPackets;
using C = ClientPackets;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Client.MirScenes.Dialogs
{
    /// <summary>
    /// Row for a main attribute: name, level, points, a yellow pending delta, stacked raise and
    /// lower buttons, then experience. Label X positions chain from LevelLabel, so moving it shifts
    /// points (95) and delta (135) with it.
    /// </summary>
    public sealed class MainAttributeRow : AttributeRow
    {
        public MainAttributeRow(Attribute attribute) : base(attribute)
        {
            Type = attribute;
            DrawImage = false;

            Size = new Size(353, 24);

            // The name label is not kept in a field. It only needs a parent to be drawn, and its
            // text is the enum member's name.
            MirLabel label = new MirLabel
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
                Location = new Point(135, 0),
                Library = Libraries.Prguse,
                Parent = this,
                PressedIndex = 2,
                Sound = SoundList.ButtonA
            };
            IncreaseButton.Click += (o, e) => Increase();

            // Shares the raise button's X and sits 11 pixels lower, so the pair stacks inside the
            // 24-pixel row.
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

            // Placed relative to the buttons, at 135 + 30 = 165.
            ExperienceLabel = new MirLabel
            {
                AutoSize = true,
                Parent = this,
                NotControl = true,
                Location = new Point(IncreaseButton.Location.X + 30, 0)
            };

            // Runs only after every label and button is assigned, so the first refresh can reach
            // all of them.
            Update(true);
        }
    }

    /// <summary>
    /// Secondary rows have no level or experience column. Points sit at 55, the orange delta at 90
    /// and the buttons at 130.
    /// </summary>
    public sealed class SecondaryAttributeRow : AttributeRow
    {
        public SecondaryAttributeRow(Attribute attribute) : base(attribute)
        {
            Type = attribute;
            DrawImage = false;

            Size = new Size(353, 24);

            MirLabel label = new MirLabel
            {
                AutoSize = true,
                Parent = this,
                NotControl = true,
                Text = attribute.ToString()
            };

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
