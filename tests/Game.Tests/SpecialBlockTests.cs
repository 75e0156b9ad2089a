/*
 * Drives whole rounds from a saved board to test layer blocks, bombs, range bombs, the special
 * gauge, the bomb ability and the change item. Each scene test writes an 8 by 8 board in a
 * one-character-per-cell notation, along with a tray, through Resume. It makes one move with the
 * fixture, then compares the result in the same notation through Settle. Settle also checks that
 * the save data and the block objects on screen agree. Cells and Types must stay index-aligned,
 * since Resume and Board both translate through them.
 */
using System;
using System.Linq;
using FENLEVIA;
using FENLEVIA.Logic;
using FENLEVIA.Sdb;
using FENLEVIA.Util;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.TestUtil;

namespace Game.Tests
{
    /// <summary>Layer blocks, the gauge and its bombs, bombs going off, and the change item.</summary>
    public class SpecialBlockTests
    {
        const OnBlockType N = OnBlockType.NormalBlock, L = OnBlockType.LayerBlock2;
        /// <summary>
        /// The character at index i of Cells stands for Types[i]: 'o' is a normal block, 'L' a
        /// layer block, 'B' a bomb and 'R' a range bomb. Reordering one without the other relabels
        /// every board here.
        /// </summary>
        static readonly string Cells = ".oLBR";
        static readonly OnBlockType[] Types = { OnBlockType.None, N, L, OnBlockType.BoomBlock, OnBlockType.BoomRangeBlock };

        /// <summary>
        /// Builds a tray entry from the shape table's layout for id. With no types given, every
        /// filled cell becomes a normal block; otherwise the given types are used in the order the
        /// filled cells are enumerated.
        /// </summary>
        static SaveShapeData Shape(int id, params OnBlockType[] types)
        {
            var arr = GameUtil.ArrLayoutToBoolArray(SdbInstance<ShapeArray>.Get().shapes[id].shapeArr);
            // Cast<bool> walks the two-dimensional array in row-major index order, so a shape with
            // three filled cells gets three Ns.
            var types2 = types.Length > 0 ? types : arr.Cast<bool>().Where(b => b).Select(b => N);
            return new SaveShapeData { blockArr = arr, shapeID = id, onBlockTypes = types2.ToList() };
        }

        /// <summary>A saved round (rows top to bottom: . o L B R) resumed by Play, as after a restart.</summary>
        static SceneFixture Resume(string board, SaveShapeData[] tray, Action<GameSituation> edit = null)
        {
            var f = SceneFixture.Launch();
            var gs = new GameSituation();
            gs.ResetGameSituation(SdbInstance<GameSetting>.Get().changeCount);
            // Rows are split on '/', with row 0 at the top. Each row needs 8 characters. A
            // character not in Cells gives IndexOf -1, and Types[-1] throws.
            string[] rows = board.Split('/');
            for (int y = 0; y < 8; y++)
                for (int x = 0; x < 8; x++)
                    gs.boardData[x, y] = new SaveBlockData { onBlockType = Types[Cells.IndexOf(rows[y][x])], shapeID = 1 };
            gs.shapeDataList = tray.ToList();
            // The edit runs after the board and tray are filled and before the save. Counters it
            // sets, such as cleared lines, gauge or bombs spawned, are therefore what the resumed
            // round starts from.
            edit?.Invoke(gs);
            GameDataManager2.Instance.SaveDataToJson(DataType.GameSituation, gs);
            f.Play();
            return f;
        }

        /// <summary>The board as the save data holds it, in Resume's notation.</summary>
        static string Board(SaveBlockData[,] save)
        {
            // Each row becomes 8 characters and rows are joined by '/', so cell (x, y) sits at
            // index y * 9 + x. For example, (1, 1) is at 10 and (6, 6) at 60.
            return string.Join("/", Enumerable.Range(0, 8).Select(y =>
                new string(Enumerable.Range(0, 8).Select(x => Cells[Array.IndexOf(Types, save[x, y].onBlockType)]).ToArray())));
        }

