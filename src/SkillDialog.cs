/*
 * Shows the user's learned magics as a paged list of eight row buttons, with a detail panel for
 * the selected magic and a button that opens a key-assignment panel. Show calls Refresh, which
 * clamps Page and SelectedIndex against the current magic list, fills the rows and then calls
 * UpdateDetail. Row clicks go through SelectSkill, which only repaints the highlight and detail.
 * Page and SelectedIndex are shared by the click lambdas and these methods, and SelectedIndex is
 * an absolute list index rather than a row slot. The selected row is drawn with image 227, and
 * other rows with 226.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Client.MirControls;
using Client.MirGraphics;
using Client.MirSounds;

namespace Client.MirScenes.Dialogs
{
    /// <summary>
    /// Paged skill list + hover-detail panel + key assignment.
    /// Data source: GameScene.User.Magics (List&lt;ClientMagic&gt;).
    /// </summary>
    public sealed class SkillDialog : MirImageControl
    {
        /// <summary>
        /// Sets both the number of row buttons and the paging arithmetic, so row i on page p always
        /// maps to magic p * PageSize + i.
        /// </summary>
        const int PageSize = 8;

        MirGeneratedBox GeneratedBox;

        public MirLabel TitleLabel, ListLabel, DetailLabel, PageLabel;
        public MirButton CloseButton, AssignKeyButton, PrevButton, NextButton;
        public MirImageControl DetailIcon;

        public MirButton[] SkillButtons = new MirButton[PageSize];

        public int Page;
        /// <summary>
        /// A value of -1 means nothing is selected; Refresh moves it to 0 whenever the list is
        /// non-empty.
        /// </summary>
        public int SelectedIndex = -1; // index into GameScene.User.Magics

        public SkillDialog()
        {
            DrawImage = false;
            AutoSize = false;

            Size = new Size(440, 360);
            Movable = true;
            Sort = true;
            // Centres the dialog on screen; for example, a screen width of 1024 gives x = (1024 -
            // 440) / 2 = 292.
            Location = new Point((Settings.ScreenWidth - Size.Width) / 2,
                                 (Settings.ScreenHeight - Size.Height) / 2);

            // Background box
            GeneratedBox = new MirGeneratedBox(79, Size)
            {
                Parent = this,
                Visible = true,
            };

            // Inside this initializer, Size.Width resolves to the dialog's own 440, not the
            // label's, so the title sits at x = (440 - 200) / 2 = 120.
            TitleLabel = new MirLabel
            {
                Text = "Skills",
                Parent = this,
                NotControl = true,
                Font = new Font(Settings.FontName, 10F, FontStyle.Bold),
                DrawFormat = TextFormatFlags.HorizontalCenter | TextFormatFlags.Top,
                Size = new Size(200, 20),
                Location = new Point((Size.Width - 200) / 2, 8),
            };

            // The x position is again based on the dialog width, 440 - 30 = 410, which keeps the
            // close button 30 pixels from the right edge.
            CloseButton = new MirButton
            {
                Parent = this,
                Index = 360,
                HoverIndex = 361,
                PressedIndex = 362,
                Library = Libraries.Prguse2,
                Location = new Point(Size.Width - 30, 8),
                Sound = SoundList.ButtonA,
            };
            CloseButton.Click += (o, e) => Hide();

            ListLabel = new MirLabel
            {
                Text = "Learned skills:",
                Parent = this,
                NotControl = true,
                Location = new Point(20, 40),
                Size = new Size(180, 18),
            };

            // 8 skill row buttons
            for (int i = 0; i < SkillButtons.Length; i++)
            {
                // Copies the loop variable, because a for-loop variable is shared across
                // iterations; without the copy, every lambda would see 8 after the loop ends.
                int slot = i;
                SkillButtons[i] = new MirButton
                {
                    Parent = this,
                    Library = Libraries.Prguse,
                    Index = 226,
                    PressedIndex = 227,
                    Sound = SoundList.ButtonA,
                    Location = new Point(20, 62 + (i * 26)),
                    Size = new Size(180, 24),
                    CenterText = true,
                    Visible = false,
                };
                // Page is read when the click happens, not when the handler is created, so the
                // same button picks a different magic on each page; for example, slot 3 on page 2
                // selects index 19.
                SkillButtons[i].Click += (o, e) => SelectSkill((Page * PageSize) + slot);
            }

            PrevButton = new MirButton
            {
                Parent = this,
                Library = Libraries.Prguse,
                Index = 226,
                PressedIndex = 227,
                Sound = SoundList.ButtonA,
                Location = new Point(20, 278),
                Size = new Size(50, 24),
                Text = "<",
                CenterText = true,
            };
            PrevButton.Click += (o, e) =>
            {
                // Stops paging below the first page.
                if (Page <= 0) return;
                Page--;
                Refresh();
            };

            NextButton = new MirButton
            {
                Parent = this,
                Library = Libraries.Prguse,
                Index = 226,
                PressedIndex = 227,
                Sound = SoundList.ButtonA,
                Location = new Point(150, 278),
                Size = new Size(50, 24),
                Text = ">",
                CenterText = true,
            };
            NextButton.Click += (o, e) =>
            {
                // Gives the last page index; for example, 17 magics give 16 / 8 = 2, so pages 0 to
                // 2. With 0 magics, (-1) / 8 truncates to 0, so the check still holds.
                int max = Math.Max(0, ((GameScene.User?.Magics?.Count ?? 0) - 1) / PageSize);
                if (Page >= max) return;
                Page++;
                Refresh();
            };

            PageLabel = new MirLabel
            {
                Parent = this,
                NotControl = true,
                Location = new Point(70, 278),
                Size = new Size(80, 24),
                DrawFormat = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter,
                Text = "1 / 1",
            };

            // Detail area (right half)
            DetailIcon = new MirImageControl
            {
                Parent = this,
                Library = Libraries.MagIcon,
                Location = new Point(230, 48),
                NotControl = true,
                Visible = false,
            };

            DetailLabel = new MirLabel
            {
                Parent = this,
                NotControl = true,
                Location = new Point(220, 100),
                Size = new Size(200, 160),
                Text = "Select a skill.",
            };

            // Stays disabled until UpdateDetail finds a selected magic.
            AssignKeyButton = new MirButton
            {
                Parent = this,
                Library = Libraries.Prguse,
                Index = 226,
                PressedIndex = 227,
                Sound = SoundList.ButtonA,
                Location = new Point(250, 290),
                Size = new Size(120, 24),
                Text = "Assign Key",
                CenterText = true,
                Enabled = false,
            };
            AssignKeyButton.Click += (o, e) =>
            {
                ClientMagic magic = GetSelectedMagic();
                if (magic == null || GameScene.User == null) return;
                // Creates the panel from the selected magic and the labels in KeyStrings; this
                // handler keeps no reference to it.
                AssignKeyPanel panel = new AssignKeyPanel(magic, 1, KeyStrings);
                panel.Actor = GameScene.User;
            };
        }

        /// <summary>
        /// Opening goes through Show, so the list is always rebuilt when the dialog appears.
        /// </summary>
        public void Toggle()
        {
            if (Visible)
                Hide();
            else
                Show();
        }

        public override void Show()
        {
            // Runs the base call first and then rebuilds, so changes made to the magic list while
            // the dialog was hidden are picked up.
            base.Show();
            Refresh();
        }

        public void Refresh()
        {
            // When there is no user or no magic list, all selection and paging state is reset and
            // every row is hidden.
            var magics = GameScene.User?.Magics;
            if (magics == null)
            {
                SelectedIndex = -1;
                Page = 0;
                for (int i = 0; i < SkillButtons.Length; i++) SkillButtons[i].Visible = false;
                PageLabel.Text = "0 / 0";
                DetailIcon.Visible = false;
                DetailLabel.Text = "No skills learned.";
                AssignKeyButton.Enabled = false;
                return;
            }

            int total = magics.Count;
            // Computes the last page index; for example, 9 magics give maxPage 1, so the label
            // reads "n / 2".
            int maxPage = total == 0 ? 0 : (total - 1) / PageSize;
            // Pulls a stale Page back into range after the list has shrunk.
            if (Page > maxPage) Page = maxPage;
            if (Page < 0) Page = 0;

            // Keeps the selection inside the list; for example, SelectedIndex 10 with 9 magics
            // becomes 8.
            if (SelectedIndex >= total) SelectedIndex = total > 0 ? total - 1 : -1;
            // Selects the first magic when nothing is selected, so opening the dialog with skills
            // shows a detail right away.
            if (SelectedIndex < 0 && total > 0) SelectedIndex = 0;

            PageLabel.Text = string.Format("{0} / {1}", Page + 1, maxPage + 1);

            for (int i = 0; i < SkillButtons.Length; i++)
            {
                int magicIndex = (Page * PageSize) + i;
                if (magicIndex < total)
                {
                    ClientMagic magic = magics[magicIndex];
                    SkillButtons[i].Visible = true;
                    SkillButtons[i].Text = String.Format("{0}  Lv.{1}", magic.Name, magic.Level);
                    SkillButtons[i].Hint = FormatHint(magic);

                    // The selected magic's row is drawn with the pressed image, so it looks held
                    // down.
                    SkillButtons[i].Index = SelectedIndex == magicIndex ? 227 : 226;
                    SkillButtons[i].PressedIndex = 227;
                }
                else
                {
                    SkillButtons[i].Visible = false;
                    // Hidden rows also lose their hint, so a hover can't show the text of a magic
                    // that is no longer on this page.
                    SkillButtons[i].Hint = string.Empty;
                }
            }

            UpdateDetail();
        }

        /// <summary>
        /// Takes an absolute list index and ignores any value outside the list. It repaints only
        /// the rows that hold magics on the current page and leaves Page unchanged.
        /// </summary>
        void SelectSkill(int magicIndex)
        {
            var magics = GameScene.User?.Magics;
            if (magics == null || magicIndex < 0 || magicIndex >= magics.Count) return;

            SelectedIndex = magicIndex;

            for (int i = 0; i < SkillButtons.Length; i++)
            {
                int index = (Page * PageSize) + i;
                if (index < magics.Count)
                    SkillButtons[i].Index = SelectedIndex == index ? 227 : 226;
            }

            UpdateDetail();
        }

        /// <summary>
        /// Returns null when there is no list or SelectedIndex is out of range; callers use null to
        /// mean no selection.
        /// </summary>
        ClientMagic GetSelectedMagic()
        {
            var magics = GameScene.User?.Magics;
            if (magics == null || SelectedIndex < 0 || SelectedIndex >= magics.Count) return null;
            return magics[SelectedIndex];
        }

        void UpdateDetail()
        {
            ClientMagic magic = GetSelectedMagic();
            if (magic == null)
            {
                DetailIcon.Visible = false;
                DetailLabel.Text = "Select a skill.";
                AssignKeyButton.Enabled = false;
                return;
            }

            DetailIcon.Index = magic.Icon;
            DetailIcon.Visible = true;

            // MP cost: BaseCost + LevelCost * Level is the effective cost for this level
            int cost = magic.BaseCost + (magic.LevelCost * magic.Level);
            // A result of 0 means the magic has no further level, so the XP line shows "(Max)"
            // instead of a target.
            ushort need = GetNeedExperience(magic);
            string key = FormatKey(magic.Key);
            string xp = need == 0 ? String.Format("{0} (Max)", magic.Experience)
                                  : String.Format("{0} / {1}", magic.Experience, need);

            // A range of 0 is shown as "Self"; other ranges are shown as the raw number.
            DetailLabel.Text = String.Format(
                "{0}\nLevel: {1}\nMP Cost: {2}\nCooldown: {3}\nRange: {4}\nKey: {5}\nXP: {6}",
                magic.Name,
                magic.Level,
                cost,
                Functions.PrintTimeSpanFromMilliSeconds(magic.Delay),
                magic.Range == 0 ? "Self" : magic.Range.ToString(),
                key,
                xp);

            // Enabled only on this path, where a magic is selected, so the assign handler normally
            // finds a magic.
            AssignKeyButton.Enabled = true;
        }

        static ushort GetNeedExperience(ClientMagic magic)
        {
            // The threshold for the next level is taken from Need1, Need2 or Need3 for levels 0, 1
            // and 2; level 3 and above return 0, which the caller treats as maxed.
            switch (magic.Level)
            {
                case 0: return magic.Need1;
                case 1: return magic.Need2;
                case 2: return magic.Need3;
                default: return 0;
            }
        }

        /// <summary>
        /// Maps key codes to labels: 0 is unassigned, 1–8 are F1–F8, 9–16 are Ctrl+F1–F8 (for
        /// example, 11 becomes Ctrl+F3), and anything else is shown as its number. The same order
        /// is used by KeyStrings.
        /// </summary>
        static string FormatKey(byte key)
        {
            if (key == 0) return "None";
            if (key >= 1 && key <= 8) return "F" + key;
            if (key >= 9 && key <= 16) return "Ctrl+F" + (key - 8);
            return key.ToString();
        }

        // Tooltip hint shown on hover
        static string FormatHint(ClientMagic magic)
        {
            // Uses the same cost formula as UpdateDetail; for example, BaseCost 5, LevelCost 2 and
            // Level 3 give an MP cost of 11.
            int cost = magic.BaseCost + (magic.LevelCost * magic.Level);
            return String.Format("{0}\nMP: {1}\nCooldown: {2}\nKey: {3}",
                magic.Name, cost,
                Functions.PrintTimeSpanFromMilliSeconds(magic.Delay),
                FormatKey(magic.Key));
        }

        // Key strings passed to AssignKeyPanel
        static readonly string[] KeyStrings = new string[]
        {
            "F1", "F2", "F3", "F4", "F5", "F6", "F7", "F8",
            "Ctrl" + Environment.NewLine + "F1",
            "Ctrl" + Environment.NewLine + "F2",
            "Ctrl" + Environment.NewLine + "F3",
            "Ctrl" + Environment.NewLine + "F4",
            "Ctrl" + Environment.NewLine + "F5",
            "Ctrl" + Environment.NewLine + "F6",
            "Ctrl" + Environment.NewLine + "F7",
            "Ctrl" + Environment.NewLine + "F8",
        };
    }
}
