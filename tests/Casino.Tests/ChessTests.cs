/*
 * Drives the running chess client end to end for the CoTuong and CoUp games. Each test logs a
 * client in and seats it at a table through an extension request, then loads the game scene. It
 * then feeds the client server messages pushed through a test shell, plus clicks and method calls
 * through Game.Do, and reads the static board state and the UI. DatCo lays out an arbitrary
 * position by killing every live piece and reviving matching dead ones at the given squares.
 * NuocDi and Marked then read which squares the first piece offers. Rules turns each of its
 * positions into two rows, one per game, so those positions must give the same marks in both
 * games.
 */
using System.Collections.Generic;
using System.Linq;
using Casino.Utility;
using Host;
using Scripts.Network;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using Sfs2X.Util;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using CT = Casino.CoTuong;
using CU = Casino.CoUp;
using static Casino.Tests.Game;

namespace Casino.Tests
{
    /// <summary>
    /// Tests in the "game" collection run one at a time, which they need because they share one
    /// client connection and static board state.
    /// </summary>
    [Collection("game")]
    public class ChessTests
    {
        /// <summary>
        /// Target name passed to Shell.Server.Push by Server, so pushed commands go to this table.
        /// </summary>
        const string BAN = "Bàn 1";
        // Thế cờ "R0,5 K4,0 k3,9": hoa là quân đỏ, thường là quân đen; "u" sau tọa độ: quân úp (Cờ Úp)
        const string LOAI = "KAERCHP"; // tướng, sỹ, tượng, xe, pháo, mã, tốt theo thứ tự eQuanCo

        /// <summary>
        /// Params for the USER_JOIN_ROOM extension request. The test client and the opponent both
        /// send these same values, random play in group "1".
        /// </summary>
        static ISFSObject VaoNgauNhien()
        {
            ISFSObject p = new SFSObject();
            p.PutBool("isplayrandom", true);
            p.PutUtfString("randomGroupName", "1");
            return p;
        }

        // Đăng nhập, sang zone của game, vào bàn rồi mở cảnh bàn cờ (như RoomLobby làm)
        static void VaoBan(string game)
        {
            // Drops a connection left by an earlier test, so its listeners and login state don't
            // carry into this one.
            if (ConnectionManager.IsInitialized)
                ConnectionManager.Connection.Disconnect();
            Game.Login();
            SmartFox sfs = ConnectionManager.Connection;
            bool vao = false;
            // Clears listeners added during Game.Login, so only the two handlers below react to
            // the next login and join.
            sfs.RemoveAllEventListeners();
            // The join request can only be sent after LOGIN fires for the game's zone, which is
            // "Casino_" plus the game name.
            sfs.AddEventListener(SFSEvent.LOGIN, e => sfs.Send(new ExtensionRequest("USER_JOIN_ROOM", VaoNgauNhien())));
            sfs.AddEventListener(SFSEvent.ROOM_JOIN, e => vao = true);
            sfs.Send(new LoginRequest("tester1", "", "Casino_" + game));
            // vao is set by the ROOM_JOIN handler, and Until polls it until the join arrives.
            Game.Until(() => vao, "the table");
            // The test's handlers are removed before the scene loads, so they can't react to
            // events meant for the scene's own code.
            sfs.RemoveAllEventListeners();
            SceneManager.LoadScene(game + " Game");
            // Unity applies LoadScene on a later frame, so a frame is run before any test looks
            // for the scene's objects.
            Engine.Frame();
        }

        // Đối thủ: một client khác ngồi vào cùng bàn
        static SmartFox DoiThu(string game)
        {
            // The second account logs into the same zone with the same random-join params, so it
            // is expected to sit at the same table.
            return Seated("admin1", "Casino_" + game, VaoNgauNhien());
        }

        static void Server(string cmd, string json)
        {
            // The shell reply must start with "pushed", otherwise the test fails at this point
            // rather than later while waiting for the effect.
            Assert.StartsWith("pushed", Shell.Server.Push(BAN, cmd, json));
        }

