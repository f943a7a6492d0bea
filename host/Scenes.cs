using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Casino.Utility;
using Casino.Login;

namespace Host
{
    /// <summary>
    /// The scene table: what each scene of the game holds (the scenes themselves are not in the project).
    /// The host and the tests register the same table.
    /// </summary>
    public static class Scenes
    {
        public static void Register(string[] args)
        {
            Scene("Login", new SceneObject("LoginController", "Untagged", typeof(GameLoginController)));
            Scene("Register", new SceneObject("RegisterController", "Untagged", typeof(GameRegisterController)));
            Scene("Games", Games());
            Scene(GameConfig.SCENE_TAIXIU_ADMIN, AdminTaiXiu());
            Scene(GameConfig.SCENE_CASINO_THONGTIN, ThongTin());
            // "NapTien": the top-up dialog, shown; "ThongBao": the notices, opened on their news tab once loaded.
            Scene(GameConfig.SCENE_CASINO_NAPTIEN, new SceneObject("NapTienDialog", "NapTienDialog", typeof(Casino.Game.CasinoNapTien)));
            Scene(GameConfig.SCENE_CASINO_THONGBAO, new SceneObject("InboxDialog", "InboxDialog", typeof(Casino.Game.CasinoHopThu)));
            SceneManager.sceneLoaded -= OpenThongBao;
            SceneManager.sceneLoaded += OpenThongBao;
            Lobby(args);
            MiniGames();
            ChanGame();
            // The emoticon atlases of the in-table chat: "N_000.png", five a sheet.
            for (int i = 1; i < 31; i += 5)
                Resources.RegisterNames("Sprites/Emoticon/atlasSprites_" + i + "_" + (i + 4), Enumerable.Range(i, 5).Select(n => n + "_000.png").ToArray());
            ChessTable(GameConfig.SCENE_COTUONG_GAME, typeof(Casino.CoTuong.GameManager), typeof(Casino.CoTuong.ButtonManager));
            ChessTable(GameConfig.SCENE_COUP_GAME, typeof(Casino.CoUp.GameManager), typeof(Casino.CoUp.ButtonManager));
            CardTables();
            BaCayLiengTables();
        }

        // "Games": the game list (its panels hidden until opened), the dialogs it finds by tag and those its buttons open.
        static SceneObject[] Games()
        {
            return new[]
            {
                new SceneObject("GamesController", "Untagged", typeof(Casino.Game.CasinoGamesController))
                {
                    Arrays = { ["gameObj"] = 12, ["lstLoginBox"] = 7 },
                    Children = { Hidden("panelThongBao"), Hidden("panelLoginDaily"), Hidden("panelGiftCode"), Hidden("panelDialogPhone"), Hidden("freeSilingDialog"),
                        Hidden("btnBonusLogin"), Hidden("imgEmailUnread"), Hidden("imgDoiThuongUnread"), Hidden("imgFriendRequests") }
                },
                new SceneObject("CasinoNetwork", "Untagged", typeof(Casino.Game.CasinoNetwork)),
                new SceneObject("ProfileDialog", "ProfileDialog", typeof(Casino.Game.CasinoProfile))
                { Children = { Hidden("PanelHolder"), Hidden("UpdateInfoHolder"), Hidden("ChangePassHolder"), Hidden("CreateUserHolder"), Hidden("panelAvatar"), Hidden("panelThanhTich") } },
                // a mail row: open first, delete second; a rules tab: its highlight is its second image
                new SceneObject("InboxDialog", "InboxDialog", typeof(Casino.Game.CasinoHopThu))
                {
                    Children = { Hidden("PanelHolder"), new SceneObject("btnInboxEntity", "Untagged", typeof(EmailEntity))
                    { Children = { new SceneObject("button", "Untagged", typeof(UnityEngine.UI.Button)), new SceneObject("btnDel", "Untagged", typeof(UnityEngine.UI.Button)) } } }
                },
                new SceneObject("XepHangDialog", "XepHangDialog", typeof(Casino.Game.CasinoXepHang)),
                Dialog("FriendsDialog", "FriendsDialog", typeof(Casino.Game.CasinoFriends), "PanelHolder"),
                Dialog("DoiThuongDialog", "DoiThuongDialog", typeof(Casino.Game.CasinoDoiThuong), "PanelHolder"),
                Dialog("DaiLyDialog", "DaiLyDialog", typeof(Casino.Game.CasinoDaiLy), "PanelHolder"),
                Dialog("NapTienDialog", "NapTienDialog", typeof(Casino.Game.CasinoNapTien), "PanelHolder"),
                Dialog("NhiemVuDialog", "NhiemVuDialog", typeof(Casino.Game.CasinoNhiemVu), "PanelHolder"),
                new SceneObject("CasinoLuatChoi", "Untagged", typeof(Casino.Game.CasinoLuatChoi))
                {
                    Children = { new SceneObject("btnGameTypeEntity", "Untagged", typeof(UnityEngine.UI.Button), typeof(UnityEngine.UI.Image))
                    { Children = { new SceneObject("imgActive", "Untagged", typeof(UnityEngine.UI.Image)), new SceneObject("txtName", "Untagged", typeof(UnityEngine.UI.Text)) } } }
                },
                Dialog("ChatPopupManager", "Untagged", typeof(Casino.ChatPopup.ChatPopupManager), "chatPopupPanel"),
                Dialog("MenuDialog", "Untagged", typeof(Casino.Game.MenuDialog), "panel"),
                Dialog("SettingControl", "SettingControl", typeof(SettingDialog), "panel"),
                Dialog("MessageManager", "MessageManager", typeof(Message), "panel"),
            };
        }

