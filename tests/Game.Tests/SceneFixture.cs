// What the game's engine scene would hold, built in code, and the moves a player makes on it.
//
// Usage (tests share the engine's statics: one test at a time; each test starts with Build/Launch):
//   var f = SceneFixture.Launch();      // ResetAll, build the scene, Main.Start as the engine does, frames until the title is shown
//   var f = SceneFixture.Build(seed);   // only build (e.g. to change PlayerPrefs first), then f.Start(); Random is seeded
//   f = f.Relaunch();                   // quit and start again on what PlayerPrefs saved to file (same day);
//                                       // Relaunch(quit: false): the app was killed in the background, no quit message
//   f.Frames(n); f.Wait(seconds); f.Until(() => cond[, maxSeconds]);
//   f.PressBack();                      // Escape down for one frame
//   f.Play(tutorial: false);            // close open popups, press Play on the title, wait till the round is playable
//                                       // (tutorial: false marks the first-play tutorial done, as a returning player)
//   f.Drag(f.Slot(1), x, y)             // drag the tray shape so its top-left cell lands on board cell (x,y), as a finger;
//                                       // returns true when it landed; f.Board.lastBlockPosList holds its cells
//   f.EndRound();                      // no shape fits: revive popup, closed, result screen shown
//   f.Scenes, f.Popups, f.Game, f.Board, f.Gen, f.Tray, f.Data (InGameData), f.User (UserInfo cache)
//   SceneFixture.Child<T>(component) finds a part of the scene; f.Title / f.InGame / f.Result scenes, f.TopPopup (null when none), f.IsShown(scene or popup)
using System;
using System.Collections.Generic;
using System.Linq;
using FENLEVIA;
using FENLEVIA.Base;
using FENLEVIA.Logic;
using FENLEVIA.Scene;
using FENLEVIA.Sdb;
using FENLEVIA.Tutorial;
using FENLEVIA.UI;
using DG.Tweening;
using I2.Loc;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;
using static Game.Tests.TestUtil;

namespace Game.Tests
{
    /// <summary>
    /// Stores only the objects it creates and needs again (scenes, the prefab holder, the canvas,
    /// the generator and pool); managers, the board, the tray and the data are read through the
    /// game's singletons on each access.
    /// </summary>
    public sealed class SceneFixture
    {
        /// <summary>
        /// One step at 60 fps; Frames, Wait and Until all move time in these steps.
        /// </summary>
        public const float Frame = 1f / 60f;
        /// <summary>
        /// Length of every per-shape skin array built below: sprites, score colours and effect
        /// materials.
        /// </summary>
        public const int ShapeCount = 12;
        /// <summary>
        /// Consumable product ids handed to BillingManager2 during Make.
        /// </summary>
        public static readonly string[] CoinProducts = { "coin1", "coin2", "coin3", "coin4", "coin5", "coin6" };

        public Main Main { get; private set; }
        public TitleScene Title { get; private set; }
        public InGameScene InGame { get; private set; }
        public ResultScene Result { get; private set; }
        /// <summary>
        /// Inactive holder for prefabs built by Asset.
        /// </summary>
        Transform assets;
        RectTransform canvas;
        /// <summary>
        /// Kept from MakeInGame for MakePopups, which runs later and gives the unlock popup the
        /// same generator and pool.
        /// </summary>
        ShapeGenerator gen0;
        DynamicOnBoardBlockPool pool0;

        public GameSceneManager Scenes => GameSceneManager.Instance;
        public PopupManager Popups => PopupManager.Instance;
        public InGameController Game => InGameController.Instance;
        public GameBoard Board => Game.gameBoard;
        public ShapeGenerator Gen => Game.shapeGenerator;
        public List<Shape> Tray => Gen.shapeList;
        public InGameData Data => InGameData.Instance;
        public UserInfo User => GameDataManager2.userInfo_Cache;
        /// <summary>
        /// The popup on top of PopupManager's stack.
        /// </summary>
        public PopupType? TopPopup => Popups.popupStack.Count > 0 ? Popups.popupStack.Peek() : (PopupType?)null;

        #region Start
        /// <summary>
        /// Also the seeding point: Random starts from seed, 1 unless given, so shape draws repeat
        /// between runs.
        /// </summary>
        public static SceneFixture Build(int seed = 1)
        {
            EngineHost.ResetAll();
            UnityEngine.Random.InitState(seed);
            // Statics that outlive the scene's objects: a new launch starts without them.
            SetStatic(typeof(BillingManager2), "storeController", null);
            SetStatic(typeof(BillingManager2), "extensionProvider", null);
            // These caches are static, so they are cleared and the new launch cannot start from
            // the previous launch's cached data.
            GameDataManager2.userInfo_Cache = null;
            GameDataManager2.adInfo_Cache = null;
            var f = new SceneFixture();
            f.Make();
            return f;
        }