        static void BatDau(string game, string nguoiDo = "tester1", string nguoiDen = "admin1")
        {
            VaoBan(game);
            // The user names given as nguoiDo and nguoiDen decide which side the test client
            // plays. TheBoardIsSetUpWithBothSidesAndMineBelow passes them in both orders.
            Server("GAME_START", "{\"nguoiDo\":\"" + nguoiDo + "\",\"nguoiDen\":\"" + nguoiDen + "\",\"timePlayer\":900,\"timeTurn\":60}");
            // Waits until the start has been applied and DO is the side to move. Any game name
            // other than "CoTuong" is checked against the CU board.
            Game.Until(() => game == "CoTuong" ? CT.BanCo.curPhe == CT.ePhe.DO : CU.BanCo.curPhe == CU.ePhe.DO, "the game");
        }

        // Các ô đang đánh dấu có thể đi
        static string Marked()
        {
            // Walks the 9 columns by 10 rows, with the column as the outer loop, and keeps each
            // square whose CanMove child exists. The result is therefore ordered by column, then
            // row, for example "0,2 1,1 1,3". It is an empty string when nothing is marked.
            return string.Join(" ", from i in Enumerable.Range(0, 9) from j in Enumerable.Range(0, 10)
                                    where GameObject.Find("OCo[" + i + "," + j + "]/CanMove") != null select i + "," + j);
        }

        static string Sorted(string squares)
        {
            // Puts an expected list in the same order Marked produces. The key combines the
            // character codes of the column and row digits, so the column decides first. For
            // example, "3,5" gives '3'*10+'5' = 563 and "4,2" gives 572, so "3,5" comes first.
            // This only holds for single-digit coordinates. An empty input gives an empty string.
            return string.Join(" ", squares.Split(' ', System.StringSplitOptions.RemoveEmptyEntries).OrderBy(s => s[0] * 10 + s[2]));
        }

        // Đặt thế cờ lên bàn (các quân khác bỏ ra); tới lượt phe của quân đầu tiên
        static void DatCo(string game, string theCo)
        {
            // The table is joined only when the scene isn't already active, so TheCheckTest and
            // Rules can lay positions on whatever board is open.
            if (Engine.ActiveScene != game + " Game")
                VaoBan(game);
            string[] quan = theCo.Split(' ');
            if (game == "CoTuong")
            {
                // Gathers every piece object of both sides, live or dead, so pieces can be revived
                // from this pool.
                var all = new[] { CT.BanCo.PheDo, CT.BanCo.PheDen }.SelectMany(p => new CT.QuanCo[] { p.qTuong }
                    .Concat(p.qSy).Concat(p.qTinh).Concat(p.qXe).Concat(p.qPhao).Concat(p.qMa).Concat(p.qTot)).ToList();
                // Every live piece is killed first, so only the listed pieces stay on the board.
                // The Where result is copied with ToList before pieces are killed.
                all.Where(q => !q.IsDead).ToList().ForEach(q => q.Dead());
                foreach (string s in quan)
                {
                    // Skips the letter and drops a trailing 'u', so "R0,5" or "R0,5u" gives column
                    // 0 and row 5.
                    int[] o = s.Substring(1).TrimEnd('u').Split(',').Select(int.Parse).ToArray();
                    CT.ePhe phe = char.IsUpper(s[0]) ? CT.ePhe.DO : CT.ePhe.DEN;
                    // LOAI index plus one gives the piece enum, so 'K' maps to 1 and 'P' to 7. A
                    // revived piece is no longer dead, so a repeated letter takes the next piece
                    // of that type. Listing more pieces of a type than a side owns makes First
                    // throw.
                    all.First(q => q.IsDead && q.Phe == phe && q.Ten == (CT.eQuanCo)(LOAI.IndexOf(char.ToUpper(s[0])) + 1)).Show(o[0], o[1]);
                }
                // Clears any selection left from an earlier click, so the next click selects
                // afresh.
                CT.BanCo.QuanCoSelected = null;
                // The player's side and the side to move both follow the case of the first piece,
                // so that piece is always the test client's to click and move.
                CT.BanCo.playPhe = CT.BanCo.curPhe = char.IsUpper(theCo[0]) ? CT.ePhe.DO : CT.ePhe.DEN;
            }
            else
            {
                // In CU each side has only qTuong and the qCo array, so the pool is built from
                // those.
                var all = new[] { CU.BanCo.PheDo, CU.BanCo.PheDen }.SelectMany(p => new CU.QuanCo[] { p.qTuong }.Concat(p.qCo)).ToList();
                all.Where(q => !q.IsDead).ToList().ForEach(q => q.Dead());
                foreach (string s in quan)
                {
                    int[] o = s.Substring(1).TrimEnd('u').Split(',').Select(int.Parse).ToArray();
                    CU.ePhe phe = char.IsUpper(s[0]) ? CU.ePhe.DO : CU.ePhe.DEN;
                    CU.QuanCo q = all.First(q => q.IsDead && q.Phe == phe && q.Ten == (CU.eQuanCo)(LOAI.IndexOf(char.ToUpper(s[0])) + 1));
                    q.Show(o[0], o[1]);
                    // Face-down state comes from the trailing 'u' and is set after Show. The CT
                    // branch parses the 'u' away and ignores it.
                    q.IsUp = s.EndsWith("u");
                }
                CU.BanCo.QuanCoSelected = null;
                CU.BanCo.playPhe = CU.BanCo.curPhe = char.IsUpper(theCo[0]) ? CU.ePhe.DO : CU.ePhe.DEN;
            }
        }

