/*
 * Plays rounds through the code-built scene the way a finger would, then checks the board, the
 * tray, the score, popups and saved data. Round turns a text board and a list of tray ids into a
 * GameSituation saved in PlayerPrefs, and Play on the title then resumes it, so each test starts
 * from a chosen position. Drop and Hold drive shapes through SceneFixture's pointer calls. Filled
 * and FilledCells read the board's saved data while Shown reads blocks on screen, and tests
 * compare the two. Several tests edit SdbInstance data tables in place, either in Round's setup
 * callback or after Play.
 */
using System.Collections.Generic;
using System.Linq;
using FENLEVIA;
using FENLEVIA.Logic;
using FENLEVIA.Sdb;
using FENLEVIA.UI;
using FENLEVIA.Util;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.TestUtil;

namespace Game.Tests
{
    /// <summary>A round as a player plays it: drag, line clear and score, shape supply, game over and revive, resume.</summary>
    public class RoundTests
    {
        /// <summary>
        /// Rows run top to bottom as y, separated by '/'; the character index in a row is x.
        /// </summary>
        const string Empty = "......../......../......../......../......../......../......../........";
        // Two holes in each row and column, no 3x3 room: only small shapes fit.
        const string Holes = ".###.###/#.###.##/##.###.#/###.###./.###.###/#.###.##/##.###.#/###.###.";

        /// <summary>Launches and starts a round from a saved one: rows of '#' (block), 'B' (bomb), '.' (empty), tray shape ids (+100: turned right once), lines cleared so far.</summary>
        static SceneFixture Round(string rows, int[] tray, System.Action setup = null, int lines = 0)
        {
            // Launch builds a fresh scene, so nothing from an earlier test's round is on the
            // board.
            var f = SceneFixture.Launch();
            // Clears anything stacked over the title so Play can be pressed later.
            f.CloseAllPopups();
            var s = new GameSituation();
            // A new situation with the full number of changes from GameSetting.
            s.ResetGameSituation(SdbInstance<GameSetting>.Get().changeCount);
            s.saveInGameData.breakLineCount = lines;
            string[] r = rows.Split('/');
            // Board data is indexed [x, y], so the character r[y][x] fills column x of row y; 'B'
            // becomes a bomb, any other non-'.' character a normal block, all with shape id 1.
            for (int y = 0; y < 8; y++)
                for (int x = 0; x < 8; x++)
                    if (r[y][x] != '.')
                        s.boardData[x, y] = new SaveBlockData { onBlockType = r[y][x] == 'B' ? OnBlockType.BoomBlock : OnBlockType.NormalBlock, shapeID = 1 };
            foreach (int id in tray)
            {
                // id % 100 picks the shape from the table, e.g. 102 is shape 2 turned right once.
                bool[,] arr = GameUtil.ArrLayoutToBoolArray(SdbInstance<ShapeArray>.Get().shapes[id % 100].shapeArr);
                if (id >= 100)
                    arr = GameUtil.RotateToRightArray(arr);
                // onBlockTypes holds one NormalBlock per true cell, so a three-cell bar gets three
                // entries.
                s.shapeDataList.Add(new SaveShapeData { blockArr = arr, shapeID = id % 100, onBlockTypes = arr.Cast<bool>().Where(b => b).Select(_ => OnBlockType.NormalBlock).ToList() });
            }
            // The situation is saved before setup and Play, so Play resumes this board and tray.
            GameDataManager2.Instance.SaveDataToJson(DataType.GameSituation, s);
            // Runs after saving but before Play, so table edits and a Random seed made here apply
            // when the round starts.
            setup?.Invoke();
            f.Play();
            return f;
        }

        static bool Drop(SceneFixture f, int slot, int x, int y)
        {
            // Unlike Drag alone, Drop then waits until the tray is refilled and board and show
            // animations have ended, so the next step sees a settled round.
            bool landed = f.Drag(f.Slot(slot), x, y);
            f.Until(() => f.TrayReady() && !f.Board.isBoardAnimating && !f.Game.IsShowingAnimating);
            return landed;
        }

