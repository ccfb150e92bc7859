/*
 * A centred, draggable panel on the game scene lets the player bind a magic to one key. A button's
 * click calls AssignKey, which moves the key to this magic, tells the server, refreshes the skill
 * dialog and disposes the panel.
 */
using System.Drawing;
using Client.MirControls;
using Client.MirGraphics;
using Client.MirNetwork;
using Client.MirObjects;
using Client.MirSounds;
using C = ClientPackets;

namespace Client.MirScenes.Dialogs
{
    /// <summary>
    /// Shows itself on the scene with one button per key string; the key of a button is firstKey plus its
    /// position. Choosing one gives that key to the magic and takes it from the Actor's other magics.
    /// </summary>
    public sealed class AssignKeyPanel : MirImageControl
    {
        public UserObject Actor;
        public MirButton CloseButton;
        public MirButton[] KeyButtons;

        public AssignKeyPanel(ClientMagic magic, byte firstKey, string[] keyStrings)
        {
            DrawImage = false;
            AutoSize = false;
            Size = new Size(376, 104);
            // The panel is centred once, at construction: on a screen 800 wide its left edge is
            // (800 - 376) / 2 = 212.
            Location = new Point((Settings.ScreenWidth - Size.Width) / 2, (Settings.ScreenHeight - Size.Height) / 2);
            Movable = true;
            Sort = true;
            Parent = GameScene.Scene;

            new MirGeneratedBox(142, Size) { Parent = this };
            new MirLabel { Parent = this, NotControl = true, AutoSize = true, Location = new Point(12, 8), Text = "Select a key for " + magic.Name };

            CloseButton = new MirButton { Parent = this, Index = 360, HoverIndex = 361, PressedIndex = 362, Library = Libraries.Prguse2, Location = new Point(Size.Width - 26, 6), Sound = SoundList.ButtonA };
            CloseButton.Click += (o, e) => Dispose();

            KeyButtons = new MirButton[keyStrings.Length];
            for (int i = 0; i < keyStrings.Length; i++)
            {
                // The key is copied into a local on each pass because the lambda would otherwise
                // capture the shared loop variable i and see its final value.
                byte key = (byte)(firstKey + i);
                // Buttons run eight to a row, so button 9 is in column 1, row 1, at (56, 66).
                KeyButtons[i] = new MirButton
                {
                    Parent = this,
                    Library = Libraries.Prguse,
                    Index = 226,
                    PressedIndex = 227,
                    Sound = SoundList.ButtonA,
                    Location = new Point(12 + i % 8 * 44, 32 + i / 8 * 34),
                    Size = new Size(40, 28),
                    Text = keyStrings[i],
                    CenterText = true
                };
                KeyButtons[i].Click += (o, e) => AssignKey(magic, key);
            }
        }

        private void AssignKey(ClientMagic magic, byte key)
        {
            // The constructor does not set Actor, so it must be assigned before any key button is
            // clicked.
            foreach (ClientMagic other in Actor.Magics)
                if (other != magic && other.Key == key) other.Key = 0;
            magic.Key = key;

            Network.Enqueue(new C.MagicKey { Name = magic.Name, Key = key });
            GameScene.Scene.SkillDialog.Refresh();
            Dispose();
        }
    }
}