        /// <summary>
        /// Uses the default seed.
        /// </summary>
        public static SceneFixture Launch() => Build().Start();

        /// <summary>The engine calls Main.Start on the first frame; frames run until the title is shown.</summary>
        public SceneFixture Start()
        {
            // The first frame runs Main.Start; then frames go on until scene and popup transitions
            // end.
            Frames(1);
            Until(() => !Scenes.IsTransition && !PopupBusy);
            return this;
        }

        public SceneFixture Relaunch(bool quit = true)
        {
            // The quit message goes out before the prefs are reloaded, so anything saved on quit
            // is part of what is read back.
            if (quit)
                EngineHost.SendApplicationQuit();
            EngineHost.ReloadPlayerPrefs();
            // One saved string per DataType name that has a key; Build starts from ResetAll, and
            // these strings are written back after it so the new launch reads them.
            var kept = Enum.GetNames(typeof(DataType)).Where(PlayerPrefs.HasKey).ToDictionary(k => k, k => PlayerPrefs.GetString(k));
            // The device keeps the scheduled notifications and the badge too.
            var pushes = NPBinding.NotificationService.ScheduledNotifications.ToList();
            int badge = NPBinding.Utility.BadgeNumber;
            var f = Build();
            foreach (var pair in kept)
                PlayerPrefs.SetString(pair.Key, pair.Value);
            // Saved before Start, so the new launch reads the kept data.
            PlayerPrefs.Save();
            NPBinding.NotificationService.ScheduledNotifications.AddRange(pushes);
            NPBinding.Utility.SetApplicationIconBadgeNumber(badge);
            return f.Start();
        }
        #endregion

        #region Moves
        /// <summary>
        /// Advances the engine n fixed steps of Frame seconds.
        /// </summary>
        public void Frames(int n = 1) => EngineHost.Step(Frame, n);
        /// <summary>
        /// The 0.001 keeps float error from adding a frame: 0.5 s gives 30 frames, even if 0.5 /
        /// Frame comes out a hair above 30.
        /// </summary>
        public void Wait(float seconds) => Frames((int)Math.Ceiling(seconds / Frame - 0.001f));

        public bool Until(Func<bool> condition, float maxSeconds = 10f)
        {
            // The condition is checked before each frame, for at most maxSeconds / Frame frames
            // (600 for 10 s).
            for (float t = 0; t < maxSeconds && !condition(); t += Frame)
                Frames(1);
            // Returns the last check instead of failing, so Assert.False(Until(...)) can prove
            // something never happened within the time.
            return condition();
        }

        /// <summary>
        /// PopupManager's private transition flag, read through TestUtil.Get.
        /// </summary>
        bool PopupBusy => Get<bool>(Popups, "isTransition");

        /// <summary>The first T under c (c itself included, inactive ones too), e.g. Child&lt;CoinRewardBanner&gt;(f.Result).</summary>
        public static T Child<T>(Component c) => c.GetComponentsInChildren<T>(true).FirstOrDefault();
        /// <summary>A scene or popup on screen: its canvas group fully visible and taking input.</summary>
        public bool IsShown(Component c) => c.GetComponent<CanvasGroup>().alpha == 1f && c.GetComponent<CanvasGroup>().blocksRaycasts;

        public void PressBack()
        {
            // Escape is held for exactly one frame, then released.
            EngineHost.SetKey(KeyCode.Escape, true);
            Frames(1);
            EngineHost.SetKey(KeyCode.Escape, false);
        }

        public void CloseAllPopups()
        {
            // One popup per pass: waits for any running transition, hides the top popup, then
            // waits for its hide to finish before looking at the stack again.
            while (Popups.popupStack.Count > 0)
            {
                Until(() => !PopupBusy);
                Popups.PopHidePopup();
                Frames(1);
                Until(() => !PopupBusy);
            }
        }