        /// <summary>
        /// Waits for the clear to end, then checks the board, the save data and the screen agree: a
        /// block object on each filled cell, none on an empty one, no other block shown on the board.
        /// </summary>
        static void Settle(SceneFixture f, string expected)
        {
            f.Until(() => !f.Board.isBoardAnimating);
            // After the board stops animating, two more seconds pass before anything is read.
            f.Wait(2f);
            Assert.Equal(expected, Board(f.Board.GetSaveBoardData()));
            // Every OnBoardBlock under onBlockTrs is collected, and each one matched to a cell is
            // removed below. Anything left over is a block on screen that no cell holds.
            var shown = Get<Transform>(f.Board, "onBlockTrs").GetComponentsInChildren<OnBoardBlock>().ToList();
            for (int y = 0; y < 8; y++)
                for (int x = 0; x < 8; x++)
                {
                    var block = f.Board.GetBlockByOnBoard(new IntVec2(x, y));
                    // A '.' in the expected string must match no block at that cell, and any other
                    // character must match one.
                    Assert.Equal(expected[y * 9 + x] == '.', block == null);
                    if (block != null)
                    {
                        Assert.Contains(block, shown);
                        // The block must sit exactly at its cell's board position, so a block left
                        // mid-flight or at an old place fails here.
                        Assert.Equal(f.Board.GetBoardTrsPosByPos(new IntVec2(x, y)), (Vector2)block.transform.position);
                    }
                    // This also runs for empty cells, where removing null from the list changes
                    // nothing.
                    shown.Remove(block);
                }
            Assert.True(shown.Count == 0, string.Join(",", shown.Select(b => b.name + "@" + b.transform.position)));
        }

        static BottomArea Bottom(SceneFixture f) => Get<BottomArea>(f.Game, "bottomArea");

        [Fact]
        public void LayerBlock_CaughtInClearStaysAsNormalBlock_NextClearRemovesIt_CycleDueGivesNewTrayOne()
        {
            // Row 0 lacks cells 5 to 7, and column 6 is filled only on rows 1 to 6. The
            // three-block shape dropped at (5, 0) therefore completes row 0 alone and puts its
            // layer block at (6, 0).
            var f = Resume("ooooo.../......o./......o./......o./......o./......o./......o./oooooo.o",
                new[] { Shape(2, N, L, N), Shape(0) }, gs => gs.saveInGameData.breakLineCount = 9);
            // The block kept here is the L of N, L, N, as the type check confirms.
            var layer = f.Slot(0).blockArr[1, 0];
            Assert.IsType<LayerBlock>(layer);

            Assert.True(f.Drag(f.Slot(0), 5, 0));
            Settle(f, "......o./......o./......o./......o./......o./......o./......o./oooooo.o");
            // Assert.Same shows the cleared row leaves the same layer block object at (6, 0), and
            // its front image is turned off.
            Assert.Same(layer, f.Board.GetBlockByOnBoard(new IntVec2(6, 0)));
            Assert.False(Get<Image>(layer, "frontImage").enabled);
            Assert.Equal(10, f.Data.BreakLineCount);

            // Seeding Unity's random generator makes the tray drawn after this clear repeatable.
            UnityEngine.Random.InitState(1);
            // The block at (6, 7) completes both row 7 and column 6: two lines, taking the count
            // from 10 to 12.
            Assert.True(f.Drag(f.Slot(1), 6, 7));
            Settle(f, "......../......../......../......../......../......../......../........");
            Assert.False(layer.gameObject.activeSelf);
            Assert.Equal(12, f.Data.BreakLineCount);
            f.Until(f.TrayReady);
            Assert.Equal(3, f.Tray.Count);
            // Both the shown tray and the generator's save data must hold exactly one layer block.
            Assert.Single(f.Tray.SelectMany(s => s.blockTypeList), t => t == L);
            Assert.Single(f.Gen.GetSaveShapeData().SelectMany(s => s.onBlockTypes), t => t == L);
        }