        // Nhấp vào quân đầu tiên của thế cờ: các ô được đánh dấu; nhấp lại thì bỏ chọn
        static string NuocDi(string game, string theCo)
        {
            DatCo(game, theCo);
            // Builds the click on the first piece's square, for example "R0,5" gives "click
            // OCo[0,5]".
            string oCo = "click OCo[" + theCo.Split(' ')[0].Substring(1).TrimEnd('u') + "]";
            Game.Do(oCo);
            string marked = Marked();
            // A second click on the same square must clear every mark. Every Rules position and
            // every CoUp position case checks this.
            Game.Do(oCo);
            Assert.Equal(string.Empty, Marked());
            return marked;
        }

        [Theory]
        [InlineData("tester1", "admin1", CT.ePhe.DO)]
        [InlineData("admin1", "tester1", CT.ePhe.DEN)]
        public void TheBoardIsSetUpWithBothSidesAndMineBelow(string nguoiDo, string nguoiDen, CT.ePhe phe)
        {
            BatDau("CoTuong", nguoiDo, nguoiDen);
            // The side the client plays follows the name given as nguoiDo: DO when the test user
            // is named there, otherwise DEN.
            Assert.Equal(phe, CT.BanCo.playPhe);
            // Each k from 0 to 89 maps to column k / 10 and row k % 10, so the count covers every
            // square.
            Assert.Equal(32, Enumerable.Range(0, 90).Count(k => CT.BanCo.ViTri[k / 10, k % 10].TenQuanCo != CT.eQuanCo.KHONG_CO));
            // Samples the client's own pieces at low rows and compares each with the square
            // mirrored through the centre (8 - cot, 9 - hang). That square holds the same piece
            // type for the other side, for example (1,2) pairs with (7,7).
            foreach (var (cot, hang, ten) in new[] { (4, 0, CT.eQuanCo.TUONG), (0, 0, CT.eQuanCo.XE), (1, 2, CT.eQuanCo.PHAO), (8, 3, CT.eQuanCo.TOT) })
            {
                Assert.Equal((ten, phe), (CT.BanCo.ViTri[cot, hang].TenQuanCo, CT.BanCo.ViTri[cot, hang].Phe));
                Assert.Equal(ten, CT.BanCo.ViTri[8 - cot, 9 - hang].TenQuanCo);
                Assert.NotEqual(phe, CT.BanCo.ViTri[8 - cot, 9 - hang].Phe);
            }
        }