        /// <summary>From the title: Play, then frames until the round takes a finger.</summary>
        public void Play(bool tutorial = false)
        {
            CloseAllPopups();
            // A returning player has done the first-play tutorial, so the round starts without it.
            if (!tutorial)
                User.isFirstTutorial.val = false;
            Title.OnPressedPlayButton();
            // Waits up to 20 seconds for the in-game scene: with the tutorial until
            // Data.isTutorial is set, otherwise until the tray takes input. A timeout is not
            // reported here; later assertions show it.
            Until(() => Scenes.currSceneType == SceneType.InGameScene && (tutorial ? Data.isTutorial : TrayReady()), 20f);
        }

        /// <summary>
        /// Every tray shape must have finished its show routine before it can be dragged.
        /// </summary>
        public bool TrayReady() => !Scenes.IsTransition && !Game.IsShowingAnimating && Tray.Count > 0 && Tray.All(s => s.showRoutine == null);

        /// <summary>
        /// Ends the round the way the board does when no tray shape fits: the revive popup opens and
        /// is closed, then frames until the result screen is shown.
        /// </summary>
        public void EndRound()
        {
            // Calls the game-over path directly, whatever the board holds.
            Game.OnGameOver();
            Until(() => TopPopup == PopupType.GameOverAdPopup && Popups.GetPopup(PopupType.GameOverAdPopup).isShown);
            ((GameOverAdPopup)Popups.GetPopup(PopupType.GameOverAdPopup)).OnPressedGameOverClose();
            Until(() => Scenes.currSceneType == SceneType.ResultScene && !Scenes.IsTransition, 20f);
        }

        /// <summary>The tray shape resting in slot i (0 left, 1 middle, 2 right), or null.</summary>
        public Shape Slot(int i) => Tray.FirstOrDefault(s => Mathf.Abs(s.originalLocalPos.x - Gen.shapePoss[i].localPosition.x) < 1f);

        /// <summary>World point of board cell (x,y); cells outside the board continue the grid.</summary>
        public Vector3 CellPos(float x, float y)
        {
            Vector3 c00 = Board.GetBoardBlockTrs(new IntVec2(0, 0)).position;
            // The spacing between columns 0 and 1, used for both axes; y is subtracted because
            // board rows go down while world y goes up.
            float pitch = Board.GetBoardBlockTrs(new IntVec2(1, 0)).position.x - c00.x;
            return c00 + new Vector3(x * pitch, -y * pitch, 0);
        }

        /// <summary>
        /// Drags shape as a finger does (screen points are world points here) and releases it where
        /// its top-left cell is over board cell (x,y). True when it landed.
        /// </summary>
        public bool Drag(Shape shape, int x, int y)
        {
            // w is the first array dimension (columns), h the second (rows).
            int w = shape.blockArr.GetLength(0), h = shape.blockArr.GetLength(1);
            // Shape centre over the cells; a hair towards the top-left cell for even sizes.
            Vector3 target = CellPos(x + (w - 1) / 2f, y + (h - 1) / 2f) + new Vector3(-2f, 2f, 0);
            Vector3 mouse = shape.transform.position;
            EngineHost.SetMousePosition(mouse);
            shape.OnPointerDown(new PointerEventData(EventSystem.current));
            Frames(1);
            // Moving the finger 30 up over two frames lets the shape settle into its lifted place
            // before the offset is measured.
            mouse += new Vector3(0, 30f, 0);
            EngineHost.SetMousePosition(mouse);
            Frames(2);
            // The lifted shape sits this far from the finger.
            Vector3 lift = shape.transform.position - mouse;
            Vector3 end = target - lift;
            // Six even steps of one frame each, so the shape follows the finger to the end point
            // rather than jumping.
            for (int i = 1; i <= 6; i++)
            {
                EngineHost.SetMousePosition(mouse + (end - mouse) * (i / 6f));
                Frames(1);
            }
            // Cleared so a list left from an earlier drop cannot pass for a landing.
            Board.lastBlockPosList.Clear();
            shape.OnPointerUp(new PointerEventData(EventSystem.current));
            // The board lists the cells of a shape only when it placed it.
            return Board.lastBlockPosList.Count > 0;
        }
        #endregion

        #region Building blocks
        /// <summary>
        /// A textureless sprite whose name tells skins apart in assertions.
        /// </summary>
        static Sprite Spr(string name) => new Sprite { name = name };
        /// <summary>
        /// n sprites named name0 to name(n-1).
        /// </summary>
        static Sprite[] Sprs(string name, int n = ShapeCount) => Enumerable.Range(0, n).Select(i => Spr(name + i)).ToArray();