        /// <summary>Lifts the shape over board cell (x,y) as Drag does, without letting go.</summary>
        static void Hold(SceneFixture f, Shape shape, int x, int y)
        {
            // Lifts the shape exactly as SceneFixture.Drag does, but jumps to the end point at
            // once and never calls OnPointerUp, so shadows and lit lines can be read mid-drag.
            int w = shape.blockArr.GetLength(0), h = shape.blockArr.GetLength(1);
            Vector3 mouse = shape.transform.position;
            EngineHost.SetMousePosition(mouse);
            shape.OnPointerDown(new PointerEventData(EventSystem.current));
            f.Frames(1);
            EngineHost.SetMousePosition(mouse += new Vector3(0, 30f, 0));
            f.Frames(2);
            // Centre of the shape over the target cells, less the lift offset; e.g. a 3x1 bar at
            // (2,3) is centred on cell (3,3).
            Vector3 end = f.CellPos(x + (w - 1) / 2f, y + (h - 1) / 2f) + new Vector3(-2f, 2f, 0) - (shape.transform.position - mouse);
            EngineHost.SetMousePosition(end);
            f.Frames(2);
        }

        /// <summary>
        /// Reads the "shadow" Image on the board cell, which is enabled while a held shape would
        /// land there.
        /// </summary>
        static bool Shadow(SceneFixture f, int x, int y) => Get<Image>(f.Board.GetBoardBlockTrs(new IntVec2(x, y)).GetComponent<BoardBlock>(), "shadow").enabled;

        /// <summary>
        /// Uses the saved board data, not what is on screen; Shown covers the screen side.
        /// </summary>
        static bool Filled(SceneFixture f, int x, int y) => f.Board.GetSaveBoardData()[x, y].onBlockType != OnBlockType.None;

        /// <summary>Board cells that show a block on screen.</summary>
        static HashSet<IntVec2> Shown(SceneFixture f)
        {
            var cells = new HashSet<IntVec2>();
            // A block counts only while its scale is above 0.5, so blocks shrinking away after a
            // clear drop out; a block matches a cell when it lies within one unit of that cell's
            // centre.
            foreach (var b in Get<Transform>(f.Board, "onBlockTrs").GetComponentsInChildren<OnBoardBlock>())
                for (int y = 0; y < 8; y++)
                    for (int x = 0; x < 8; x++)
                        if (b.transform.localScale.x > 0.5f && (b.transform.position - f.CellPos(x, y)).sqrMagnitude < 1f)
                            cells.Add(new IntVec2(x, y));
            return cells;
        }

        /// <summary>Tray shapes as id and cells, e.g. "2/111".</summary>
        static string[] Tray(SceneFixture f) => f.Tray.Select(s => s.shapeID + string.Concat(s.shapeArrLayout.rows.Select(r => "/" + string.Concat(r.row.Select(b => b ? 1 : 0))))).OrderBy(t => t).ToArray();

        /// <summary>
        /// Counts only '#', so bombs written as 'B' are not included.
        /// </summary>
        static int Count(string rows) => rows.Count(c => c == '#');

        /// <summary>
        /// Index i maps to x = i % 8, y = i / 8, covering all 64 cells.
        /// </summary>
        static HashSet<IntVec2> FilledCells(SceneFixture f) => Enumerable.Range(0, 64).Select(i => new IntVec2(i % 8, i / 8)).Where(c => Filled(f, c.x, c.y)).ToHashSet();

        /// <summary>
        /// The shown text, which lags behind InGameData.Score while the board animates.
        /// </summary>
        static string ScoreText(SceneFixture f) => Get<Text>(Get<ScoreCell>(Get<TopArea>(f.Game, "topArea"), "currScoreCell"), "scoreText").text;

        static GameObject Praise(SceneFixture f, string which) => Get<GameObject>(Get<CongText>(f.Game, "congText"), which);