        [Fact]
        public void ClickingMyPieceMarksItsSquaresAgainClearsAnotherOneSwitches()
        {
            BatDau("CoTuong");
            Game.Do("click OCo[1,0]");
            // The piece at 1,0 is expected to offer only 0,2 and 2,2.
            Assert.Equal("0,2 2,2", Marked());
            // Clicking another own piece switches the selection instead of clearing it first.
            Game.Do("click OCo[1,2]");
            Assert.Equal("0,2 1,1 1,3 1,4 1,5 1,6 1,9 2,2 3,2 4,2 5,2 6,2", Marked());
            Game.Do("click OCo[1,2]");
            Assert.Equal(string.Empty, Marked());
            // On the starting board DO plays first, and clicking the piece at 0,9, on the DEN
            // side, marks nothing.
            Game.Do("click OCo[0,9]");
            Assert.Equal(string.Empty, Marked());
        }

        [Theory]
        [InlineData("tester1", "admin1", "R0,5 K4,0 k3,9 h3,5", "ma_den")]
        [InlineData("admin1", "tester1", "r0,5 k4,0 K3,9 H3,5", "ma_do")]
        public void AMoveCapturesMarksTheLastMoveAndWarnsOfCheck(string nguoiDo, string nguoiDen, string theCo, string icon)
        {
            BatDau("CoTuong", nguoiDo, nguoiDen);
            DatCo("CoTuong", theCo);
            // In the second data row the case of the letters is flipped, so the test client plays
            // DEN and minh and doiThu are swapped accordingly.
            bool laDo = CT.BanCo.playPhe == CT.ePhe.DO;
            CT.cPhe minh = laDo ? CT.BanCo.PheDo : CT.BanCo.PheDen, doiThu = laDo ? CT.BanCo.PheDen : CT.BanCo.PheDo;
            // The rook at 0,5 moves along row 5 onto the opponent's horse at 3,5, which is a
            // capture.
            Game.Do("click OCo[0,5]", "click OCo[3,5]");
            Game.Until(() => CT.BanCo.curPhe == doiThu.Phe, "the move");
            Assert.True(doiThu.qMa[0].IsDead && !doiThu.qMa[0].gameObject.activeSelf);
            Assert.Equal((3, 5), (minh.qXe[0].Cot, minh.qXe[0].Hang));
            // The first icon in player 0's capture holder is the taken horse, shown with the
            // sprite for its side.
            Assert.Equal(icon, GameObject.Find("_players[0]/QuanAnHolder").transform.GetChild(0).GetComponent<Image>().sprite.name);
            Assert.Equal(CT.BanCo.ViTri[0, 5].transform.position, GameObject.Find("LastMoveFrom").transform.position);
            Assert.Equal(CT.BanCo.ViTri[3, 5].transform.position, GameObject.Find("LastMoveTo").transform.position);
            // From 3,5 the rook faces the opponent's king at 3,9 with nothing between, so that
            // king's image is recoloured. The colour is awaited because it may change on a later
            // frame.
            Game.Until(() => doiThu.qTuong.imgQuanCo.color == (Color)new Color32(244, 133, 13, 255), "the check warning");
            // The rook's transform reaches the target square only after some frames, so the test
            // waits for it.
            Game.Until(() => minh.qXe[0].transform.position == CT.BanCo.ViTri[3, 5].transform.position, "the rook there");
            // The turn has passed to the opponent, so clicking the client's own king marks
            // nothing.
            Game.Do("click OCo[4,0]");
            Assert.Equal(string.Empty, Marked());
        }