        static RectTransform Node(string name, Transform parent, float w = 100, float h = 100)
        {
            var rt = (RectTransform)new GameObject(name, typeof(RectTransform)).transform;
            // With false the local position and size are kept, not adjusted to the parent.
            rt.SetParent(parent, false);
            rt.sizeDelta = new Vector2(w, h);
            return rt;
        }

        static T Add<T>(string name, Transform parent, float w = 100, float h = 100) where T : Component => Node(name, parent, w, h).gameObject.AddComponent<T>();
        static Text Txt(Transform parent, string name = "Text") => Add<Text>(name, parent);
        static Image Img(Transform parent, string name = "Image") => Add<Image>(name, parent);
        static ParticleSystem[] Ps(Transform parent) => new[] { Add<ParticleSystem>("Particle", parent) };

        /// <summary>A prefab: kept out of the live scene (under an inactive holder), copied by Instantiate.</summary>
        T Asset<T>(string name, float w = 110, float h = 110) where T : Component => Add<T>(name, assets, w, h);
        /// <summary>
        /// A root GameObject named after the manager type, outside the canvas.
        /// </summary>
        static T Manager<T>() where T : Component => new GameObject(typeof(T).Name).AddComponent<T>();

        /// <summary>
        /// One clip with named animation events, so the animated component gets calls such as
        /// OnStartedParticle at the given times.
        /// </summary>
        static RuntimeAnimatorController Controller(string clip, float length, params (string fn, float t)[] events)
        {
            var c = new AnimationClip { name = clip, length = length };
            foreach (var e in events)
                c.AddEvent(new AnimationEvent { functionName = e.fn, time = e.t });
            return new RuntimeAnimatorController { animationClips = new[] { c } };
        }

        static CoinArea Coins(Transform scene)
        {
            var c = Add<CoinArea>("CoinArea", scene);
            // The coin text found through Get in the revive test.
            Set(c, "coinText", Txt(c.transform));
            return c;
        }

        static ScoreCell Cell(string name, Transform parent, bool isBest)
        {
            var c = Add<ScoreCell>(name, parent);
            // isBest marks the cell that shows the best score rather than the current one.
            Set(c, "scoreText", Txt(c.transform), "isBest", isBest);
            return c;
        }

        T Scene<T>(string name) where T : SceneBase
        {
            // Every scene is a full 1080x1920 node under the canvas, and each gets its own
            // CoinArea.
            var rt = Node(name, canvas, 1080, 1920);
            rt.gameObject.AddComponent<CanvasScaler>();
            var s = rt.gameObject.AddComponent<T>();
            s.coinArea = Coins(rt);
            return s;
        }
        #endregion

        void Make()
        {
            // The holder is inactive from the start, so prefabs added under it stay out of the
            // live scene.
            assets = new GameObject("Assets").transform;
            assets.gameObject.SetActive(false);
            new GameObject("Main Camera").AddComponent<Camera>().gameObject.tag = "MainCamera";
            canvas = Node("Canvas", null, 1080, 1920);
            // Centred at half its size, so world points match screen points, which Drag relies on.
            canvas.position = new Vector3(540, 960, 0);
            canvas.gameObject.AddComponent<CanvasScaler>();

            Manager<GameDataManager2>();
            Manager<AdManager>();
            Manager<GameServiceManager>();
            Manager<NotificationManager>();
            Manager<BackKeyManager>();
            var billing = Manager<BillingManager2>();
            Set(billing, "billingListener", billing.gameObject.AddComponent<BillingListener>(),
                "consumableProductsID", CoinProducts.ToArray(), "nonConsumableProductsID", new[] { "remove_ad" });
            var sound = Manager<SoundManager>();
            Set(sound, "bgmSource", sound.gameObject.AddComponent<AudioSource>(), "effSource", sound.gameObject.AddComponent<AudioSource>());
            var skin = Manager<SkinManager>();
            // A single Normal skin; the score colour of shape i has a red channel of i / 12.
            Dict(skin, "skinDic", SkinType.Normal, new SkinData
            {
                normalSkins = Sprs("Block"), boomSkins = Sprs("Boom"), layer2Skins = Sprs("Layer"), boomRangeSkins = Sprs("Range"),
                boomFadeSkins = Sprs("BoomFade"), boomLightSkins = Sprs("BoomLight"),
                scoreSkin = Enumerable.Range(0, ShapeCount).Select(i => new Color(i / 12f, 0.5f, 0.5f, 1f)).ToArray()
            });

            var scenes = Manager<GameSceneManager>();
            Title = Scene<TitleScene>("TitleScene");
            InGame = Scene<InGameScene>("InGameScene");
            Result = Scene<ResultScene>("ResultScene");
            var bg = Add<BackGroundManager>("BackGround", canvas);
            Set(bg, "titleObjects", Node("TitleObjects", bg.transform).gameObject);
            Img(bg.transform, "Background").gameObject.AddComponent<SkinObject>().skinType = UISkinObjectType.Background;
            // Maps each SceneType to the scene object built above.
            Dict(scenes, "sceneDic", SceneType.TitleScene, Title, SceneType.InGameScene, InGame, SceneType.ResultScene, Result);
            Set(scenes, "bgManager", bg);

            // MakeInGame must come before MakePopups, which uses gen0 and pool0; the tutorial
            // prefab is registered last.
            MakeInGame();
            MakeTitle();
            MakeResult();
            MakePopups();
            MakeEffects();
            MakeTutorial();

            // Added last, so Main.Start, run on the first frame, finds every manager and scene in
            // place.
            Main = new GameObject("Main").AddComponent<Main>();
        }