        static void OpenThongBao(Scene scene, LoadSceneMode mode)
        {
            if (scene.name == GameConfig.SCENE_CASINO_THONGBAO)
                UnityEngine.Object.FindObjectOfType<Casino.Game.CasinoHopThu>().Show(0);
        }

        // "ThongTin": the account screen (its avatar picker closed until opened) and the setting dialog of its menu;
        // the avatar sheet holds the frames the picker skips between the avatars.
        static SceneObject[] ThongTin()
        {
            Resources.RegisterNames("Sprites/Avatar", "1", "2", "3", "avatar_vien", "avatar_vien_ngoai", "4", "5", "6", "avatarTimer", "7", "8", "9");
            return new[]
            {
                new SceneObject("ThongTinController", "Untagged", typeof(Casino.Game.CasinoThongTinController)) { Children = { Hidden("panelAvatar") } },
                new SceneObject("SettingControl", "SettingControl", typeof(SettingDialog)) { Children = { Hidden("panel") } },
            };
        }

        // "AdminTaiXiu": the Tài Xỉu admin panel; its in-game message and jar panels closed until opened.
        static SceneObject[] AdminTaiXiu() => new[]
        {
            new SceneObject("TaiXiuController", "Untagged", typeof(Casino.Game.CasinoTaiXiuController))
            { Children = { Hidden("panelMessageIngame"), Hidden("panelTraoHu") } },
        };