        [Fact]
        public void Gauge_ClearedLinesFillIt_AtMaxItResetsAndAfterTwoBombsARangeBombFliesOntoAnInnerNormalBlock()
        {
            // A block at (7, 4) completes both row 4 and column 7. The gauge starts at 8, and two
            // bombs have already spawned.
            var f = Resume("o......o/.o.....o/..o....o/.......o/ooooooo./.......o/......oo/.......o",
                new[] { Shape(0), Shape(4) }, gs => { gs.saveInGameData.specialGaugeCount = 8; gs.spawnBoomCount.val = 2; });
            var gauge = Get<SpecialGauge>(f.Game, "_specialGauge");

            Assert.True(f.Drag(f.Slot(0), 7, 4));
            // This is checked right after the drop, before the wait that lets the spawned bomb
            // land.
            Assert.Equal(0, f.Data.SpecialGaugeCount);
            f.Wait(2.5f);
            // After the clear, (0, 0), (1, 1), (2, 2) and (6, 6) are left; (7, 6) went with column
            // 7.
            string board = Board(f.Board.GetSaveBoardData());
            Assert.Single(board, c => c == 'R');
            // One of the inner normal blocks (1,1), (2,2), (6,6); edge blocks only when no inner one is left.
            Assert.Contains(board.IndexOf('R'), new[] { 10, 20, 60 });
            Settle(f, board);
            // The cell comes from Board's layout inverted: x = index % 9, y = index / 9.
            Assert.IsType<BoomRangeBlock>(f.Board.GetBlockByOnBoard(new IntVec2(board.IndexOf('R') % 9, board.IndexOf('R') / 9)));
            Assert.Equal(0f, Get<Image>(gauge, "_guageImage").fillAmount);

            // Pausing the application is expected to store the round in PlayerPrefs under
            // GameSituation. The stored copy must match the board and the reset gauge, with the
            // spawn count raised from 2 to 3.
            EngineHost.SendApplicationPause(true);
            var saved = FastJson.Deserialize<GameSituation>(PlayerPrefs.GetString("GameSituation"));
            Assert.Equal(board, Board(saved.boardData));
            Assert.Equal(0, saved.saveInGameData.specialGaugeCount);
            Assert.Equal(3, saved.spawnBoomCount.val);
        }

        [Fact]
        public void Bomb_RowThroughItClearsRowsBesideIt_ChainedBombGoesOff_PraiseShownAndScored()
        {
            // The drop at (7, 4) completes row 4 through the B at (2, 4), whose blast clears rows
            // 3 and 5. The B at (5, 3) is caught and goes off in turn, taking row 2, so only rows
            // 1 and 6 keep blocks.
            var f = Resume("......../o......./oo.oo.../o....B../ooBoooo./...o..../o......o/........",
                new[] { Shape(0), Shape(4) });
            var praise = Get<GameObject>(Get<CongText>(f.Game, "congText"), "commonText");
            f.User.highScore.val = 1000;

            Assert.True(f.Drag(f.Slot(0), 7, 4));
            Assert.Equal(1 + SdbInstance<GameSetting>.Get().gameScoreSetting.breakLineScores[2], f.Data.Score);
            Assert.True(f.Until(() => praise.activeSelf));
            Settle(f, "......../o......./......../......../......../......../o......o/........");
            // Only the completed row counts as a broken line; the rows cleared by blasts do not
            // raise it.
            Assert.Equal(1, f.Data.BreakLineCount);

            // Two bombs in the cleared row, each in the other's blast: each goes off once.
            f = Resume("......../......../......../......../ooBooBo./......../......../........", new[] { Shape(0), Shape(4) });
            Assert.True(f.Drag(f.Slot(0), 7, 4));
            Assert.Equal(1 + SdbInstance<GameSetting>.Get().gameScoreSetting.breakLineScores[2], f.Data.Score);
            Settle(f, "......../......../......../......../......../......../......../........");
        }