        [Fact]
        public void Drag_ShowsShadow_LandsWhereItFits_GoesBackElsewhere_RefillsAfterThird()
        {
            // The board starts with one block at (0,0); slot 1 holds shape 2, a three-cell row.
            var f = Round("#......./......../......../......../......../......../......../........", [0, 2, 4]);
            Shape bar = f.Slot(1);

            Hold(f, bar, 2, 3);
            Assert.True(Shadow(f, 2, 3) && Shadow(f, 3, 3) && Shadow(f, 4, 3));
            Assert.False(Shadow(f, 5, 3) || Shadow(f, 2, 2));
            bar.OnPointerUp(new PointerEventData(EventSystem.current));
            f.Wait(0.5f);
            Assert.True(Filled(f, 2, 3) && Filled(f, 3, 3) && Filled(f, 4, 3));
            // On screen exactly the old block and the three new ones.
            Assert.Equal(new[] { new IntVec2(0, 0), new IntVec2(2, 3), new IntVec2(3, 3), new IntVec2(4, 3) }.ToHashSet(), Shown(f));
            Assert.False(Shadow(f, 3, 3));
            Assert.Null(f.Slot(1));
            Assert.Equal(2, f.Tray.Count);

            // Over a filled cell, past the right edge, off the board: back to its slot.
            Shape square = f.Slot(2);
            Vector2 home = square.transform.localPosition;
            // (3,2) overlaps the bar just placed, (7,5) runs past the right edge and (12,2) is off
            // the board; each drop must fail and put the square back in its slot.
            foreach (var (x, y) in new[] { (3, 2), (7, 5), (12, 2) })
            {
                Assert.False(Drop(f, 2, x, y));
                f.Wait(0.5f);
                Assert.Equal(home, (Vector2)square.transform.localPosition);
                Assert.Same(square, f.Slot(2));
            }
            Assert.Equal(4, Shown(f).Count);

            Assert.True(Drop(f, 2, 6, 6));
            // Score 7 is the bar's three blocks plus the square's four, with no line cleared.
            Assert.Equal(7, f.Data.Score);
            // Placing the last shape empties the tray, which is refilled with three; nine blocks
            // are then on screen: 1 + 3 + 4 + 1.
            Assert.True(Drop(f, 0, 7, 0));
            Assert.Equal(3, f.Tray.Count);
            Assert.All(new[] { 0, 1, 2 }, i => Assert.NotNull(f.Slot(i)));
            Assert.Equal(9, Shown(f).Count);
        }

        [Fact]
        public void LineClear_RowAndColumn_EmptiesCells_ScoresBlocksAndLines_ShowsScoreAndPopup()
        {
            // Column 7 is full down to row 6 and row 7 to x = 6, so a single at (7,7) completes
            // both a row and a column.
            var f = Round(".......#/.......#/.......#/.......#/.......#/.......#/.......#/#######.", [0, 2, 4]);
            // A high best score keeps the best-score praise from appearing, so only the common
            // praise is tested.
            f.User.highScore.val = 1000;
            var scores = SdbInstance<GameSetting>.Get().gameScoreSetting;
            // Two lines cleared at once read breakLineScores[1].
            int expected = scores.spawnBlockScore + scores.breakLineScores[1];

            Assert.True(f.Drag(f.Slot(0), 7, 7));
            Assert.Equal(expected, f.Data.Score);
            // The model score changes at once, while the text stays at "0" until the board
            // animation ends.
            Assert.Equal("0", ScoreText(f));
            f.Until(() => !f.Board.isBoardAnimating);
            Assert.Equal(expected.ToString(), ScoreText(f));
            var popup = Object.FindObjectsOfType<ScoreEffect>().Single();
            // The popup shows only the line bonus, not the block points.
            Assert.Equal("+" + scores.breakLineScores[1], Get<Text>(popup, "_scoreText").text);
            Assert.True(f.Until(() => Praise(f, "commonText").activeSelf, 1f));
            Assert.False(Praise(f, "highScoreText").activeSelf);
            Assert.Empty(FilledCells(f));
            Assert.Empty(Shown(f));
            // After two seconds both the score popup and the praise text are gone.
            f.Wait(2f);
            Assert.False(popup.gameObject.activeInHierarchy);
            Assert.False(Praise(f, "commonText").activeSelf);
        }

        [Theory]
        [InlineData("#######./......../......../......../......../#......./......../........", false)]
        [InlineData("#######./......../......../......../......../......../......../........", true)]
        [InlineData("B######./#......./......../......../......../#......./......../........", true)]
        public void Praise_ForWholeBoardOrSpecialBlock_NotForOnePlainLine(string rows, bool praised)
        {
            // Each board is one short of a full row 0; a single at (7,0) completes it. Case 1
            // leaves a block at (0,5) and gets no praise, case 2 empties the board, and case 3
            // clears a row that holds a bomb.
            var f = Round(rows, [0, 0, 0]);
            f.User.highScore.val = 1000;

            Assert.True(f.Drag(f.Slot(0), 7, 0));
            Assert.Equal(praised, f.Until(() => Praise(f, "commonText").activeSelf, 3f));
            // In the bomb case this proves the bomb also cleared (0,1), below the cleared row.
            Assert.False(Filled(f, 0, 1));
        }