        // The mini-game canvas that MiniGameManager.Show() instantiates: the menu holds the three mini games
        // (named after its fields), each with its history panels; popups go under MiniMessageManager.
        // The menu and the windows start closed (each Show() zooms its window in), their rules, chat and number pad hidden.
        static void MiniGames()
        {
            Resources.Register("Prefaps/MiniGame/GameMiniCanvas", new SceneObject("GameMiniCanvas", "Untagged", typeof(Canvas))
            {
                Children =
                {
                    new SceneObject("MiniGameManager", "Untagged", typeof(Casino.MiniGameManager))
                    {
                        Children =
                        {
                            new SceneObject("MenuDetail", "Untagged") { Scale = Vector3.zero },
                            new SceneObject("taiXiuMini", "Untagged", typeof(Casino.TaiXiuMini.TaiXiuMiniManager), typeof(AudioSource))
                            {
                                Arrays = { ["_btnMucCuoc"] = 7 }, Values = { ["_betCash"] = new double[7] }, Scale = Vector3.zero,
                                Children =
                                {
                                    Hidden("panelLuatChoi"), Hidden("panelChat"), Hidden("panelNumber"),
                                    Dialog("betHistoryPanel", "Untagged", typeof(Casino.MiniGameBetHistory), "goHistoryPanel"),
                                    Dialog("rankPanel", "Untagged", typeof(Casino.TaiXiu.TaiXiuRank), "goRankPanel"),
                                    Dialog("historyDetailManager", "Untagged", typeof(Casino.TaiXiuMini.HistoryDetailManager), "goContentPanel"),
                                }
                            },
                            new SceneObject("pokerMini", "PokerMini", typeof(Casino.PokerMini.PokerMiniManager), typeof(AudioSource))
                            {
                                Values = { ["betCurrency"] = "gold" }, Scale = Vector3.zero,
                                Children = { Hidden("panelLuatChoi"), Dialog("betHistoryPanel", "Untagged", typeof(Casino.MiniGameBetHistory), "goHistoryPanel"), Dialog("noHuHistoryPanel", "Untagged", typeof(Casino.MiniGameNoHuHistory), "goHistoryPanel") }
                            },
                            new SceneObject("vqmmMini", "VQMM", typeof(Casino.VongQuayMM.VongQuayMayManManager), typeof(AudioSource))
                            {
                                Arrays = { ["bubbles"] = 10, ["itemsManagers"] = 10, ["itemsManagers2"] = 10, ["sectors"] = 10, ["sectors2"] = 10 }, Scale = Vector3.zero,
                                Children = { Hidden("panelLuatChoi"), Dialog("betHistoryPanel", "Untagged", typeof(Casino.MiniGameBetHistory), "goHistoryPanel"), Dialog("noHuHistoryPanel", "Untagged", typeof(Casino.MiniGameNoHuHistory), "goHistoryPanel") }
                            },
                        }
                    },
                    new SceneObject("MiniMessageManager", "MiniMessageManager"),
                }
            });
            Resources.RegisterNames("Sprites/VongQuayMM/Items", Enumerable.Range(1, 20).Select(i => "vqmm_" + i).ToArray());
            // The card sheet: rank and suit sprites by name ({at,2..10,j,q,k}{do,den}, {co,bich,tep,ro}{be,to}, quan{j,q,k}{do,den}).
            string[] ranks = new[] { "at" }.Concat(Enumerable.Range(2, 9).Select(i => i.ToString())).Concat(new[] { "j", "q", "k" }).ToArray();
            Resources.RegisterNames("Sprites/Cards/quanbai", ranks.SelectMany(r => new[] { r + "do", r + "den" })
                .Concat(new[] { "co", "bich", "tep", "ro" }.SelectMany(c => new[] { c + "be", c + "to" }))
                .Concat(new[] { "j", "q", "k" }.SelectMany(r => new[] { "quan" + r + "do", "quan" + r + "den" })).ToArray());
        }