        [Fact]
        public void BombChain_ColumnClearsColumnsBeside_RowAndColumnOrRangeBombClearBothWays()
        {
            // A column through a bomb clears the columns beside it; a bomb in that blast goes off the same way.
            var f = Resume("..o...../..oo..../..oB..o./...o..../...o..../...o..../..ooBo../oo.o....",
                new[] { Shape(0), Shape(4) });
            // The drop at (3, 0) completes column 3. The B at (3, 2) clears columns 2 and 4, and
            // the B at (4, 6) in column 4 then clears columns 3 and 5.
            Assert.True(f.Drag(f.Slot(0), 3, 0));
            Settle(f, "......../......../......o./......../......../......../......../oo......");

            // A bomb where a cleared row and a cleared column cross clears three rows and three columns.
            f = Resume("....o.../....o.../o...o..o/oo..o.oo/oo..Booo/o.o...o./....o.../...oo.oo",
                new[] { Shape(10), Shape(0) });
            Assert.True(f.Drag(f.Slot(0), 2, 4));
            Settle(f, "......../......../o......o/......../......../......../......../......oo");

            // A range bomb caught in a row alone clears both ways.
            f = Resume("..o...../o......./..o....o/.o.o..../ooRoooo./o..o..../..o...../..o....o",
                new[] { Shape(0), Shape(4) });
            // R at (2, 4) takes rows 3 to 5 and columns 1 to 3, so only (0, 1), (7, 2) and (7, 7)
            // stay.
            Assert.True(f.Drag(f.Slot(0), 7, 4));
            Settle(f, "......../o......./.......o/......../......../......../......../.......o");

            // A bomb in a range bomb's blast goes off both ways too, as its wave shows it.
            f = Resume("o.....o./......../......../......B./ooRoooo./......../......../.......o",
                new[] { Shape(0), Shape(4) });
            // The R takes rows 3 to 5 and columns 1 to 3. The B at (6, 3) it catches takes rows 2
            // to 4 and columns 5 to 7, including (6, 0) and (7, 7), so only (0, 0) is left.
            Assert.True(f.Drag(f.Slot(0), 7, 4));
            Settle(f, "o......./......../......../......../......../......../......../........");
        }

        [Fact]
        public void LayerBlock_OneHitLeavesANormalBlock_ASecondHitInTheSameClearRemovesIt()
        {
            // Layer blocks sit at (7, 0), (0, 3) and (4, 4). Column 7 hits (7, 0) once, and the
            // B's blast on row 3 hits (0, 3) once. (4, 4) lies in the completed row and in the
            // bomb's blast.
            var f = Resume(".......L/.......o/.......o/L......o/ooBoLoo./...o...o/.......o/.......o", new[] { Shape(0), Shape(4) });
            // These are taken before the move, so the final check is on the same objects.
            var survivors = new[] { f.Board.GetBlockByOnBoard(new IntVec2(7, 0)), f.Board.GetBlockByOnBoard(new IntVec2(0, 3)) };
            Assert.True(f.Drag(f.Slot(0), 7, 4));
            Settle(f, ".......o/......../......../o......./......../......../......../........");
            Assert.All(survivors, b => Assert.False(Get<Image>(b, "frontImage").enabled));
        }

        [Fact]
        public void IsSpawnSpecialBlock_NotBeforeRequireLine_ThenEachRandomCycleOfItsTier()
        {
            // Tier 0 starts at 10 lines with a gap of 5 or 6; tier 1 starts at 20 lines with a
            // fixed gap of 2.
            var cycle = new RandomLineCycle { requireLine = new[] { 10, 20 }, cycleRandMinLine = new[] { 5, 2 }, cycleRandMaxLine = new[] { 6, 2 } };
            Assert.False(GameUtil.IsSpawnSpecialBlock(cycle, 9));
            Assert.True(GameUtil.IsSpawnSpecialBlock(cycle, 10));
            // A spawn at 10 sets the next due count to 10 plus 5 or 6.
            Assert.InRange(cycle.nextClearedLine, 15, 16);
            Assert.False(GameUtil.IsSpawnSpecialBlock(cycle, 14));
            // At 21 the count has passed requireLine[1], so tier 1's gap applies: 21 + 2 = 23, and
            // 22 is too early.
            Assert.True(GameUtil.IsSpawnSpecialBlock(cycle, 21));
            Assert.Equal(23, cycle.nextClearedLine);
            Assert.False(GameUtil.IsSpawnSpecialBlock(cycle, 22));
            Assert.True(GameUtil.IsSpawnSpecialBlock(cycle, 23));
        }

