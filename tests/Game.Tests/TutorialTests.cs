using System.Linq;
using FENLEVIA;
using FENLEVIA.Logic;
using FENLEVIA.Tutorial;
using FENLEVIA.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.TestUtil;

namespace Game.Tests
{
    /// <summary>The first-play tutorial: two scripted stages, the closing popup, then normal play.</summary>
    public class TutorialTests
    {
        /// <summary>The board as rows top to bottom: '.' empty, '#' block, 'B' bomb.</summary>
        static string Cells(SceneFixture f)
        {
            return string.Join("/", Enumerable.Range(0, 8).Select(y => new string(Enumerable.Range(0, 8).Select(x =>
            {
                var b = f.Board.GetBlockByOnBoard(new IntVec2(x, y));
                return b == null ? '.' : b.blockType == OnBlockType.BoomBlock ? 'B' : '#';
            }).ToArray())));
        }

        static Button[] Buttons(SceneFixture f) => Get<Button[]>(Get<InGameButtonController>(f.Game, "buttonController"), "ingameButtons");

        static bool Settled(SceneFixture f) => f.Tray.All(s => s.showRoutine == null) && !f.Board.isBoardAnimating;

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void FirstRound_PlaysTutorialByFingerThenHandsOverToNormalPlay(bool pressWhileOpening)
        {
            var f = SceneFixture.Launch();
            var popup = (TutorialPopup)f.Popups.GetPopup(PopupType.TutorialPopup);
            var pages = Get<CanvasGroup[]>(popup, "tutoGroups");
            f.Play(tutorial: true);
            Assert.True(f.Until(() => Settled(f)));

            // Stage one: first preset; shape 11 in the middle slot, shape 0 on the right.
            Assert.Equal("......../......../......../###...##/#####.##/#####.##/......../........", Cells(f));
            Assert.Equal(new[] { 11, 0 }, new[] { 1, 2 }.Select(i => f.Slot(i).shapeID));
            Assert.Null(f.Slot(0));
            Assert.All(Buttons(f), b => Assert.False(b.interactable));
            f.PressBack();
            Assert.Null(f.TopPopup);
            // Shape 0 would fit an open marked cell, but it cannot be dragged.
            Assert.False(f.Drag(f.Slot(2), 3, 3));
            // Shape 11 fits on empty rows 0-2, but only the marked cells take it; it goes back.
            Assert.False(f.Drag(f.Slot(1), 0, 0));
            f.Wait(0.5f);
            Assert.Equal(f.Slot(1).originalLocalPos, (Vector2)f.Slot(1).transform.localPosition);
            // On the marked cells it completes rows 3 to 5, which clear.
            Assert.True(f.Drag(f.Slot(1), 3, 3));
            Assert.True(f.Until(() => Cells(f) == "......../......../......../......../......../......../......../........"));

            // Stage two: second preset, gauge two short of full; T shape left, five in the middle, three right.
            Assert.True(f.Until(() => f.Slot(0)?.shapeID == 3 && Settled(f)));
            Assert.Equal("...##.../...##.../...##.../###.#.##/###...##/###.#.##/...##.../...##...", Cells(f));
            Assert.Equal(new[] { 3, 8, 2 }, new[] { 0, 1, 2 }.Select(i => f.Slot(i).shapeID));
            Assert.Equal(8, f.Data.SpecialGaugeCount);
            Assert.Equal(new[] { true, false, false }, f.Tray.Select(s => s.isCanDrag));
            Assert.True(f.Drag(f.Slot(0), 3, 3));
            // Columns 3 and 4 clear, the gauge fills and its bomb lands on cell (2,3).
            Assert.True(f.Until(() => Cells(f) == "......../......../......../##B...##/###...##/###...##/......../........"));
            Assert.Equal(0, f.Data.SpecialGaugeCount);
            f.Wait(3f);
            Assert.True(f.Drag(f.Slot(2), 3, 4));
            Assert.True(f.Until(() => Cells(f) == "......../......../......../##B...##/......../###...##/......../........"));

            // Closing popup: page one, page two after five seconds, a press closes it at once;
            // a press while it still opens closes it once it is shown.
            Assert.True(f.Until(() => f.TopPopup == PopupType.TutorialPopup));
            if (pressWhileOpening)
            {
                Assert.False(popup.isShown);
                popup.OnPressedTutorialPopup();
            }
            else
            {
                Assert.True(f.Until(() => popup.isShown));
                Assert.Equal(new[] { 1f, 0f }, pages.Select(p => p.alpha));
                f.Wait(5f);
                Assert.Equal(new[] { 0f, 1f }, pages.Select(p => p.alpha));
                popup.OnPressedTutorialPopup();
                f.Frames(2);
                Assert.False(popup.isShown);
            }
            Assert.True(f.Until(() => f.TopPopup == null, 1f));
            // No interstitial during the lesson.
            Assert.Empty(IronSource.Agent.ShownInterstitials);

            // Normal play: three random shapes, all free, buttons and back key back, nothing kept from the lesson.
            Assert.True(f.Until(f.TrayReady));
            Assert.False(f.Data.isTutorial);
            Assert.Equal(0, f.Game.spawnBoomCount);
            Assert.Empty(f.Game.GetComponentsInChildren<TutorialController>());
            Assert.Equal(3, f.Tray.Count);
            Assert.All(f.Tray, s => Assert.True(s.isCanDrag && s.isCanRotate));
            Assert.All(Get<BoardBlock[,]>(f.Board, "boardBlocks").Cast<BoardBlock>(), c => Assert.False(c.isLocked));
            Assert.All(Buttons(f), b => Assert.True(b.interactable));
            Assert.Equal(0, f.Data.Score);
            Assert.False(f.User.isFirstTutorial.val);
            Assert.True(f.Drag(f.Slot(0), 0, 0));
            var landed = f.Board.lastBlockPosList.ToList();
            f.Wait(1f);
            f.PressBack();
            Assert.Equal(PopupType.PausePopup, f.TopPopup);

            // After a relaunch: isFirstTutorial saved false, the round kept only what was played after the lesson, no tutorial.
            f = f.Relaunch();
            Assert.False(f.User.isFirstTutorial.val);
            f.CloseAllPopups();
            f.Title.OnPressedPlayButton();
            Assert.True(f.Until(() => f.Scenes.currSceneType == SceneType.InGameScene && f.TrayReady(), 20f));
            Assert.False(f.Data.isTutorial);
            Assert.Empty(f.Game.GetComponentsInChildren<TutorialController>());
            Assert.Equal(landed.Count, Cells(f).Count(c => c != '.' && c != '/'));
            Assert.All(landed, p => Assert.NotNull(f.Board.GetBlockByOnBoard(p)));
            Assert.Equal(landed.Count, f.Data.Score);
            Assert.Equal(2, f.Tray.Count);
        }
    }
}