        // The Chắn table: the GameManager with its four seats (seat 0 is "OwnerPlayer"), the in-table panels and dialogs it finds by tag.
        static void ChanGame()
        {
            SceneObject Seat(int i) => new SceneObject(i == 0 ? "OwnerPlayer" : "Player" + i, "Untagged", typeof(Casino.Chan.Player))
            { Field = "ListPlayers[" + i + "]", Arrays = { ["CardHolderBackground"] = 2 }, Values = { ["UserName"] = "" } };
            // a button the scene wires to the ButtonManager's handler of that name (_btnDuoi, _btnXuongTuDong: the code sends nothing for them)
            SceneObject Button(string name, bool active = false) => new SceneObject(name, "Untagged", typeof(UnityEngine.UI.Button))
            { Active = active, OnClick = "ButtonManager." + name.TrimStart('_').Replace("btn", "") + "_OnClick" };
            SceneObject gm = new SceneObject("GameManager", "GameManager", typeof(Casino.Chan.GameManager), typeof(AudioSource))
            { Arrays = { ["ListPlayers"] = 4 }, Children = { Seat(0), Seat(1), Seat(2), Seat(3) } };
            // your hand fans out from your avatar, at the bottom of the table; a card is narrow and turns about its foot
            gm.Children[0].Children.Add(new SceneObject("imgAvatar", "Untagged") { Position = new Vector3(0, -4, 0) });
            Resources.Register("Prefaps/Chan/ChanCard", new SceneObject("ChanCard", "Untagged", typeof(RectTransform), typeof(Casino.Chan.Card))
            { Values = { ["sizeDelta"] = new Vector2(4, 16), ["pivot"] = new Vector2(.5f, 0) } });
            gm.Children.AddRange(new[] { "_btnReady", "_btnBocBai", "_btnAnBai", "_btnDanhBai", "_btnChiu", "_btnBoChiu", "_btnU", "_btnBoU", "_btnXemNoc" }.Select(b => Button(b)));
            gm.Children.AddRange(new[] { "_btnDuoi", "_btnXuongTuDong", "_txtCardRemain" }.Select(Hidden));
            gm.Children.Add(new SceneObject("ChooseResultDialog", "Untagged") { Active = false, Children = { Button("btnXuong", true) } });
            SceneObject chat = ChatPanel();
            chat.Field = "_chatManager";
            gm.Children.Add(chat);
            Scene(GameConfig.SCENE_CHAN_GAME, gm, new SceneObject("ButtonManager", "Untagged", typeof(Casino.Chan.ButtonManager)),
                new SceneObject("InviteManager", "InviteManager", typeof(Casino.InviteManager)) { Children = { Hidden("_panelContent") } },
                new SceneObject("UserInfoInGame", "UserInfoInGame", typeof(Casino.GetUserInfoInGame)) { Children = { Hidden("PanelHolder") } },
                new SceneObject("XuongUManager", "XuongUManager", typeof(Casino.Chan.XuongU_Manager)) { Children = { Hidden("ItemTemplate") } },
                new SceneObject("ResultDialog", "ResultDialog", typeof(Casino.Chan.ResultDialog)) { Children = { Hidden("panel") } },
                new SceneObject("MessageManager", "MessageManager", typeof(Message)),
                new SceneObject("SettingDialog", "SettingControl", typeof(SettingDialog)));
        }

