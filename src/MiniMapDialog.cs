/*
 * Draws a 160 px minimap panel fixed to the top-right corner, with the map title, the user's
 * coordinates and a 140 by 110 view of the map carrying coloured dots for nearby objects and quest
 * markers over NPCs. Each BeforeDraw disposes the previous frame's quest labels, then either pans
 * a cropped minimap image around the user or stretches a whole-map texture, and plots objects with
 * that same scale and origin. Process re-anchors the panel and refreshes the two labels.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Client.MirControls;
using Client.MirGraphics;
using Client.MirObjects;
using Client.MirSounds;
using C = ClientPackets;

namespace Client.MirScenes.Dialogs
{
    public sealed class MiniMapDialog : MirControl
    {
        private readonly MirLabel _mapNameLabel;
        private readonly MirLabel _locationLabel;
        /// <summary>
        /// Labels created during the last draw; they are disposed and rebuilt on every BeforeDraw
        /// and disposed again in Dispose.
        /// </summary>
        private readonly List<MirLabel> _questIcons = new List<MirLabel>();

        public MiniMapDialog()
        {
            Size = new Size(160, 160);
            Location = new Point(Settings.ScreenWidth - Size.Width, 0);
            Sort = true;
            Movable = false;
            NotControl = false;

            MirGeneratedBox generatedBox = new MirGeneratedBox(79, Size);
            generatedBox.Parent = this;
            generatedBox.Visible = true;
            generatedBox.NotControl = true;
            generatedBox.Location = Point.Empty;

            _mapNameLabel = new MirLabel
            {
                DrawFormat = TextFormatFlags.HorizontalCenter,
                Parent = this,
                Size = new Size(140, 18),
                Location = new Point(10, 6),
                NotControl = true,
                Font = new Font(Settings.FontName, 8F),
                ForeColour = Color.White,
                OutLine = true,
                OutLineColour = Color.Black
            };

            _locationLabel = new MirLabel
            {
                DrawFormat = TextFormatFlags.HorizontalCenter,
                Parent = this,
                Size = new Size(100, 16),
                Location = new Point(30, 140),
                NotControl = true,
                Font = new Font(Settings.FontName, 8F),
                ForeColour = Color.Yellow,
                OutLine = true,
                OutLineColour = Color.Black
            };

            MirButton bigMapBtn = new MirButton
            {
                Index = 360,
                HoverIndex = 361,
                PressedIndex = 362,
                Library = Libraries.Prguse2,
                Parent = this,
                Location = new Point(8, 138),
                Sound = SoundList.ButtonA,
                Hint = "Big Map (B)"
            };
            bigMapBtn.Click += (o, e) => GameScene.Scene.BigMapDialog.Toggle();

            MirButton closeBtn = new MirButton
            {
                Index = 360,
                HoverIndex = 361,
                PressedIndex = 362,
                Library = Libraries.Prguse2,
                Parent = this,
                Location = new Point(134, 6),
                Sound = SoundList.ButtonA,
                Hint = "Toggle Minimap (V)"
            };
            closeBtn.Click += (o, e) => Toggle();

            BeforeDraw += MiniMap_BeforeDraw;
        }

        private void MiniMap_BeforeDraw(object sender, EventArgs e)
        {
            // Old labels are removed before the visibility check, so a hidden minimap keeps none.
            foreach (MirLabel lbl in _questIcons)
                lbl.Dispose();
            _questIcons.Clear();

            if (!Visible) return;

            MapControl map = GameScene.Scene.MapControl;
            if (map == null || MapObject.User == null) return;

            // The view area starts 10 px right of and 26 px below the panel corner, under the
            // title label.
            Point mapOffset = new Point(DisplayLocation.X + 10, DisplayLocation.Y + 26);
            Rectangle viewRect = new Rectangle(0, 0, 140, 110);
            float xScale, yScale;
            int viewX, viewY;

            // Preferred path: crop a 140x110 window from the library image centred on the user.
            // With a 400x300 image for an 800x600 map the scale is 0.5, a user at (300, 200) gives
            // (150 - 70, 100 - 55) = (80, 45), and viewX/viewY convert that back to map cells
            // (160, 90).
            if (map.MiniMap > 0 && Libraries.MiniMap != null)
            {
                Size size = Libraries.MiniMap.GetSize(map.MiniMap);
                // An empty image leaves nothing to crop, so drawing stops.
                if (size.Width <= 0 || size.Height <= 0) return;

                xScale = (float)size.Width / map.Width;
                yScale = (float)size.Height / map.Height;

                viewRect.Location = new Point(
                    (int)(xScale * MapObject.User.CurrentLocation.X) - viewRect.Width / 2,
                    (int)(yScale * MapObject.User.CurrentLocation.Y) - viewRect.Height / 2);

                // Clamping keeps the window inside the image, right and bottom first and then left
                // and top, so an image smaller than the view pins the window at 0.
                if (viewRect.Right >= size.Width) viewRect.X = size.Width - viewRect.Width;
                if (viewRect.Bottom >= size.Height) viewRect.Y = size.Height - viewRect.Height;
                if (viewRect.X < 0) viewRect.X = 0;
                if (viewRect.Y < 0) viewRect.Y = 0;

                Libraries.MiniMap.Draw(map.MiniMap, viewRect, mapOffset, Color.White, false);
                viewX = (int)(viewRect.X / xScale);
                viewY = (int)(viewRect.Y / yScale);
            }
            else if (map.MiniMapTexture != null)
            {
                // Fallback: the whole map is scaled to fill the 140x110 area, so there is no
                // panning and the view origin is the map origin.
                xScale = 140f / map.Width;
                yScale = 110f / map.Height;
                viewX = 0;
                viewY = 0;

                DXManager.Draw(map.MiniMapTexture, null, new SlimDX.Vector3(mapOffset.X, mapOffset.Y, 0F), Color.White);
            }
            else
            {
                return;
            }

            // Walks the objects from last to first; items, spells and dead objects get no dot.
            for (int i = MapControl.Objects.Count - 1; i >= 0; i--)
            {
                MapObject o = MapControl.Objects[i];

                if (o.Race == ObjectType.Item || o.Dead || o.Race == ObjectType.Spell)
                    continue;

                // Map cells become screen pixels relative to the view origin; with scale 0.5 and
                // viewX 160, an object at x 200 lands 20 px into the view.
                float x = (o.CurrentLocation.X - viewX) * xScale + mapOffset.X;
                float y = (o.CurrentLocation.Y - viewY) * yScale + mapOffset.Y;

                // Objects outside the view area are skipped.
                if (x < mapOffset.X || y < mapOffset.Y || x > mapOffset.X + 140 || y > mapOffset.Y + 110)
                    continue;

                // Blue for group members other than the user and for objects whose name ends with
                // the user's name in parentheses, white for other players including the user,
                // green for NPCs or objects with AI 6, and red for the rest.
                Color colour =
                    (GroupDialog.GroupList.Contains(o.Name) && MapObject.User != o) ||
                    o.Name.EndsWith(string.Format("({0})", MapObject.User.Name))
                        ? Color.FromArgb(0, 0, 255)
                        : o is PlayerObject
                            ? Color.White
                            : (o is NPCObject || o.AI == 6)
                                ? Color.FromArgb(0, 255, 50)
                                : Color.FromArgb(255, 0, 0);

                // Each dot is a 2x2 patch of the radar texture, shifted half a pixel to centre it
                // on the point.
                DXManager.Draw(
                    DXManager.RadarTexture,
                    new Rectangle(0, 0, 2, 2),
                    new SlimDX.Vector3(x - 0.5F, y - 0.5F, 0F),
                    colour);

                NPCObject npc = o as NPCObject;
                if (npc == null) continue;
                // Only NPCs with quests available get a marker.
                if (!npc.GetAvailableQuests(true).Any()) continue;

                // Any question-mark icon shows "?" and every other icon "!"; the colour follows
                // the icon's variant and defaults to yellow.
                string iconText = npc.QuestIcon == QuestIcon.QuestionMark || npc.QuestIcon == QuestIcon.QuestionMarkY || npc.QuestIcon == QuestIcon.QuestionMarkB || npc.QuestIcon == QuestIcon.QuestionMarkG ? "?" : "!";
                Color iconColour = Color.Yellow;
                switch (npc.QuestIcon)
                {
                    case QuestIcon.ExclamationMark:
                    case QuestIcon.QuestionMarkY:
                        iconColour = Color.Yellow;
                        break;
                    case QuestIcon.QuestionMark:
                        iconColour = Color.White;
                        break;
                    case QuestIcon.ExclamationMarkB:
                    case QuestIcon.QuestionMarkB:
                        iconColour = Color.DodgerBlue;
                        break;
                    case QuestIcon.ExclamationMarkG:
                    case QuestIcon.QuestionMarkG:
                        iconColour = Color.LimeGreen;
                        break;
                }
                // Label coordinates are relative to the panel and offset so the marker sits above
                // the dot.
                _questIcons.Add(new MirLabel
                {
                    AutoSize = true,
                    Parent = this,
                    Font = new Font(Settings.FontName, 9F, FontStyle.Bold),
                    DrawFormat = TextFormatFlags.HorizontalCenter,
                    Text = iconText,
                    ForeColour = iconColour,
                    Location = new Point((int)(x - DisplayLocation.X) - 4, (int)(y - DisplayLocation.Y) - 10),
                    NotControl = true,
                    Visible = true
                });
            }
        }

        /// <summary>
        /// A redraw is requested after flipping visibility.
        /// </summary>
        public void Toggle()
        {
            Visible = !Visible;
            Redraw();
        }

        /// <summary>
        /// Re-anchors to the top-right on every call so the panel follows changes in screen width,
        /// then shows the map title and the user's position.
        /// </summary>
        public void Process()
        {
            Location = new Point(Settings.ScreenWidth - Size.Width, 0);

            MapControl map = GameScene.Scene.MapControl;
            if (map == null || MapObject.User == null) return;

            _mapNameLabel.Text = map.Title;
            _locationLabel.Text = Functions.PointToString(MapObject.User.CurrentLocation);
        }

        /// <summary>
        /// Quest labels are disposed here as well as on each draw, before the base class disposes
        /// the panel.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (MirLabel lbl in _questIcons)
                    lbl.Dispose();
                _questIcons.Clear();
            }
            base.Dispose(disposing);
        }
    }
}