        [Fact]
        public void Praise_PassingBestScore_ShownOnce()
        {
            // Rows 0 and 2 are one block short; (0,5) keeps the board from emptying.
            var f = Round("#######./......../#######./......../......../#......./......../........", [0, 0, 0]);
            f.User.highScore.val = 5;

            Assert.True(f.Drag(f.Slot(0), 7, 0));
            Assert.True(f.Until(() => Praise(f, "highScoreText").activeSelf, 3f));
            Assert.False(Praise(f, "commonText").activeSelf);
            f.Wait(2f);
            Assert.True(f.Data.Score > 5);

            Assert.True(f.Drag(f.Slot(1), 7, 2));
            // The second clear also beats the old best but shows no praise at all, so best-score
            // praise comes once per round.
            Assert.False(f.Until(() => Praise(f, "highScoreText").activeSelf || Praise(f, "commonText").activeSelf, 3f));
        }

        [Fact]
        public void ShapeSupply_UnlocksByClearedLines_PopupUnlessIgnored_SavesList_RefillsFromUnlocked()
        {
            var f = Round("#######./......../#######./......../......../#......./......../........", [0, 0, 0]);
            ShapeData[] shapes = SdbInstance<ShapeArray>.Get().shapes;
            // Locks every shape from 1 up and stops shape 0 from being drawn, so refills can only
            // come from shapes 5 and 6 once they unlock.
            foreach (var s in shapes.Skip(1))
                s.requireLine = 99;
            shapes[0].frequency = 0;
            shapes[5].requireLine = 1;
            shapes[6].requireLine = 2;
            // Shape 6 still unlocks at two lines but without a popup.
            SdbInstance<GameSetting>.Get().ignoreUnlockIds = new[] { 6 };
            // Reads from PlayerPrefs, not the cache, so the unlock list must have been saved.
            List<int> Saved() => GameDataManager2.Instance.LoadDataFromJson<UserInfo>(DataType.UserInfo, null).unblockIdList;

            // Clearing row 0 brings the line count to 1, which unlocks shape 5 and shows its
            // popup.
            Assert.True(Drop(f, 0, 7, 0));
            Assert.True(f.Until(() => f.TopPopup == PopupType.ShapeUnlockPopup, 3f));
            Assert.Equal(5, Get<Shape>(f.Popups.GetPopup(PopupType.ShapeUnlockPopup), "showShape").shapeID);
            Assert.Equal(new[] { 5 }, Saved());
            // The unlock popup closes on its own within five seconds.
            Assert.True(f.Until(() => f.TopPopup == null, 5f));

            // Clearing row 2 brings the count to 2: shape 6 unlocks with no popup.
            Assert.True(Drop(f, 1, 7, 2));
            Assert.False(f.Until(() => f.TopPopup != null, 3f));
            Assert.Equal(new[] { 5, 6 }, Saved());

            // The third placement empties the tray, so all three new shapes come from the
            // unlocked, drawable ones.
            Assert.True(Drop(f, 2, 3, 4));
            Assert.Equal(3, f.Tray.Count);
            Assert.All(f.Tray, s => Assert.Contains(s.shapeID, new[] { 5, 6 }));
        }

        [Fact]
        public void ShapeSupply_ShippedData_ClearingToTheFirstThresholdShowsItsShapeUnlocked_ThenTheReviveOffer()
        {
            // Uses the real table: the shape with the lowest non-zero requireLine.
            ShapeData first = SdbInstance<ShapeArray>.Get().shapes.Where(s => s.requireLine > 0).OrderBy(s => s.requireLine).First();
            // The drop clears row 0 and leaves no room for the 3x3 squares.
            var f = Round("#######." + Holes.Substring(8), [0, 7, 7], lines: first.requireLine - 1);

            Assert.True(f.Drag(f.Slot(0), 7, 0));
            Assert.True(f.Until(() => f.TopPopup == PopupType.ShapeUnlockPopup, 3f));
            Assert.Equal(first.shapeId, Get<Shape>(f.Popups.GetPopup(PopupType.ShapeUnlockPopup), "showShape").shapeID);
            // The unlock closes itself; the revive offer comes after it and waits for an answer.
            var revive = f.Popups.GetPopup(PopupType.GameOverAdPopup);
            Assert.True(f.Until(() => f.TopPopup == PopupType.GameOverAdPopup && revive.isShown, 8f));
            // After three more seconds the revive offer is still on top, waiting for the player.
            f.Wait(3f);
            Assert.Equal(PopupType.GameOverAdPopup, f.TopPopup);
            Assert.True(revive.isShown);
        }