        [Fact]
        public void CoUpPiecesStartFaceDownRevealOnMovingAndCapturedOnesShowAsIcons()
        {
            BatDau("CoUp");
            // All of DO's qCo start face down with the "up_do" sprite, while DEN's king starts
            // face up.
            Assert.All(CU.BanCo.PheDo.qCo, q => Assert.Equal((true, "up_do"), (q.IsUp, q.imgQuanCo.sprite.name)));
            Assert.Equal((false, "tuong_den"), (CU.BanCo.PheDen.qTuong.IsUp, CU.BanCo.PheDen.qTuong.imgQuanCo.sprite.name));
            Game.Do("click OCo[0,0]");
            Assert.Equal("0,1 0,2", Marked());
            // pháo úp ở (1,2) ăn quân úp ở (1,9), lật lên là sỹ; quân bị ăn là xe
            Server("PLAYER_MOVE", "{\"fromCot\":1,\"fromHang\":2,\"toCot\":1,\"toHang\":9,\"ten\":\"SY\",\"tenBiAn\":\"XE\"}");
            // The side to move becomes DEN once the pushed move has been applied.
            Game.Until(() => CU.BanCo.curPhe == CU.ePhe.DEN, "the move");
            // The test expects index 6 of DO's qCo to hold the moved piece, now an instance of Sy
            // as named by "ten".
            CU.QuanCo sy = CU.BanCo.PheDo.qCo[6];
            Assert.IsType<CU.Sy>(sy);
            Assert.Equal((false, "sy_do", CU.eQuanCo.SY), (sy.IsUp, sy.imgQuanCo.sprite.name, CU.BanCo.ViTri[1, 9].TenQuanCo));
            Image icon = GameObject.Find("_players[0]/QuanAnHolder").transform.GetChild(0).GetComponent<Image>();
            // The rook named in "tenBiAn" appears as the first capture icon, with alpha 0.8.
            Assert.Equal(("xe_den", 0.8f), (icon.sprite.name, icon.color.a));
            // quân đen đi, rồi pháo úp ở (7,2) ăn quân úp chưa biết tên ở (7,9)
            Server("PLAYER_MOVE", "{\"fromCot\":0,\"fromHang\":9,\"toCot\":0,\"toHang\":8,\"ten\":\"PHAO\"}");
            Server("PLAYER_MOVE", "{\"fromCot\":7,\"fromHang\":2,\"toCot\":7,\"toHang\":9,\"ten\":\"XE\"}");
            // The second capture adds a second icon to the same holder.
            Game.Until(() => icon.transform.parent.childCount == 2, "the second capture");
            // This move has no "tenBiAn", so the captured piece is shown with the face-down DEN
            // sprite.
            Assert.Equal("up_den", icon.transform.parent.GetChild(1).GetComponent<Image>().sprite.name);
            // After its move, index 7 of DO's qCo is expected to be an instance of Xe, as named by
            // "ten" in the move.
            Assert.IsType<CU.Xe>(CU.BanCo.PheDo.qCo[7]);
        }

        public static IEnumerable<object[]> Rules()
        {
            // Each case pairs a position with the squares its first piece must mark. For example,
            // "p4,6 K4,0 k3,9" starts with a lower-case pawn, so DEN moves and its pawn marks only
            // 4,5. In CoTuong the 'u' suffixes are ignored, so those pieces move as ordinary
            // pieces.
            string[][] cases =
            {
                new[] { "K4,0 k3,9", "5,0 4,1" },                                // cung, không đối mặt tướng
                new[] { "K3,2 k5,9", "3,1 4,2" },
                new[] { "A4,1u K4,0 k3,9", "3,0 5,0 3,2 5,2" },
                new[] { "A4,1u K4,0 k4,9", "" },                                 // quân cản duy nhất giữa hai tướng
                new[] { "E2,0u K4,0 k3,9 p1,1", "4,2" },                         // mắt tượng
                new[] { "E2,4u K4,0 k3,9", "0,2 4,2" },                          // không qua sông
                new[] { "R0,0 K4,0 k3,9 p0,3 P2,0", "0,1 0,2 0,3 1,0" },
                new[] { "C1,2 K4,0 k3,9 P1,5 p1,7 h4,2", "0,2 1,0 1,1 1,3 1,4 1,7 2,2 3,2" }, // ngòi pháo
                new[] { "H1,0 K4,0 k3,9 P1,1", "3,1" },                          // cản chân mã
                new[] { "H4,4 K4,0 k3,9", "2,3 2,5 6,3 6,5 3,2 5,2 3,6 5,6" },
                new[] { "P0,3 K4,0 k3,9", "0,4" },
                new[] { "P4,5 K4,0 k3,9", "4,6 3,5 5,5" },                       // qua sông đi ngang
                new[] { "p4,6 K4,0 k3,9", "4,5" },
                new[] { "R4,1 K4,0 k3,9 r4,5", "4,2 4,3 4,4 4,5" },               // không để tướng bị chiếu
            };
            // Every case becomes two rows, one per game, so the 14 cases run as 28.
            return cases.SelectMany(c => new[] { new object[] { "CoTuong", c[0], c[1] }, new object[] { "CoUp", c[0], c[1] } });
        }