        [Fact]
        public void UseAbility_RangeBombOnThirdAndEverySixthAfter_NothingWithoutANormalBlock()
        {
            // There are seven normal blocks, one for each loop case, and every call must turn
            // exactly one of them into a bomb.
            var f = Resume("......../.o.o.o../......../.o.o.o../......../.o....../......../........",
                new[] { Shape(0) });
            // The bombs spawned before this one, and the kind this one is.
            foreach (var (count, kind) in new[] { (2, 'R'), (0, 'B'), (1, 'B'), (3, 'B'), (7, 'B'), (8, 'R'), (14, 'R') })
            {
                // The count is set directly, so each case stands alone; 2, 8 and 14 all leave 2
                // when divided by 6.
                f.Game.spawnBoomCount = count;
                string before = Board(f.Board.GetSaveBoardData());
                f.Game.UseAbility(Vector2.zero);
                string after = Board(f.Board.GetSaveBoardData());
                var changed = Enumerable.Range(0, after.Length).Where(i => before[i] != after[i]).ToList();
                Assert.Single(changed);
                Assert.Equal(('o', kind), (before[changed[0]], after[changed[0]]));
            }
            // Every normal block is now a bomb, so one more call must leave the board, save and
            // screen as they were.
            string full = Board(f.Board.GetSaveBoardData());
            f.Game.UseAbility(Vector2.zero);
            Settle(f, full);
        }

        [Fact]
        public void ChangeItem_PulsesTray_TapSwapsForAFittingNewShape_TakesCoinsAndCharge_PressAgainCancels()
        {
            // The board is nearly full, so few shapes fit. The save gives one change charge and
            // tray shapes 7, 0 and 5.
            var f = Resume("...ooooo/oooo.ooo/oooooo.o/ooo.oooo/ooooooo./ooooo.oo/o.oooooo/ooo.oooo",
                new[] { Shape(7), Shape(0), Shape(5) }, gs => gs.saveInGameData.leftChangeItemCount = 1);
            var item = Bottom(f).GetChangeItem();
            int coins = f.User.coin.val, cost = SdbInstance<CommonSetting>.Get().changeItemCost;
            Assert.Equal(Get<Sprite>(item, "enableSprite"), Get<Image>(item, "_iconImage").sprite);

            Bottom(f).OnPressedChangeButton();
            f.Wait(0.2f);
            // The first press shrinks the slots below full scale; the second press restores them
            // with no coins or charge spent.
            Assert.All(f.Tray, s => Assert.True(s.transform.localScale.x < 0.99f));
            Bottom(f).OnPressedChangeButton();
            f.Wait(0.2f);
            Assert.All(f.Tray, s => Assert.Equal(Vector3.one, s.transform.localScale));
            Assert.Equal(new[] { 7, 0, 5 }, new[] { 0, 1, 2 }.Select(i => f.Slot(i).shapeID));
            Assert.Equal((coins, 1), (f.User.coin.val, f.Data.CurChangeCount));

            Bottom(f).OnPressedChangeButton();
            f.Wait(0.2f);
            // Tapping slot 0 while the item is active swaps only that shape for 1 or 2. It takes
            // the cost from the coins, uses up the charge and updates the coin label.
            f.Slot(0).OnPointerDown(new PointerEventData(EventSystem.current));
            f.Until(f.TrayReady);
            f.Wait(1f);
            Assert.Contains(f.Slot(0).shapeID, new[] { 1, 2 });
            Assert.Equal(new[] { 0, 5 }, new[] { 1, 2 }.Select(i => f.Slot(i).shapeID));
            Assert.All(f.Tray, s => Assert.Equal(Vector3.one, s.transform.localScale));
            Assert.Equal((coins - cost, 0), (f.User.coin.val, f.Data.CurChangeCount));
            Assert.Equal((coins - cost).ToString(), Get<Text>(f.InGame.coinArea, "coinText").text);

            // With no charge left, the icon shows disableSprite_day, and a further press does not
            // start the item.
            Assert.Equal(Get<Sprite>(item, "disableSprite_day"), Get<Image>(item, "_iconImage").sprite);
            Bottom(f).OnPressedChangeButton();
            f.Wait(0.2f);
            Assert.False(f.Gen.IsUsingItem());
            Assert.All(f.Tray, s => Assert.Equal(Vector3.one, s.transform.localScale));
        }
    }
}