        void MakeTitle()
        {
            var t = Title.transform;
            var play = Add<PlayButton>("PlayButton", t);
            Set(play, "graphicTrs", Node("Graphic", play.transform));
            var logo = Add<Animator>("Logo", t);
            logo.runtimeAnimatorController = Controller("LogoAnimation", 1f);
            Txt(t, "Title").gameObject.AddComponent<SkinObject>().skinType = UISkinObjectType.Text;
            // Day and night sprites for the title's skin image, plus the best-score cell.
            Set(Title, "playButton", play, "_dayNightImage", Img(t, "DayNight"), "daySprite", Spr("Day"), "nightSprite", Spr("Night"),
                "_removeAdsButton", Node("RemoveAdsButton", t).gameObject, "_logoTrs", logo.transform, "_logoAnim", logo,
                "bestCell", Cell("BestCell", t, true));
        }

        void MakeInGame()
        {
            var igc = Add<InGameController>("InGameController", InGame.transform, 1080, 1920);
            // Shapes read the canvas in Awake.
            igc.canvas = canvas;
            var ig = igc.transform;

            var top = Add<TopArea>("TopArea", ig, 1080, 200);
            // The score area sits 800 above the scene centre.
            top.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 800);
            var adding = Add<AddingScore>("AddingScore", top.transform);
            Set(adding, "addText", Txt(adding.transform));
            Set(top, "bestScoreCell", Cell("BestScore", top.transform, true), "currScoreCell", Cell("Score", top.transform, false), "_addingScore", adding);
            var pause = Add<Button>("PauseButton", top.transform);

            // The board is 920x920, 100 above the centre.
            var board = Add<GameBoard>("GameBoard", ig, 920, 920);
            board.transform.localPosition = new Vector3(0, 100, 0);
            var cell = Asset<BoardBlock>("BoardBlock");
            // Each board cell has a background and the shadow image that RoundTests reads.
            Set(cell, "bg", Img(cell.transform, "Bg"), "shadow", Img(cell.transform, "Shadow"));
            var pool = Add<DynamicOnBoardBlockPool>("BlockPool", ig);
            var layer = Block<LayerBlock>("LayerBlock");
            Set(layer, "frontImage", Img(layer.transform, "Front"), "backImage", Img(layer.transform, "Back"), "_lightImage", Img(layer.transform, "Light"),
                "blockingCnt", 1, "particle", Add<ParticleSystem>("Particle", layer.transform));
            Set(pool, "normalBlockPrefab", Block<OnBoardBlock>("NormalBlock"), "boomBlockPrefab", Block<BoomBlock>("BoomBlock"),
                "layerBlockPrefab", layer, "_boomRangeBlockPrefab", Block<BoomRangeBlock>("BoomRangeBlock"));
            var lasers = Add<BoomLaserPool>("BoomLasers", board.transform);
            var laser = Asset<BoomLaser>("BoomLaser");
            Set(laser, "ps", Add<ParticleSystem>("Particle", laser.transform));
            Set(lasers, "boomLaserPrefab", laser);