        [Theory]
        [MemberData(nameof(Rules))]
        public void EachPieceMarksExactlyItsLegalSquares(string game, string theCo, string squares)
        {
            Assert.Equal(Sorted(squares), NuocDi(game, theCo));
        }

        [Theory]
        [InlineData("A4,4 K4,0 k3,9", "3,3 3,5 5,3 5,5")]
        [InlineData("A3,0u K4,0 k3,9", "4,1")]
        [InlineData("A3,0 K4,0 k3,9", "2,1 4,1")]
        [InlineData("E2,4 K4,0 k3,9", "0,2 0,6 4,2 4,6")]
        [InlineData("E0,2 K4,0 k3,9", "2,0 2,4")]
        public void CoUpRevealedAdvisorsAndElephantsLeavePalaceAndRiver(string theCo, string squares)
        {
            Assert.Equal(Sorted(squares), NuocDi("CoUp", theCo));
        }

        [Theory]
        [InlineData("CoTuong", "K4,0 k3,9 r4,5", true)]
        [InlineData("CoTuong", "K4,0 k3,9 r4,5 P4,2", false)]
        [InlineData("CoTuong", "K4,0 k3,9 c4,5 P4,2", true)]
        [InlineData("CoTuong", "K4,0 k3,9 h3,2", true)]
        [InlineData("CoTuong", "K4,0 k3,9 h3,2 P3,1", false)]
        [InlineData("CoTuong", "K4,0 k3,9 p4,1", true)]
        [InlineData("CoTuong", "K4,0 k3,9 a3,1", false)]
        [InlineData("CoUp", "K4,0 k3,9 r4,5", true)]
        [InlineData("CoUp", "K4,0 k3,9 c4,5 P4,2", true)]
        [InlineData("CoUp", "K4,0 k3,9 h3,2 P3,1", false)]
        [InlineData("CoUp", "K4,0 k3,9 a3,1", true)]
        public void TheCheckTest(string game, string theCo, bool chieu)
        {
            // An uppercase K comes first in each position, so DO is the side to move when the
            // check is computed.
            DatCo(game, theCo);
            Assert.Equal(chieu, game == "CoTuong" ? CT.BanCo.ChieuTuong(CT.BanCo.PheDo.qTuong) : CU.BanCo.ChieuTuong(CU.BanCo.PheDo.qTuong));
        }

        [Theory]
        [InlineData("CoTuong")]
        [InlineData("CoUp")]
        public void TheClockShowsTwoDigitSeconds(string game)
        {
            BatDau(game);
            // The clock text must have minutes, a colon and exactly two digits of seconds.
            Assert.Matches(@"^\d+:\d\d$", GameObject.Find("_players[0]/txtTimePlay").GetComponent<Text>().text);
        }

        [Fact]
        public void ReadyIsOfferedWhenTheOpponentSitsAndTheServerMarksIt()
        {
            // No game is started here, so the ready button starts hidden while no opponent is
            // seated.
            VaoBan("CoTuong");
            CT.GameManager gm = GameObject.FindGameObjectWithTag("GameManager").GetComponent<CT.GameManager>();
            Assert.False(gm._btnReady.activeSelf);
            SmartFox doiThu = DoiThu("CoTuong");
            // The button only appears once the opponent's client has sat down.
            Game.Until(() => gm._btnReady.activeSelf, "the ready button");
            Game.Do("call ButtonManager.Ready_OnClick");
            Assert.False(gm._btnReady.activeSelf);
            Game.Until(() => gm._players[0].IsReady, "ready");
            // The opponent's ready state reaches the test client only through the pushed
            // PLAYER_READY.
            Server("PLAYER_READY", "{\"userName\":\"admin1\",\"isReady\":true}");
            Game.Until(() => gm._players[1].IsReady, "the opponent ready");
            // Disconnecting the opponent must hide player slot 1.
            doiThu.Disconnect();
            Game.Until(() => !gm._players[1].gameObject.activeSelf, "the opponent gone");
        }

