/*
 * Shows a castle picker and status panel driven by server packets. Show queues a RequestCastleInfo
 * for the full list, UpdateList fills up to eight castle buttons, and choosing a button requests
 * that castle's details. UpdateStatus and UpdateWar write those details into two text labels and
 * set the join, leave and claim buttons. SelectedIndex is a position in Castles, while every
 * packet carries the castle's own Index taken from that entry. After an action result the dialog
 * asks again for the selected castle, or for the full list when nothing valid is selected.
 */
using Client.MirControls;
using Client.MirGraphics;
using Client.MirSounds;
using Client.MirScenes;
using Client.MirScenes.Dialogs;
using Client.MirNetwork;
using C = ClientPackets;
using S = ServerPackets;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Client.MirScenes.Dialogs
{
    public sealed class CastleDialog : MirImageControl
    {
        private MirGeneratedBox GeneratedBox;
        public MirLabel TitleLabel, StatusLabel, WarLabel, ListLabel;
        public MirButton CloseButton, JoinButton, LeaveButton, ClaimButton, RefreshButton;
        /// <summary>
        /// Fixed pool of eight list buttons; castles past the eighth in Castles get no button and
        /// cannot be picked from the list.
        /// </summary>
        public MirButton[] CastleButtons = new MirButton[8];

        /// <summary>
        /// Last packets received; UpdateStatus reads CurrentWar to decide whether its own war text
        /// may overwrite the war label.
        /// </summary>
        public S.CastleStatus CurrentStatus;
        public S.CastleWarUpdate CurrentWar;
        public List<ClientCastleInfo> Castles = new List<ClientCastleInfo>();
        /// <summary>
        /// Position in Castles of the chosen castle, or -1 for none; every use checks it against
        /// Castles.Count before indexing.
        /// </summary>
        public int SelectedIndex = -1;

        public CastleDialog()
        {
            DrawImage = false;
            AutoSize = false;
            Size = new Size(420, 360);
            Movable = true;
            Sort = true;
            // Centres the dialog: on an 800 by 600 screen, (800 - 420) / 2 = 190 and (600 - 360) /
            // 2 = 120.
            Location = new Point((Settings.ScreenWidth - Size.Width)/2, (Settings.ScreenHeight - Size.Height)/2);

            GeneratedBox = new MirGeneratedBox(79, Size) { Parent = this, Visible = true };
            TitleLabel = new MirLabel { Text = "Castles", Parent = this, NotControl = true, Font = new Font(Settings.FontName, 10F, FontStyle.Bold), DrawFormat = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter, Size = new Size(200, 20), Location = new Point((Size.Width - 200)/2, 8) };
            CloseButton = new MirButton { Parent = this, Index = 360, HoverIndex = 361, PressedIndex = 362, Library = Libraries.Prguse2, Location = new Point(Size.Width - 30, 8), Sound = SoundList.ButtonA };
            CloseButton.Click += (o, e) => Hide();

            // Castle list
            ListLabel = new MirLabel { Text = "Select a castle:", Parent = this, NotControl = true, Location = new Point(20, 40), Size = new Size(180, 18) };
            for (int i = 0; i < CastleButtons.Length; i++)
            {
                // C# shares one for-loop variable across iterations, so each handler captures its
                // own copy; without it every button would select index 8, the value i holds once
                // the loop ends.
                int idx = i;
                CastleButtons[i] = new MirButton
                {
                    Parent = this,
                    Library = Libraries.Prguse,
                    Index = 226,
                    PressedIndex = 227,
                    Sound = SoundList.ButtonA,
                    Location = new Point(20, 62 + i * 26),
                    Size = new Size(160, 24),
                    CenterText = true,
                    Visible = false
                };
                CastleButtons[i].Click += (o, e) => SelectCastle(idx);
            }

            // Status panel
            StatusLabel = new MirLabel { Parent = this, NotControl = true, Location = new Point(200, 40), Size = new Size(200, 160), Text = "No castle selected." };
            WarLabel = new MirLabel { Parent = this, NotControl = true, Location = new Point(200, 210), Size = new Size(200, 80), Text = string.Empty };

            // Buttons
            JoinButton = new MirButton { Parent = this, Library = Libraries.Prguse, Index = 226, PressedIndex = 227, Sound = SoundList.ButtonA, Location = new Point(20, 290), Text = "Join", CenterText = true, Enabled = false };
            JoinButton.Click += (o, e) => {
                if (SelectedIndex < 0 || SelectedIndex >= Castles.Count) return;
                // Sends the castle's own Index, not the list position held in SelectedIndex.
                Network.Enqueue(new C.JoinCastle { CastleIndex = Castles[SelectedIndex].Index });
            };
            LeaveButton = new MirButton { Parent = this, Library = Libraries.Prguse, Index = 226, PressedIndex = 227, Sound = SoundList.ButtonA, Location = new Point(110, 290), Text = "Leave", CenterText = true, Enabled = false };
            // The packet names no castle, so the current list selection plays no part in it.
            LeaveButton.Click += (o, e) => Network.Enqueue(new C.LeaveCastle { });
            ClaimButton = new MirButton { Parent = this, Library = Libraries.Prguse, Index = 226, PressedIndex = 227, Sound = SoundList.ButtonA, Location = new Point(200, 290), Text = "Claim", CenterText = true, Enabled = false };
            ClaimButton.Click += (o, e) => {
                if (SelectedIndex < 0 || SelectedIndex >= Castles.Count) return;
                Network.Enqueue(new C.ClaimCastle { CastleIndex = Castles[SelectedIndex].Index });
            };
            RefreshButton = new MirButton { Parent = this, Library = Libraries.Prguse, Index = 226, PressedIndex = 227, Sound = SoundList.ButtonA, Location = new Point(290, 290), Text = "Refresh", CenterText = true };
            RefreshButton.Click += (o, e) => {
                // Asks for the selected castle, or sends -1, the same full-list request Show
                // sends, when the selection is missing or out of range.
                int idx = (SelectedIndex >= 0 && SelectedIndex < Castles.Count) ? Castles[SelectedIndex].Index : -1;
                Network.Enqueue(new C.RequestCastleInfo { CastleIndex = idx });
            };
        }

        public void Show()
        {
            Visible = true;
            // On open, request the full list (-1).
            Network.Enqueue(new C.RequestCastleInfo { CastleIndex = -1 });
        }

        public void Hide()
        {
            // Only hides the dialog; no packet is sent, and the selection and list stay as they
            // were for the next Show.
            Visible = false;
        }

        public void UpdateList(List<ClientCastleInfo> list)
        {
            // A null list is treated as empty, which hides every castle button.
            Castles = list ?? new List<ClientCastleInfo>();
            for (int i = 0; i < CastleButtons.Length; i++)
            {
                if (i < Castles.Count)
                {
                    CastleButtons[i].Visible = true;
                    CastleButtons[i].Text = Castles[i].Name;
                    // SelectedIndex is kept across lists as a position, so the highlight (pressed
                    // image 227) goes to whichever castle now sits there.
                    CastleButtons[i].Index = (SelectedIndex == i) ? 227 : 226;
                }
                else
                {
                    CastleButtons[i].Visible = false;
                }
            }
            // With no selection yet, the first castle is picked automatically, which also queues a
            // request for its details.
            if (SelectedIndex < 0 && Castles.Count > 0) SelectCastle(0);
        }

        private void SelectCastle(int listIndex)
        {
            // Clicks on positions past the list are ignored, leaving the previous selection in
            // place.
            if (listIndex < 0 || listIndex >= Castles.Count) return;
            SelectedIndex = listIndex;
            // Highlights the chosen button by giving it the pressed image and resetting every
            // other button to 226.
            for (int i = 0; i < CastleButtons.Length; i++) CastleButtons[i].Index = (i == listIndex) ? 227 : 226;
            Network.Enqueue(new C.RequestCastleInfo { CastleIndex = Castles[listIndex].Index });
        }

        public void UpdateStatus(S.CastleStatus p)
        {
            CurrentStatus = p;
            // A negative CastleIndex means there is no castle to report; all three action buttons
            // are disabled and the war label is left untouched.
            if (p.CastleIndex < 0)
            {
                StatusLabel.Text = "No castles available.";
                JoinButton.Enabled = LeaveButton.Enabled = ClaimButton.Enabled = false;
                return;
            }

            string owner = string.IsNullOrEmpty(p.OwnerGuildName) ? "None" : p.OwnerGuildName;
            // For example, castle A with level 40, no owner, 12 members with 3 online, and no
            // castle of the player's own reads "A", "Min Level: 40", "Owner: None", "Members: 12
            // (3 online)" and "Your Castle #: None" on five lines.
            StatusLabel.Text = string.Format("{0}\nMin Level: {1}\nOwner: {2}\nMembers: {3} ({4} online)\nYour Castle #: {5}",
                p.CastleName, p.MinLevel, owner, p.MemberCount, p.OnlineCount,
                p.PlayerCastleIndex < 0 ? "None" : p.PlayerCastleIndex.ToString());

            JoinButton.Enabled = p.CanJoin;
            LeaveButton.Enabled = p.CanLeave;
            ClaimButton.Enabled = p.CanClaim;

            // An active war in the status replaces the label. An inactive one only writes "War:
            // inactive" when there is no war update or the last one is inactive, so a running
            // war's scores from UpdateWar are not wiped.
            if (p.WarActive)
                WarLabel.Text = string.Format("WAR ACTIVE\n{0}s remaining", p.SecondsRemaining);
            else if (CurrentWar == null || !CurrentWar.WarActive)
                WarLabel.Text = "War: inactive";
        }

        public void UpdateWar(S.CastleWarUpdate p)
        {
            CurrentWar = p;
            if (!p.WarActive)
            {
                WarLabel.Text = "War: inactive";
                return;
            }
            // Each score adds its own line: for war at A with 90 seconds left and scores B with 5
            // kills and C with 2, the label reads "WAR @ A", "90s left", "B: 5", "C: 2"; with no
            // scores only the first two lines show.
            string scores = string.Empty;
            for (int i = 0; i < p.Scores.Count; i++)
                scores += string.Format("\n{0}: {1}", p.Scores[i].CastleName, p.Scores[i].Kills);
            WarLabel.Text = string.Format("WAR @ {0}\n{1}s left{2}", p.CastleName, p.SecondsRemaining, scores);
        }

        public void ShowResult(S.CastleActionResult p)
        {
            // Empty or null messages are not posted to chat, but the refresh below still runs.
            if (!string.IsNullOrEmpty(p.Message))
            {
                GameScene.Scene.ChatDialog.ReceiveChat(p.Message, ChatType.System);
            }
            // Refresh after an action
            Network.Enqueue(new C.RequestCastleInfo { CastleIndex = (SelectedIndex >= 0 && SelectedIndex < Castles.Count) ? Castles[SelectedIndex].Index : -1 });
        }
    }
}