            // The tray sits 620 below the centre, with three slot points whose x positions Slot
            // compares against.
            var gen = Add<ShapeGenerator>("ShapeGenerator", ig, 874, 300);
            gen.transform.localPosition = new Vector3(0, -620, 0);
            gen.shapePoss = Enumerable.Range(0, 3).Select(i => (Transform)Node("ShapePos" + i, gen.transform)).ToArray();
            var shape = Asset<Shape>("Shape", 300, 300);
            var graphic = Node("Graphic", shape.transform);
            Set(shape, "_graphic", graphic, "views", Node("Views", graphic), "fingerMargin", 1f, "shapeMargin", 4f);
            // blockCount 3 is the tray size that refills bring it back to.
            Set(gen, "shapePrefab", shape, "blockCount", 3, "gameBoard", board, "blockPool", pool, "debugText", Txt(gen.transform));
            // An 8x8 board, matching the eight-by-eight text boards in RoundTests; cells are
            // spaced with a margin of 4.
            Set(board, "blockPrefab", cell, "boardBGTrs", Node("BoardBG", board.transform), "onBlockTrs", Node("OnBlocks", board.transform),
                "boardSize", new IntVec2(8, 8), "blockMargin", 4f, "blockPool", pool, "shapeGenerator", gen, "boomLaserPool", lasers);

            var bottom = Add<BottomArea>("BottomArea", ig, 1080, 200);
            bottom.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -860);
            var change = Add<ChangeItem>("ChangeItem", bottom.transform);
            var itemTuto = Add<ItemTutorial>("ItemTutorial", bottom.transform);
            Set(itemTuto, "tutoFinger", Add<TutoFinger>("Finger", itemTuto.transform));
            Set(change, "button", change.gameObject.AddComponent<Button>(), "_iconImage", Img(change.transform, "Icon"), "enableSprite", Spr("ChangeOn"),
                "disableSprite_day", Spr("ChangeOffDay"), "disableSprite_night", Spr("ChangeOffNight"), "itemTutorial", itemTuto,
                "infoToast", Add<InfoToast>("InfoToast", bottom.transform));
            Set(bottom, "shapeGenerator", gen, "changeItem", change);
            // Kept for MakePopups.
            gen0 = gen;
            pool0 = pool;

            var cong = Add<CongText>("CongText", ig);
            // The two praise objects the praise tests read through Get.
            Set(cong, "commonText", Node("Common", cong.transform).gameObject, "highScoreText", Node("HighScore", cong.transform).gameObject);
            var buttons = Add<InGameButtonController>("Buttons", ig);
            // The pause and change buttons are both handed to the in-game button controller.
            Set(buttons, "ingameButtons", new[] { pause, change.GetComponent<Button>() });
            var gauge = Add<SpecialGauge>("SpecialGauge", ig);
            gauge.transform.localPosition = new Vector3(0, 650, 0);
            var gt = gauge.transform;
            // The gauge image whose fillAmount the resume test compares before and after.
            Set(gauge, "_guageImage", Img(gt, "Gauge"), "_shadowGaugeImage", Img(gt, "Shadow"), "_fadeImage", Img(gt, "Fade"), "_effectTrs", Node("Effect", gt),
                "_graphic", Node("Graphic", gt), "_almostParticles", Ps(gt), "_almostEffectFade", Img(gt, "AlmostFade"));
            Set(igc, "topArea", top, "gameBoard", board, "bottomArea", bottom, "shapeGenerator", gen, "congText", cong, "buttonController", buttons, "_specialGauge", gauge);