        // Mậu Binh, Sâm Lốc, Tá Lả, TLMN, Xì Tố, Xóc Đĩa, Tài Xỉu: the GameManager (tag "GameManager") with its seats "Player0".. (seat 0 is mine),
        // the toolbar's ButtonManager and the panels it finds by tag; each game's card prefab.
        static void CardTables()
        {
            SceneObject Table(Type gm, Type seat, int seats, string array = null, int count = 0, string gmArray = null, int gmCount = 0)
            {
                SceneObject o = new SceneObject("GameManager", "GameManager", gm);
                o.Arrays["_players"] = seats;
                if (gmArray != null) o.Arrays[gmArray] = gmCount;
                for (int i = 0; i < seats; i++)
                    o.Children.Add(new SceneObject("Player" + i, "Untagged", seat) { Field = "_players[" + i + "]", Arrays = { [array ?? "-"] = count } });
                return o;
            }
            SceneObject[] Panels(Type buttons, SceneObject table) => new[]
            {
                table,
                buttons == null ? null : new SceneObject("ButtonManager", "Untagged", buttons),
                ChatPanel(),
                new SceneObject("CaptureDialog", "CaptureDialog", typeof(CaptureScreen)),
                new SceneObject("SettingDialog", "SettingControl", typeof(SettingDialog)),
            }.Where(o => o != null).ToArray();
            Resources.Register("Prefaps/MauBinh/Card", new SceneObject("Card", "Untagged", typeof(SpriteRenderer), typeof(Casino.MauBinh.Card)));
            Resources.Register("Prefaps/SamLoc/Card", new SceneObject("Card", "Untagged", typeof(SpriteRenderer), typeof(Casino.SamLoc.Card)));
            Resources.Register("Prefaps/TaLa/Card", new SceneObject("Card", "Untagged", typeof(SpriteRenderer), typeof(Casino.TaLa.Card)));
            Scene(GameConfig.SCENE_MAUBINH_GAME, Panels(typeof(Casino.MauBinh.ButtonManager),
                Table(typeof(Casino.MauBinh.GameManager), typeof(Casino.MauBinh.Player), 4, "cardsArray", 13, "_txtTenChi", 3)));
            foreach (var (scene, seats) in new[] { (GameConfig.SCENE_SAMLOC_GAME, 4), (GameConfig.SCENE_SAMLOC_SOLO_GAME, 2) })
                Scene(scene, Panels(typeof(Casino.SamLoc.ButtonManager), Table(typeof(Casino.SamLoc.GameManager), typeof(Casino.SamLoc.Player), seats)));
            Scene(GameConfig.SCENE_TALA_GAME, Panels(typeof(Casino.TaLa.ButtonManager),
                Table(typeof(Casino.TaLa.GameManager), typeof(Casino.TaLa.Player), 4, "EatCardBackground", 3)));
            foreach (var (scene, seats) in new[] { (GameConfig.SCENE_TLMN_GAME, 4), (GameConfig.SCENE_TLMN_SOLO_GAME, 2) })
                Scene(scene, Panels(null, Table(typeof(Casino.TLMN.GameManager), typeof(Casino.TLMN.Player), seats)));
            Scene(GameConfig.SCENE_XITO_GAME, Panels(null, Table(typeof(Casino.XiTo.GameManager), typeof(Casino.XiTo.Player), 4, "cardsArray", 5)));
            SceneObject xocDia = Table(typeof(Casino.XocDia.GameManager), typeof(Casino.XocDia.Player), 8, null, 0, "_btnMucCuoc", 5);
            xocDia.Arrays["_txtCuaCuoc"] = 6;
            Scene(GameConfig.SCENE_XOCDIA_GAME, Panels(typeof(Casino.XocDia.ButtonManager), xocDia));
            // Tài Xỉu: the rank panel and the round detail stay closed until opened.
            Scene(GameConfig.SCENE_TAIXIU_GAME, Panels(typeof(Casino.TaiXiu.ButtonManager), new SceneObject("GameManager", "GameManager", typeof(Casino.TaiXiu.GameManager))
                { Arrays = { ["_btnMucCuoc"] = 4 }, Children = { Dialog("_rankPanel", "Untagged", typeof(Casino.TaiXiu.TaiXiuRank), "goRankPanel") } })
                .Append(Dialog("HistoryDetailManager", "HistoryDetailManager", typeof(Casino.TaiXiu.HistoryDetailManager), "goContentPanel")).ToArray());
        }

        // A chess table: the GameManager holds the board (pieces under Board, the cells drawn over them under BoardCanMove)
        // and the two seats; both games use one piece sheet (<piece>_do|_den, up_do|up_den for a face-down piece).
        static void ChessTable(string name, Type gameManager, Type buttons)
        {
            Scene(name,
                new SceneObject("GameManager", "GameManager", gameManager)
                { Arrays = { ["_players"] = 2 }, Children = { new SceneObject("Board", "Untagged"), new SceneObject("BoardCanMove", "Untagged") } },
                new SceneObject("ButtonManager", "Untagged", buttons),
                ChatPanel(),
                new SceneObject("CaptureDialog", "CaptureDialog", typeof(CaptureScreen)),
                new SceneObject("SettingDialog", "SettingControl", typeof(SettingDialog)));
            Resources.RegisterNames("Sprites/CoTuong/cotuong", new[] { "tuong", "sy", "tinh", "xe", "phao", "ma", "tot", "up" }
                .SelectMany(q => new[] { q + "_do", q + "_den" }).ToArray());
        }