        /// <summary>Lands the single in the Holes board: nothing in the tray fits any more, the revive popup opens.</summary>
        static GameOverAdPopup GameOver(SceneFixture f)
        {
            // (0,0) is one of the holes in Holes' top row; after this drop neither 3x3 square
            // fits.
            Assert.True(f.Drag(f.Slot(0), 0, 0));
            var popup = (GameOverAdPopup)f.Popups.GetPopup(PopupType.GameOverAdPopup);
            Assert.True(f.Until(() => f.TopPopup == PopupType.GameOverAdPopup && popup.isShown, 5f));
            // (1,0) is a filled cell, dimmed below half alpha once no shape fits.
            Assert.True(f.Board.GetBlockByOnBoard(new IntVec2(1, 0)).blockBG.color.a < 0.5f);
            return popup;
        }

        /// <summary>Top-left cell of a 5x5 empty area on the board, or null.</summary>
        static IntVec2? Hole(SceneFixture f)
        {
            // x and y stop at 3 so the 5x5 window stays inside the 8x8 board.
            for (int y = 0; y < 4; y++)
                for (int x = 0; x < 4; x++)
                    if (Enumerable.Range(0, 25).All(i => !Filled(f, x + i % 5, y + i / 5)))
                        return new IntVec2(x, y);
            return null;
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void Revive_ByCoinsOrVideo_ClearsArea_PlayGoesOn_NextGameOverEndsRound(bool coins)
        {
            // 150 coins covers the coin price once; the video path keeps all 150.
            var f = Round(Holes, [0, 7, 7]);
            f.User.coin.val = 150;
            var popup = GameOver(f);
            Assert.Null(Hole(f));

            if (coins)
                popup.OnPressedCoinButton();
            else
                popup.OnPressedShowAdButton();
            f.Wait(2.5f);
            // The coin revive costs 100: 150 leaves 50.
            int left = coins ? 50 : 150;
            Assert.Equal(left, f.User.coin.val);
            if (coins)
                Assert.Equal("50", Get<Text>(f.InGame.coinArea, "coinText").text);
            Assert.Null(f.TopPopup);
            // Revive must have cleared some 5x5 area.
            IntVec2 hole = Hole(f).Value;
            Assert.Equal(FilledCells(f), Shown(f));
            // Picks a row-1 cell outside the cleared area: a hole starting at x = 0 reaches x = 4,
            // so x = 7 is outside, and one starting further right leaves x = 0 outside. Its alpha
            // must be back to 1.
            Assert.Equal(1f, f.Board.GetBlockByOnBoard(new IntVec2(hole.x == 0 ? 7 : 0, 1)).blockBG.color.a);

            // The 3x3 lands in the cleared area; the other 3x3 then has no room, and this second
            // game over goes straight to the result screen.
            Assert.True(Drop(f, 1, hole.x, hole.y));
            Assert.True(f.Until(() => f.Scenes.currSceneType == SceneType.ResultScene && !f.Scenes.IsTransition, 10f));
            Assert.Null(f.TopPopup);
            // Score 10 is the single plus the nine blocks of the square, and it becomes the best
            // score.
            Assert.Equal("10", Get<Text>(f.Result, "scoreText").text);
            Assert.Equal(10, f.User.highScore.val);
        }

        [Fact]
        public void Revive_TooFewCoins_OpensShopLack_ClosingEndsRoundSavingBest()
        {
            var f = Round(Holes, [0, 7, 7]);
            // One coin short of the revive price seen in the revive test.
            f.User.coin.val = 99;
            var popup = GameOver(f);

            popup.OnPressedCoinButton();
            Assert.True(f.Until(() => f.TopPopup == PopupType.ShopLackPopup && !Get<bool>(f.Popups, "isTransition"), 3f));
            // The shop opens with the lack-of-coins title, and no coins are taken.
            Assert.Equal("lackCoinTitle", Get<I2.Loc.Localize>(f.Popups.GetPopup(PopupType.ShopPopup), "shopTitleLocal").Term);
            Assert.Equal(99, f.User.coin.val);
            f.Popups.GetPopup(PopupType.ShopPopup).OnPressedCloseButton();
            // Closing the shop returns to the revive offer rather than ending the round.
            Assert.True(f.Until(() => f.TopPopup == PopupType.GameOverAdPopup && !Get<bool>(f.Popups, "isTransition"), 3f));

            popup.OnPressedGameOverClose();
            Assert.True(f.Until(() => f.Scenes.currSceneType == SceneType.ResultScene && !f.Scenes.IsTransition, 10f));
            Assert.True(f.IsShown(f.Result));
            Assert.Equal("1", Get<Text>(f.Result, "scoreText").text);
            // The best score must reach PlayerPrefs, not just the cache.
            Assert.Equal(1, GameDataManager2.Instance.LoadDataFromJson<UserInfo>(DataType.UserInfo, null).highScore.val);
        }

        [Theory]
        [InlineData("home")]
        [InlineData("pause")]
        [InlineData("quit")]
        public void Resume_AfterLeavingMidRound_RestoresBoardTrayScoreGaugeAndCharges(string leave)
        {
            // Row 0 is one short, so the single at (7,0) clears it; (0,5) keeps the board from
            // emptying.
            var f = Round("#######./......../......../......../......../#......./......../........", [0, 2, 4]);
            f.User.coin.val = 500;
            Assert.True(Drop(f, 0, 7, 0));
            // One change is used on slot 1, so the count saved and restored below is changeCount -
            // 1.
            SceneFixture.Child<BottomArea>(f.Game).OnPressedChangeButton();
            f.Slot(1).OnPointerDown(new PointerEventData(EventSystem.current));
            f.Until(f.TrayReady);
            f.Wait(1f);
            Image gauge = Get<Image>(Get<SpecialGauge>(f.Game, "_specialGauge"), "_guageImage");
            // State taken before leaving: board cells, tray, change count, gauge and score text,
            // compared after coming back.
            var cells = FilledCells(f);
            var tray = Tray(f);
            Assert.Equal(2, tray.Length);
            int changes = SdbInstance<GameSetting>.Get().changeCount - 1;
            Assert.Equal(changes, f.Data.CurChangeCount);
            Assert.Equal(0.1f, gauge.fillAmount, 3);
            Assert.Equal("11", ScoreText(f));

            if (leave == "home")
            {
                f.PressBack();
                f.Until(() => f.Popups.GetPopup(PopupType.PausePopup).isShown);
                ((PausePopup)f.Popups.GetPopup(PopupType.PausePopup)).OnPressedPausePopupButton("GoHome");
                f.Until(() => f.Scenes.currSceneType == SceneType.TitleScene && !f.Scenes.IsTransition);
            }
            else
            {
                // For "pause" the pause message is sent and no quit message follows, so the round
                // must already be saved on pause.
                if (leave == "pause")
                    EngineHost.SendApplicationPause(true);
                f = f.Relaunch(quit: leave == "quit");
            }
            f.Play();
            f.Wait(1f);
            // The gauge is fetched again, since a relaunch builds new scene objects.
            gauge = Get<Image>(Get<SpecialGauge>(f.Game, "_specialGauge"), "_guageImage");

            Assert.Equal(cells, FilledCells(f));
            Assert.Equal(cells, Shown(f));
            Assert.Equal(tray, Tray(f));
            Assert.Equal(11, f.Data.Score);
            Assert.Equal("11", ScoreText(f));
            Assert.Equal(0.1f, gauge.fillAmount, 3);
            Assert.Equal(changes, f.Data.CurChangeCount);
        }

        [Fact]
        public void Resume_QuitAtRevive_AsksAgain_FinishedRoundComesBackFresh()
        {
            var f = Round(Holes, [0, 7, 7]);
            GameOver(f);

            // Relaunched while the revive offer is open.
            f = f.Relaunch();
            f.Play();
            var popup = (GameOverAdPopup)f.Popups.GetPopup(PopupType.GameOverAdPopup);
            Assert.True(f.Until(() => f.TopPopup == PopupType.GameOverAdPopup && popup.isShown, 5f));
            // The resumed board still holds the Holes blocks plus the single, and the offer is
            // asked again.
            Assert.Equal(Count(Holes) + 1, FilledCells(f).Count);
            popup.OnPressedGameOverClose();
            Assert.True(f.Until(() => f.Scenes.currSceneType == SceneType.ResultScene && !f.Scenes.IsTransition, 10f));

            // After the round ended on the result screen, a relaunch and Play start a new round.
            f = f.Relaunch();
            f.Play();
            Assert.Empty(FilledCells(f));
            Assert.Empty(Shown(f));
            Assert.Equal(0, f.Data.Score);
            Assert.Equal("0", ScoreText(f));
            Assert.Equal(3, f.Tray.Count);
            Assert.Equal(SdbInstance<GameSetting>.Get().changeCount, f.Data.CurChangeCount);
            Assert.Null(f.TopPopup);
        }

        [Fact]
        public void Board_Fit_AtEdges_NotOnLockedCells()
        {
            var f = Round(Empty, [2, 2, 2]);

            // Shape 2 is a three-cell row; at x = -1 it would stick out on the left.
            Assert.False(Drop(f, 0, -1, 0));
            // (5,7) fills the last three cells of the bottom row exactly.
            Assert.True(Drop(f, 0, 5, 7));
            f.Board.AllLockBoard([new IntVec2(3, 3)], true);
            // The bar at (2,3) would cover the locked (3,3), so it is refused and (2,3) stays
            // empty.
            Assert.False(Drop(f, 1, 2, 3));
            Assert.False(Filled(f, 2, 3));
            f.Board.AllLockBoard([new IntVec2(3, 3)], false);
            Assert.True(Drop(f, 1, 2, 3));
        }

        [Fact]
        public void Board_FullLines_LitWhileHeld_AllClearedAtOnce_LineWithGapStays()
        {
            // Rows 0 and 1 miss only x = 7, row 2 has a gap at x = 0, and column 7 is full from
            // row 3 down. Tray 102 is shape 2 turned into a vertical three-cell bar.
            var f = Round("#######./#######./.######./.......#/.......#/.......#/.......#/.......#", [102, 0, 0]);
            Shape bar = f.Slot(0);

            // Held over (7,0) to (7,2), the bar completes rows 0 and 1 and column 7; row 2 still
            // has its gap.
            Hold(f, bar, 7, 0);
            // Cells in the lines that would clear take the held shape's sprite; (1,2) sits in the
            // row with a gap and keeps its own.
            Assert.Same(bar.blockArr[0, 0].blockBG.sprite, f.Board.GetBlockByOnBoard(new IntVec2(0, 1)).blockBG.sprite);
            Assert.Same(bar.blockArr[0, 0].blockBG.sprite, f.Board.GetBlockByOnBoard(new IntVec2(7, 6)).blockBG.sprite);
            Assert.NotSame(bar.blockArr[0, 0].blockBG.sprite, f.Board.GetBlockByOnBoard(new IntVec2(1, 2)).blockBG.sprite);
            bar.OnPointerUp(new PointerEventData(EventSystem.current));
            f.Until(() => !f.Board.isBoardAnimating);

            // The bar's three blocks plus the table entry for three lines at once.
            Assert.Equal(3 + SdbInstance<GameSetting>.Get().gameScoreSetting.breakLineScores[2], f.Data.Score);
            // Only row 2 remains, from x = 1 to 6.
            Assert.Equal(Enumerable.Range(1, 6).Select(x => new IntVec2(x, 2)).ToHashSet(), FilledCells(f));
            Assert.Equal(FilledCells(f), Shown(f));
        }

        [Theory]
        [InlineData(new int[0], new[] { 2, 102, 0 }, 1)]
        [InlineData(new[] { 1 }, new[] { 2, 102, 0 }, 2)]
        // The only shape that may come fits and is on show; the first one and the changed one don't fit.
        [InlineData(new[] { 0, 1 }, new[] { 4, 102, 4 }, 2)]
        // No shape that may come fits: the slot is refilled all the same.
        [InlineData(new[] { 0, 1, 2 }, new[] { 2, 102, 0 }, -1)]
        public void Change_GivesShapeThatFitsInSomeRotation_NotOnShowNorIgnored(int[] ignore, int[] tray, int id)
        {
            // Only x = 0 of rows 0-2 is empty, so only a vertical bar of up to three cells fits.
            var f = Round(".#######/.#######/.#######/########/########/########/########/########", tray,
                () => SdbInstance<GameSetting>.Get().ignoreBlockIDs = ignore);
            Assert.False(f.Board.CanPlaceShape(SdbInstance<ShapeArray>.Get().shapes[2].shapeArr, 1));
            Assert.True(f.Board.CanPlaceShape(SdbInstance<ShapeArray>.Get().shapes[2].shapeArr, 2));
            // Slot 0 cannot fit anywhere and is shown dimmed; slot 1 fits and keeps full alpha.
            Assert.True(f.Slot(0).blockArr[0, 0].blockBG.color.a < 0.5f);
            Assert.Equal(1f, f.Slot(1).blockArr[0, 0].blockBG.color.a);

            // Uses the change on slot 2, then presses slot 2 so the new shape is dealt there.
            SceneFixture.Child<BottomArea>(f.Game).OnPressedChangeButton();
            f.Slot(2).OnPointerDown(new PointerEventData(EventSystem.current));
            f.Until(f.TrayReady);
            // Even when no allowed shape fits, slot 2 is still refilled.
            Assert.Equal(3, f.Tray.Count);
            if (id < 0)
                return;
            Assert.Equal(id, f.Slot(2).shapeID);
            // Width 1 means the new shape came turned to fit the empty column.
            Assert.Equal(1, f.Slot(2).blockArr.GetLength(0));
            Assert.True(Drop(f, 2, 0, 0));
        }

        [Fact]
        public void Refill_DrawsByFrequency_KeepsIgnoredOverlapIdsApart()
        {
            var f = Round(Empty, [0, 0, 0], () =>
            {
                // Shapes from 3 up are locked and shape 2 is never drawn, so refills can only hold
                // shapes 0 and 1.
                ShapeData[] shapes = SdbInstance<ShapeArray>.Get().shapes;
                foreach (var s in shapes.Skip(3))
                    s.requireLine = 99;
                shapes[2].frequency = 0;
                // Shape 0 may not appear twice in a tray, nor in two trays in a row.
                SdbInstance<GameSetting>.Get().ignoreOverlapIDs = [0];
                // Seeded inside setup so the draws are the same on every run.
                Random.InitState(3);
            });
            var trays = new List<int[]>();
            // Each shape in its own 2x2 box: singles and dominoes fit either way.
            for (int n = 0; n < 15; n++)
            {
                // Drop n uses the 2x2 box at (n % 4 * 2, n / 4 * 2), e.g. n = 5 goes to (2,2);
                // fifteen drops use fifteen separate boxes.
                Assert.True(Drop(f, new[] { 0, 1, 2 }.First(i => f.Slot(i) != null), n % 4 * 2, n / 4 * 2));
                // After every third drop the tray has been refilled, so five trays are recorded.
                if (n % 3 == 2)
                    trays.Add(f.Tray.Select(t => t.shapeID).ToArray());
            }
            Assert.All(trays, t => Assert.DoesNotContain(2, t));
            Assert.All(trays, t => Assert.True(t.Count(i => i == 0) <= 1));
            // Pairs each tray with the one before it.
            Assert.All(trays.Skip(1).Zip(trays), p => Assert.False(p.First.Contains(0) && p.Second.Contains(0)));
            Assert.Contains(trays, t => t.Contains(0));
        }

        [Fact]
        public void Score_LinesAndSpecialBlocks_ClampedToTable_CountsLinesAndSetsInterstitial()
        {
            var f = Round(Empty, [0, 0, 0]);
            int[] table = SdbInstance<GameSetting>.Get().gameScoreSetting.breakLineScores;
            InGameData d = f.Data;

            // With true the shown text stays at "0"; the next call with false shows both, 5.
            d.AddScoreBlock(4, true);
            Assert.Equal("0", ScoreText(f));
            d.AddScoreBlock(1, false);
            Assert.Equal("5", ScoreText(f));
            d.AddScoreLine(1, 0);
            Assert.Equal(5 + table[0], d.Score);
            // One line is not enough for the in-game interstitial.
            Assert.False(f.Game.WillInterShowIngame);
            d.AddScoreLine(2, 1);
            // Two lines with 1 as the second argument read table[2].
            Assert.Equal(5 + table[0] + table[2], d.Score);
            Assert.Equal(table[2], d.ShowAddScore);
            // Line counts add up: 1 + 2 = 3, which sets the interstitial.
            Assert.Equal(3, d.BreakLineCount);
            Assert.True(f.Game.WillInterShowIngame);
            d.AddScoreLine(20, 0);
            // Twenty lines run past the table, so the bonus stays at its last entry; the count
            // still becomes 23.
            Assert.Equal(table[^1], d.ShowAddScore);
            Assert.Equal(23, d.BreakLineCount);
        }
    }
}