        [Fact]
        public void ADrawIsOfferedAfterFiveMinutesOnceAndTheOpponentConfirmsOne()
        {
            // Before GAME_START the client only watches the table, so asking for a draw is refused
            // with the spectator message.
            VaoBan("CoTuong");
            Game.Do("call ButtonManager.XinHoa_OnClick");
            Assert.Equal("Bạn là người xem", Modal());
            // BatDau calls VaoBan again, which reconnects and rejoins before starting the game.
            BatDau("CoTuong");
            CT.GameManager gm = GameObject.FindGameObjectWithTag("GameManager").GetComponent<CT.GameManager>();
            Game.Do("call ButtonManager.XinHoa_OnClick");
            Assert.Equal("Phải đủ 5 phút mới có thể xin hòa", Modal());
            // Setting TimePlay to 500 passes the time check that refused the first request.
            gm._players[0].TimePlay = 500;
            Game.Do("call ButtonManager.XinHoa_OnClick");
            Assert.Equal("Đã gửi yêu cầu xin hòa.", gm.msgBox.txtMessage.text);
            // A second request right after the first is refused.
            Game.Do("call ButtonManager.XinHoa_OnClick");
            Assert.Equal("Bạn vừa xin hòa xong", Modal());
            Server("PLAYER_XIN_HOA", "{\"userName\":\"admin1\"}");
            Game.Until(() => Modal() == "admin1 xin hòa. Bạn có đồng ý?", "the opponent's offer");
            // Confirming the opponent's draw offer, then GAME_FINISH with an empty winner, ends
            // the game as a draw.
            ModalPanel.Instance().btnOk.onClick.Invoke();
            Server("GAME_FINISH", "{\"winner\":\"\"}");
            Game.Until(() => Modal() == "Ván cờ hòa.", "the draw");
        }

        [Fact]
        public void ResigningWaitsForTheServersEnd()
        {
            BatDau("CoTuong");
            Game.Do("call ButtonManager.XinThua_OnClick");
            // Resigning only shows the waiting indicator. The result arrives with the server's
            // GAME_FINISH.
            Assert.True(Waiting.IsShowing);
            Server("GAME_FINISH", "{\"winner\":\"admin1\"}");
            Game.Until(() => !Waiting.IsShowing, "the end");
            Assert.Equal("Bạn đã thua!", Modal());
            // Once the game is over, clicking a piece marks nothing.
            Game.Do("click OCo[0,0]");
            Assert.Equal(string.Empty, Marked());
        }

        [Fact]
        public void LeavingDuringAGameAsksFirstThenGoesToTheLobbyAtTheEnd()
        {
            BatDau("CoUp");
            Game.Do("call ButtonManager.Back_OnClick");
            Assert.Equal("Bạn muốn rời khỏi bàn khi hết ván?", Modal());
            // Confirming the prompt defers leaving until the game ends. GAME_FINISH then takes the
            // client to the lobby scene.
            ModalPanel.Instance().btnOk.onClick.Invoke();
            Server("GAME_FINISH", "{\"winner\":\"tester1\"}");
            Game.Until(() => Engine.ActiveScene == GameConfig.SCENE_CASINO_LOBBY, "the lobby");
        }

        [Theory]
        [InlineData("CoTuong", "Chat_OnClick", "ChatManager/_panelContent")]
        [InlineData("CoTuong", "Camera_OnClick", "CaptureDialog/panel")]
        [InlineData("CoTuong", "Setting_OnClick", "SettingDialog/panel")]
        [InlineData("CoUp", "Chat_OnClick", "ChatManager/_panelContent")]
        [InlineData("CoUp", "Camera_OnClick", "CaptureDialog/panel")]
        [InlineData("CoUp", "Setting_OnClick", "SettingDialog/panel")]
        public void TheTableButtonsOpenTheirPanels(string game, string button, string panel)
        {
            VaoBan(game);
            // GameObject.Find only finds active objects, so the panel is hidden first. NotNull
            // then proves the button showed it again.
            GameObject.Find(panel)?.SetActive(false);
            Game.Do("call ButtonManager." + button, "wait 0.1"); // the screenshot is taken once the frame is drawn
            Assert.NotNull(GameObject.Find(panel));
        }
    }
}