        // Ba Cây and Liêng: the GameManager holds four seats "_players[i]" of three cards, the "Stilt" the cards are dealt from
        // and the table's panels; the toolbar's ButtonManager and the dialogs it finds by tag.
        static void BaCayLiengTables()
        {
            SceneObject[] Table(Type gm, Type buttons, Type seat, params SceneObject[] panels)
            {
                SceneObject o = new SceneObject("GameManager", "GameManager", gm) { Arrays = { ["_players"] = 4, ["_btnMucCuoc"] = 5, ["_btnLatBai"] = 4, ["_btnBet"] = 8 } };
                for (int i = 0; i < 4; i++)
                    o.Children.Add(new SceneObject("_players[" + i + "]", "Untagged", seat) { Arrays = { ["cards"] = 3 } });
                o.Children.Add(new SceneObject("stilt", "Stilt"));
                o.Children.AddRange(panels);
                return new[]
                {
                    o,
                    new SceneObject("ButtonManager", "Untagged", buttons),
                    ChatPanel(),
                    new SceneObject("CaptureDialog", "CaptureDialog", typeof(CaptureScreen)),
                    new SceneObject("SettingDialog", "SettingControl", typeof(SettingDialog)),
                };
            }
            Scene(GameConfig.SCENE_BACAY_GAME, Table(typeof(Casino.BaCay.GameManager), typeof(Casino.BaCay.ButtonManager), typeof(Casino.BaCay.Player),
                new SceneObject("BetInfoManager", "Untagged", typeof(Casino.BaCay.BetInfo)) { Arrays = { ["Rows"] = 3 } }));
            Scene(GameConfig.SCENE_LIENG_GAME, Table(typeof(Casino.Lieng.GameManager), typeof(Casino.Lieng.ButtonManager), typeof(Casino.Lieng.Player)));
        }

        // "RoomLobby": the table list (CasinoLobbyController), or the bet levels (RoomLobbyController) with `--lobby levels`;
        // the table list's panels start hidden; the dialogs the lobby finds by type or tag.
        static void Lobby(string[] args)
        {
            int i = Array.IndexOf(args, "--lobby");
            bool levels = i >= 0 && i + 1 < args.Length && args[i + 1] == "levels";
            SceneObject lobby = new SceneObject("LobbyController", "Untagged", levels ? typeof(Casino.Game.RoomLobbyController) : typeof(Casino.Game.CasinoLobbyController));
            if (levels) // the currency button: its icon is its second image
                lobby.Children.Add(new SceneObject("btnTien", "Untagged", typeof(UnityEngine.UI.Button), typeof(UnityEngine.UI.Image))
                { Children = { new SceneObject("icon", "Untagged", typeof(UnityEngine.UI.Image)), new SceneObject("text", "Untagged", typeof(UnityEngine.UI.Text)) } });
            else
                lobby.Children.AddRange(new[] { "passwordHintPanel", "createTablePanel", "searchRoomPanel", "leaderboardDialog", "PanelHolderUserInfo", "imgEmailUnread" }
                    .Select(Hidden));
            Scene(GameConfig.SCENE_CASINO_LOBBY, lobby, Dialog("InboxDialog", "InboxDialog", typeof(Casino.Game.CasinoHopThu), "PanelHolder"),
                Dialog("NapTienDialog", "NapTienDialog", typeof(Casino.Game.CasinoNapTien), "PanelHolder"), Dialog("SettingControl", "SettingControl", typeof(SettingDialog), "panel"));
        }

        // The in-table chat (tag "ChatManager"): closed, its two lists each inside the scroll view that the tabs switch.
        static SceneObject ChatPanel()
        {
            SceneObject Scroll(string scroll, string list) => new SceneObject(scroll, "Untagged") { Children = { new SceneObject(list, "Untagged") { Field = list } } };
            return new SceneObject("ChatManager", "ChatManager", typeof(Casino.ChatManager))
            { Children = { Hidden("_panelContent"), Scroll("QuickChatScroll", "_panelQuickChatList"), Scroll("EmoticonScroll", "_panelEmoticonList") } };
        }

        // What a scene shows only when the game calls for it.
        static SceneObject Hidden(string name) => new SceneObject(name, "Untagged") { Active = false };

        // A dialog (found by its tag) whose panel stays closed until it is opened.
        static SceneObject Dialog(string name, string tag, Type type, string panel) => new SceneObject(name, tag, type) { Children = { Hidden(panel) } };

        // Every scene holds the shared dialog box.
        static void Scene(string name, params SceneObject[] roots)
        {
            SceneManager.Register(name, roots.Append(new SceneObject("ModalPanel", "Untagged", typeof(ModalPanel))).ToArray());
        }
    }
}