            var free = Add<FreeCoinButton>("FreeCoinButton", InGame.transform);
            Set(free, "graphicTrs", Node("Graphic", free.transform), "buttonGroup", free.gameObject.AddComponent<CanvasGroup>());
            // The free-coin button sits on the in-game scene, outside the controller.
            Set(InGame, "ingameController", igc, "freeCoinButton", free);
        }

        T Block<T>(string name) where T : OnBoardBlock
        {
            var b = Asset<T>(name);
            // An Image is added as blockBG on every block prefab; tests read its sprite and alpha.
            b.blockBG = b.gameObject.AddComponent<Image>();
            return b;
        }

        void MakeResult()
        {
            var r = Result.transform;
            // Events at 0.3 s and 0.5 s start the result particles and the banner animation.
            Result.GetComponent<Animator>().runtimeAnimatorController =
                Controller("In", 1f, ("OnStartedParticle", 0.3f), ("OnStartedBannerAnimaton", 0.5f));
            var area = Add<ResultBannerArea>("ResultBannerArea", r);
            var coin = Banner<CoinRewardBanner>(area.transform);
            Set(coin, "_coinText", Txt(coin.transform));
            var mp = Banner<MPRewardBanner>(area.transform);
            Set(mp, "_adFreeReward", Txt(mp.transform), "_appNameText", Txt(mp.transform, "AppName"), "_appIconImage", Img(mp.transform), "_resultScene", Result);
            Dict(area, "_resultbannerDic", ResultBannerType.CoinRewardBanner, coin, ResultBannerType.MpRewardBanner, mp,
                ResultBannerType.RemoveAdsBanner, Banner<RemoveAdsBanner>(area.transform));
            var high = Add<HighScoreSection>("HighScoreSection", r);
            // The high-score section gets its own clip with score-up and particle events at 0.2 s.
            high.GetComponent<Animator>().runtimeAnimatorController =
                Controller("In", 1.5f, ("OnStartedScoreUpAnimation", 0.2f), ("OnStartedParticle", 0.2f));
            Set(high, "_bestScoreText", Txt(high.transform), "_pss", Ps(high.transform));
            // The three side buttons are plain nodes passed as transforms.
            var side = new[] { "PlayButton", "HomeButton", "RankingButton" }.Select(n => (Transform)Node(n, r)).ToArray();
            Set(Result, "_resultBannerArea", area, "scoreText", Txt(r, "Score"), "bestScoreText", Txt(r, "Best"), "_sideTrss", side,
                "_resultTextParticles", Ps(r), "_highScoreGroup", high, "_resultGroup", Add<CanvasGroup>("ResultGroup", r));
        }

        static T Banner<T>(Transform parent) where T : ResultBannerBase
        {
            // Each banner is named after its type and gets a Button.
            var b = Add<T>(typeof(T).Name, parent, 1000, 250);
            b.gameObject.AddComponent<Button>();
            return b;
        }

        void MakePopups()
        {
            // A root object, centred like the canvas so its points match screen points as well.
            var pm = Add<PopupManager>("PopupManager", null, 1080, 1920);
            pm.transform.position = new Vector3(540, 960, 0);
            var p = pm.transform;
            // Every popup is a 900x1200 node under the manager.
            T Popup<T>() where T : PopupBase => Add<T>(typeof(T).Name, p, 900, 1200);

            var daily = Popup<DailyRewardPopup>();
            var dayCell = Asset<DailyCheckCell>("DailyCheckCell", 800, 100);
            var dt = dayCell.transform;
            Set(dayCell, "dayText", Txt(dt, "Day"), "rewardText", Txt(dt, "Reward"), "group", dayCell.gameObject.AddComponent<CanvasGroup>(),
                "markImage", Img(dt, "Mark"), "particle", Add<ParticleSystem>("Particle", dt));
            // Seven daily cells with 10 between them.
            Set(daily, "_dailyCheckCellPrefab", dayCell, "_dailyCount", 7, "_cellMargin", 10);

            var setting = Popup<SettingPopup>();
            Set(setting, "sfxToggle", Add<Toggle>("SFX", setting.transform), "bgmToggle", Add<Toggle>("BGM", setting.transform), "versionText", Txt(setting.transform));

            var shop = Popup<ShopPopup>();
            var st = shop.transform;
            var shopCell = Asset<ShopCell>("ShopCell", 800, 150);
            Set(shopCell, "nameText", Txt(shopCell.transform, "Name"), "priceText", Txt(shopCell.transform, "Price"));
            var freeCoin = Add<FreeShopCoinButton>("FreeShopCoinButton", st);
            freeCoin.gameObject.AddComponent<Button>();
            var ft = freeCoin.transform;
            Set(freeCoin, "_freeAdText", Txt(ft), "_buttonBg", Img(ft, "Bg"), "_arrowBg", Img(ft, "Arrow"), "_adIcon", Img(ft, "AdIcon"),
                "_coinIcon", Img(ft, "CoinIcon"), "_enableCoinSpr", Spr("CoinOn"), "_disableCoinSpr", Spr("CoinOff"));
            Set(shop, "shopCellPrefab", shopCell, "shopTitleLocal", Add<Localize>("Title", st), "_freeShopCoinButton", freeCoin,
                "eachSizeY", 160f, "iosRestoreButton", Node("RestoreButton", st).gameObject);

            var unlock = Popup<ShapeUnlockPopup>();
            // A copy of the shape prefab that MakeInGame gave the generator, so the unlock popup
            // shows shapes the same way the tray does.
            var showShape = UnityEngine.Object.Instantiate(Get<Shape>(gen0, "shapePrefab"), unlock.transform, false);
            Set(unlock, "shapeGene", gen0, "blockPool", pool0, "showShape", showShape, "congParticles", Ps(unlock.transform));

            var over = Popup<GameOverAdPopup>();
            var ot = over.transform;
            // Button animations that do not start on their own and loop without end (-1).
            DOTweenAnimation Ani(string n)
            {
                var a = Add<DOTweenAnimation>(n, ot);
                a.autoPlay = false;
                a.loops = -1;
                return a;
            }
            Set(over, "adButton", Add<Button>("AdButton", ot), "adButtonBG", Img(ot, "AdButtonBg"), "adButtonColor", new Color(0, 1, 0, 1),
                "buyButtonStarCostText", Txt(ot), "adButtonAni", Ani("AdButtonAni"), "coinButtonAni", Ani("CoinButtonAni"));

            var tuto = Popup<TutorialPopup>();
            var pages = new[] { Add<CanvasGroup>("Page1", tuto.transform), Add<CanvasGroup>("Page2", tuto.transform) };
            // The second tutorial page starts hidden.
            pages[1].alpha = 0f;
            Set(tuto, "tutoGroups", pages);

            // PausePopup is built inline and needs no fields; LoadingPopup, built below, is not in
            // this map.
            Dict(pm, "popupDic", PopupType.DailyRewardPopup, daily, PopupType.PausePopup, Popup<PausePopup>(), PopupType.SettingPopup, setting,
                PopupType.ShopPopup, shop, PopupType.ShapeUnlockPopup, unlock, PopupType.GameOverAdPopup, over, PopupType.TutorialPopup, tuto);
            Set(pm, "scaler", pm.gameObject.AddComponent<CanvasScaler>(), "dimmingPrefab", Asset<Dimming>("Dimming", 1080, 1920),
                "loadingPopup", Popup<LoadingPopup>(), "coinPopupTrs", Node("CoinPopup", p));
        }

        void MakeEffects()
        {
            var em = Manager<EffectManager>();
            // The score popup whose _scoreText the line-clear test reads.
            var score = Asset<ScoreEffect>("ScoreEffect", 200, 80);
            Set(score, "_scoreText", Txt(score.transform), "_group", score.gameObject.AddComponent<CanvasGroup>(), "_boxBg", Img(score.transform, "Box"));
            ParticleEffect Particle(string n, bool ui = false)
            {
                var e = Asset<ParticleEffect>(n);
                // Only the normal effect gets a UI particle component.
                if (ui)
                    e.gameObject.AddComponent<UiParticles.UiParticles>();
                return e;
            }
            Dict(em, "_effectDictionary", EffectType.Normal_Effect, Particle("NormalEffect", true), EffectType.Score_Effect, score,
                EffectType.Layer2_Effect, Particle("Layer2Effect"), EffectType.LayerSmoke_Effect, Particle("LayerSmokeEffect"),
                EffectType.ReviveTwinkle_Effect, Particle("ReviveTwinkleEffect"));
            // Effects go under the canvas; effects over popups get their own root placed at the
            // canvas position.
            var parent = Add<CanvasScaler>("Effects", canvas, 1080, 1920);
            var onPopup = Add<CanvasScaler>("PopupEffects", null, 1080, 1920);
            onPopup.transform.position = canvas.position;
            // One material per shape, ShapeCount in all.
            Set(em, "_effectsParent", parent.transform, "_effectsOnPopupParent", onPopup.transform,
                "_normalEffectMats", Enumerable.Range(0, ShapeCount).Select(i => new Material { name = "Mat" + i }).ToArray());
        }

        /// <summary>The prefab InGameController loads from Resources "InGame/Tutorial".</summary>
        void MakeTutorial()
        {
            var tuto = Asset<TutorialController>("Tutorial", 1080, 1920);
            var t = tuto.transform;
            var mask = Add<BlockMasking>("BlockMasking", t);
            Set(mask, "blockMaskImage", Img(mask.transform, "Mask"), "guideLineImage", Img(mask.transform, "GuideLine"),
                "blockShadowSprs", Sprs("Shadow", 3), "guideLineSprs", Sprs("Guide", 3));
            Set(tuto, "dimming", Add<Dimming>("Dimming", t), "textToast", Add<TextToast>("TextToast", t), "tutoFinger", Add<TutoFinger>("Finger", t),
                "rotImageTrs", Add<RotationIcon>("RotationIcon", t), "startImage", Img(t, "Start"), "blockMasking", mask);
            // Registered under the path named in the summary, so the in-game load finds this
            // prefab.
            EngineHost.RegisterPrefab("InGame/Tutorial", tuto);
        }
    }
}
