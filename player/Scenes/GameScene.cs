// Build scene 3: the level (grid, blocks, bombs, liquid), its views, the HUD, the popups and the
// first-run tutorial levels.
using System.Linq;
using Assets.Scripts.Game.Controllers;
using Assets.Scripts.Game.Models.Ads;
using Assets.Scripts.Game.Models.Bombs;
using Assets.Scripts.Game.Models.Data;
using Assets.Scripts.Game.Models.Levels;
using Assets.Scripts.Game.Models.Levels.Types;
using Assets.Scripts.Game.Models.Liquids;
using Assets.Scripts.Game.Views.Bombs;
using Assets.Scripts.Game.Views.Grid;
using Assets.Scripts.Game.Views.Levels;
using Assets.Scripts.Game.Views.Levels.Row;
using Assets.Scripts.Game.Views.Levels.Star;
using Assets.Scripts.Game.Views.Liquids;
using Assets.Scripts.Game.Views.UI.GameUI;
using Assets.Scripts.Game.Views.UI.PauseMenu;
using Assets.Scripts.Game.Views.UI.Tutorial;
using Assets.Scripts.Helpers.BatchMaterialSwitcher;
using Assets.Scripts.Helpers.Pool;
using Assets.Scripts.Helpers.UI;
using Assets.Scripts.Injection;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Player.SceneKit;

namespace Player
{
    /// <summary>
    /// Builds the game scene in code and hands the objects GameInstaller needs to its fields.
    /// Objects are created in scene order, which decides the order of Start and OnDestroy.
    /// </summary>
    public static class GameScene
    {
        // Spawn row 10 + a 3-high faller reach row 12; a liquid cell goes one above the faller (13).
        public const int Width = 7, Height = 14;

        /// <summary>
        /// Fields that are set directly here come first; FillBlanks runs last, on the
        /// GameController object.
        /// </summary>
        public static void Build()
        {
            var installer = Context<GameInstaller>();

            // The camera frames the 7-wide grid from its bottom row; CameraController keeps it so.
            var camera = MainCamera(new Vector3(0, 6.22f, -10), 8.22f, typeof(CameraController));
            // At y 6.22 with orthographic size 8.22, the view spans y from 6.22−8.22 = −2 to
            // 6.22+8.22 = 14.44, so the 14 rows fit with two units below row 0.
            var cameraController = camera.GetComponent<CameraController>();
            cameraController.MaxAspect = 1f;
            cameraController.OrthographicSizeOffset = 2f;
            EventSystem();

            var menu = Obj("GameMenuController", null, typeof(GameMenuController)).GetComponent<GameMenuController>();
            Obj("InputController", null, typeof(InputController));
            Obj("DebugHelperController", null, typeof(DebugHelperController)); // what the debug options reach

            var background = Obj("GridBackground", null, typeof(SpriteRenderer), typeof(GridView));
            // Centred on the grid at y 14/2 = 7. At z 1 it lies behind the cells, which sit at z
            // 0.5.
            background.transform.position = new Vector3(0, Height / 2f, 1);
            // One material switch per cell, row by row, and the animator on the view itself.
            var visualizer = Obj("GridVisualizer", null, typeof(Animator), typeof(GridVisualizerView));
            visualizer.transform.position = new Vector3(0, 0, 0.5f);
            // Cell centres: x runs from −3 to 3 for a width of 7, and y is offset by half a unit,
            // so (0,0) sits at (−3, 0.5) and (6,13) at (3, 13.5), one unit per cell.
            for (var y = 0; y < Height; y++)
                for (var x = 0; x < Width; x++)
                    Obj("Cell" + x + "_" + y, visualizer.transform, typeof(SpriteRenderer), typeof(BatchMaterialSwitchElement))
                        .transform.localPosition = new Vector3(x - (Width - 1) / 2f, y + 0.5f);
            installer.GridVisualizerView = visualizer.GetComponent<GridVisualizerView>();

            // Both bombs share spawn, target and travel settings through Bomb below.
            installer.AtomBomb = Bomb<AtomBomb, BombView>("AtomBomb");
            installer.BlockBomb = Bomb<BlockBomb, BlockBombView>("BlockBomb");
            // Built directly, so unlike the two bombs above it gets no spawn point, target or
            // travel settings here.
            installer.InGameAdBomb = Obj("InGameAdBomb", null, typeof(InGameAdBomb), typeof(InGameAdBombView)).GetComponent<InGameAdBomb>();
            // Like the bombs and the liquid, its animation comes from a Skeleton child.
            Obj("Skeleton", installer.InGameAdBomb.transform, typeof(SkeletonAnimation));
            installer.BlockAd = Obj("BlockAd", null, typeof(BlockAd)).GetComponent<BlockAd>();
            var liquid = Obj("Liquid", null, typeof(Liquid), typeof(LiquidView));
            Obj("Skeleton", liquid.transform, typeof(SkeletonAnimation));
            var liquidView = liquid.GetComponent<LiquidView>();
            // Every public field of type AnimationSpeedPair gets a new pair whose Name is the
            // field's own name; a field X gets Name "X".
            foreach (var f in typeof(LiquidView).GetFields().Where(f => f.FieldType == typeof(LiquidView.AnimationSpeedPair)))
                f.SetValue(liquidView, new LiquidView.AnimationSpeedPair { Name = f.Name });
            installer.Liquid = liquid.GetComponent<Liquid>();

            var pool = installer.CreaPoolManager = Obj("CreaPoolManager", null, typeof(CreaPoolManager)).GetComponent<CreaPoolManager>();
            // Each of the five prefabs is registered under its own name.
            pool.PoolableObjects.AddRange(new[] { Prefabs.ScoreText, Prefabs.ScoreParticle, Prefabs.Star, Prefabs.RowParticle, Prefabs.Angel }
                .Select(p => new PoolableObject(p.name, p, 3)));

            // The HUD: score, stars and star meter on top, drop and bomb buttons below the grid.
            var hud = Canvas("Canvas", camera, 0);
            var gameView = UI("GameView", hud, 0, 0, 1080, 1920, typeof(GameView)).GetComponent<GameView>();
            var score = UI("Score", gameView.transform, 0, 880, 400, 100, typeof(TextMeshProUGUI), typeof(ScoreDisplayView));
            installer.ScoreDisplayView = score.GetComponent<ScoreDisplayView>();
            gameView.ScoreText = score.GetComponent<TextMeshProUGUI>();
            gameView.HighScoreText = Label("HighScore", gameView.transform, "", 0, 810, 400, 60);
            var stars = UI("Stars", gameView.transform, -390, 880, 260, 100);
            gameView.StarText = UI("StarText", stars.transform, 40, 0, 160, 100, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            var starIcon = UI("StarIcon", stars.transform, -90, 0, 80, 80, typeof(Image));
            var pause = Button("PauseButton", gameView.transform, null, 440, 880, 160, 140);
            gameView.PauseButton = pause.gameObject;
            // The drop button calls the menu at once; pause and bomb start with no action and get
            // listeners further down, once the pause menu and the GameController exist.
            var drop = Button("DropButton", gameView.transform, menu.FallClicked, 0, -850, 400, 180);
            var bomb = Button("BombButton", gameView.transform, null, -380, -850, 200, 180);
            var meter = UI("StarMeter", gameView.transform, 480, 0, 100, 700, typeof(StarMeterView)).GetComponent<StarMeterView>();
            meter.Fill = UI("Fill", meter.transform, 0, 0, 60, 680, typeof(Image)).GetComponent<Image>();
            meter.FillRamp = new Gradient();
            var banner = UI("Banner", hud, 0, 940, 1080, 40, typeof(BannerAdAdapterView)).GetComponent<BannerAdAdapterView>();
            Set(banner, "_offlineBannerContents", new[] { "Build the base, clear the rows!", "No ads:\\nbuy once, play clean" });
            banner.OfflineAdImage = UI("OfflineAd", banner.transform, 0, 0, 1080, 40, typeof(Image)).GetComponent<Image>();
            Label("Text", banner.OfflineAdImage.transform, "", 0, 0, 1080, 40);
            // The high-score notification sits on the HUD canvas with an Image child named Body.
            UI("Body", UI("HighScoreNotification", hud, 0, 700, 800, 160, typeof(HighScoreNotificationView)).transform, 0, 0, 800, 160, typeof(Image));

            var scoreView = Obj("ScoreView", null, typeof(ScoreView)).GetComponent<ScoreView>();
            Set(scoreView, "_dropButton", drop.transform);
            Set(scoreView, "_textPrefab", Prefabs.ScoreText);
            var sparkles = Obj("ScoreSparkles", null, typeof(ScoreSparklesView)).GetComponent<ScoreSparklesView>();
            var markers = Obj("Markers", sparkles.transform);
            // Six markers on a unit circle at 60° steps: i=0 gives (0, 1), i=1 gives (−0.866,
            // 0.5), i=3 gives (0, −1).
            for (var i = 0; i < 6; i++)
                Obj("Marker" + i, markers.transform).transform.localPosition = Quaternion.Euler(0, 0, 60 * i) * Vector3.up;
            Set(sparkles, "_particleRelativePositionsParent", markers.transform);
            Set(sparkles, "_scoreParticlePrefab", Prefabs.ScoreParticle);
            var starView = Obj("StarView", null, typeof(StarView)).GetComponent<StarView>();
            // StarView writes to the same text as the HUD's star counter, and the star icon is its
            // target.
            Set(starView, "_starText", gameView.StarText);
            Set(starView, "_starTarget", starIcon.transform);

            // Start and OnDestroy go in scene order: the game starts the level after the grid
            // view's Start, and saves the level before the level manager lets its grid go.
            var game = installer.GameController = Obj("GameController", null, typeof(GameController)).GetComponent<GameController>();
            // Bomb button wired now that the GameController exists.
            bomb.onClick.AddListener(game.DropBomb);
            var level = Obj("Level", null, typeof(UsedLevelManager), typeof(StandardLevelView));
            installer.LevelManager = level.GetComponent<UsedLevelManager>();
            var grid = Obj("Grid", level.transform, typeof(BlockGrid)).GetComponent<BlockGrid>();
            // 7 by 14 at one unit per element, matching the cell grid built above.
            grid.Dimensions = new Vector2Int(Width, Height);
            grid.SizePerElement = Vector2.one;
            var levelView = level.GetComponent<StandardLevelView>();
            // Five animation names used for the row-wipe text.
            levelView.RowWipeTextAnimations = new[] { "Super", "Perfect", "Amazing", "Fantastic", "Awesome" };
            levelView.RowWipeTextAnimator = Obj("RowWipeText", null, typeof(SkeletonAnimation)).GetComponent<SkeletonAnimation>();
            levelView.RowWipeTextAnimator.gameObject.SetActive(false);

            // The popups live on a second canvas under a "Popups" object; the pause popup comes
            // back so the pause button can open it.
            var pauseMenu = Popups(installer, Obj("Popups", Canvas("PopupCanvas", camera, 10)).transform, game, menu);
            pause.onClick.AddListener(pauseMenu.Show);

            var tutorial = Obj("TutorialController", null, typeof(TutorialController)).GetComponent<TutorialController>();
            tutorial.WorldDimmer = Obj("WorldDimmer", null, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
            tutorial.WorldDimmer.gameObject.SetActive(false);
            // The tutorial points at the same drop, pause and meter objects the HUD shows, and
            // dims the HUD canvas.
            tutorial.DropButton = drop;
            tutorial.PauseButton = pause;
            tutorial.StarMeterView = meter;
            tutorial.DimmedCanvas = hud.GetComponent<Canvas>();
            tutorial.Data = TutorialLevels();

            FillBlanks(game.gameObject);
        }

        /// <summary>
        /// Every bomb built here starts at (0, Height+2) = (0, 16), two rows above the 14-row grid,
        /// and moves to the origin in one second along a straight-line curve.
        /// </summary>
        private static TBomb Bomb<TBomb, TView>(string name) where TBomb : Bomb where TView : BombView
        {
            // Active in the scene: Bomb.Start hides it once, before its first drop.
            var bomb = Obj(name, null, typeof(TBomb), typeof(TView)).GetComponent<TBomb>();
            // The animation child, as the ad bomb and the liquid have.
            Obj("Skeleton", bomb.transform, typeof(SkeletonAnimation));
            bomb.SpawnPoint = new Vector2(0, Height + 2);
            bomb.TargetPoint = Vector2.zero;
            bomb.TravelDuration = 1f;
            bomb.TravelCurve = AnimationCurve.Linear(0, 0, 1, 1);
            return bomb;
        }

        private static PauseMenuView Popups(GameInstaller installer, Transform popups, GameController game, GameMenuController menu)
        {
            // Sibling order under popups is drawing order, with later children on top; created
            // first, this dimmer draws beneath every popup added after it.
            installer.Dimmer = Dimmer<Dimmer>("Dimmer", popups);

            var pause = Popup<PauseMenuView>("PausePopup", popups, true);
            var pauseButtons = UI("Buttons", pause.transform, 0, 0, 900, 1300).transform;
            Button("ResumeButton", pauseButtons, pause.Hide, 0, 200);
            // Restart and main menu hide the pause popup before telling the menu; Resume only
            // hides it.
            Button("RestartButton", pauseButtons, () => { pause.Hide(); menu.PauseMenuRestartClicked(); }, 0, 0);
            Button("MainMenuButton", pauseButtons, () => { pause.Hide(); menu.ReturnToMainMenuClicked(); }, 0, -200);
            var pauseNoAds = Button("NoAdsButton", pauseButtons, null, 0, -400);
            // The same toggle builders as the main menu, so the pause popup has notification and
            // audio switches.
            Set(pause, "_notificationToggle", MainMenuScene.Toggle("NotificationToggle", pause.transform, 0, 500));
            MainMenuScene.AudioToggles(pause.transform, 380);

            // The game-over overlay: its children are found by path.
            var over = installer.GameOverView = Popup<GameOverView>("GameOverOverlay", popups, true);
            // The overlay finds its own children by path, so the names and the nesting under
            // Buttons, BadgeAndGlows and Leaderboard must stay as they are.
            Set(over, "_gameController", game);
            var overButtons = UI("Buttons", over.transform, 0, -450, 900, 400).transform;
            Button("FacebookButton", overButtons, null, 0, 150);
            var overNoAds = Button("NoAdsButton", overButtons, null, -300, 0, 240, 140);
            // Replay hides the overlay first; Home goes straight to the menu.
            Button("ReplayButton", overButtons, () => { over.Hide(); menu.GameOverMenuRestartClicked(); }, 0, 0);
            Button("HomeButton", overButtons, menu.ReturnToMainMenuClicked, 300, 0, 240, 140);
            UI("Badge", UI("BadgeAndGlows", over.transform, 0, 400, 300, 300).transform, 0, 0, 300, 300, typeof(Image));
            var board = UI("Leaderboard", over.transform, 0, 0, 900, 400, typeof(InGameLeaderboardView));
            Button("LeftArrow", board.transform, null, -400, 0, 100, 200);
            Button("RightArrow", board.transform, null, 400, 0, 100, 200);
            var scroll = UI("Scroll", board.transform, 0, 0, 700, 400, typeof(Image), typeof(ScrollRect), typeof(PointerEnterEvent));
            // A single leaderboard row placed under Scroll/Content; it is turned off and handed to
            // the view as SampleElement.
            var row = UI("Row", UI("Content", scroll.transform, 0, 0, 700, 400).transform, 0, 0, 180, 400, typeof(InGameLeaderboardElementView));
            UI("AvatarHolder", row.transform, 0, 100, 140, 140, typeof(Image));
            row.SetActive(false);
            board.GetComponent<InGameLeaderboardView>().SampleElement = row.GetComponent<InGameLeaderboardElementView>();

            var watchAd = installer.WatchAdPopup = Popup<WatchAdPopup>("WatchAdPopup", popups, true);
            Set(watchAd, "_timerFill", UI("Fill", UI("Timer", watchAd.transform, 0, 300, 300, 300).transform, 0, 0, 300, 300, typeof(Image)).GetComponent<Image>());
            // The same button is stored in the popup and calls its watch-video handler.
            Set(watchAd, "_watchAdButton", Button("WatchVideoButton", watchAd.transform, watchAd.OnWatchVideoButtonClicked, 0, -200));
            Button("WatchAdCloseButton", watchAd.transform, watchAd.CloseClicked, 380, 580, 120, 120);

            var badge = Popup<BadgeLevelUpView>("BadgeLevelUpPopup", popups, true);
            badge.SpawnRange = 300f;
            badge.AngelPrefab = Prefabs.Angel;
            installer.ThanksForWatchingView = UI("ThanksForWatching", popups, 0, 0, 900, 400, typeof(ThanksForWatchingView)).GetComponent<ThanksForWatchingView>();
            // Starts inactive, like the tutorial tip below.
            installer.ThanksForWatchingView.gameObject.SetActive(false);

            // Not a Popup: hidden until the blocked-row tutorial shows it.
            var tip = installer.TutorialPopup = UI("TutorialPopup", popups, 0, 0, 800, 600, typeof(Image), typeof(TutorialPopup)).GetComponent<TutorialPopup>();
            Set(tip, "_text", Label("Text", tip.transform, "", 0, 100, 700, 300));
            Set(tip, "_button", Button("TutorialNextButton", tip.transform, null, 0, -200));
            tip.gameObject.SetActive(false);

            // The same builders as the main menu, so both scenes have the same prompts and offer
            // popups.
            installer.UserAgreementPopupView = MainMenuScene.UserAgreement(popups);
            (installer.ChangeUserNameView, installer.NewVersionView) = MainMenuScene.Prompts(popups);
            // The no-ads, no-internet and login-failed popups dim with the top dimmer, above the overlay.
            installer.TopDimmer = Dimmer<Dimmer>("TopDimmer", popups);
            // Created after TopDimmer, so these popups draw above it and above the game-over
            // overlay.
            var offers = MainMenuScene.Offers(popups);
            installer.NoAdsPopupView = offers.NoAds;
            installer.NoInternetPopup = offers.NoInternet;
            installer.PaymentSuccessPopup = offers.PaymentSuccess;
            installer.PaymentFailedPopup = offers.PaymentFailed;
            installer.LoginFailedPopupView = offers.LoginFailed;
            pauseNoAds.onClick.AddListener(offers.NoAds.Show);
            // Both no-ads buttons, in the pause popup and in the overlay, open the one shared
            // no-ads popup.
            overNoAds.onClick.AddListener(offers.NoAds.Show);
            return pause;
        }

        /// <summary>
        /// The four layouts of the basic tutorial (TutorialController), 7 wide so they never shift.
        /// Each faller fills exactly what the player is taught to leave open, so its rows clear.
        /// </summary>
        private static LevelBlocksData[] TutorialLevels() => new[]
        {
            // Tap/slide on row 1, then build (1..4,0) and (2,1) under the faller.
            Level(new[] { "#....##" }, "##.####"),
            // Build the L (3,0), (4,0), (3,1).
            Level(new[] { "......." }, "###..##", "###.###"),
            // Build (3,0) and the I (6,0), (6,1).
            Level(new[] { "......." }, "###.##.", "######."),
            // Build (0..3,0), (1,1) and the inverse L (5,0), (6,0), (6,1).
            Level(new[] { "......." }, "....#..", "#.####."),
        };

        /// <summary>A level from rows written bottom row first ('#' = block).</summary>
        private static LevelBlocksData Level(string[] basis, params string[] faller) =>
            new LevelBlocksData { Basis = Blocks(basis), Faller = Blocks(faller), FallerSpawnOffset = 10 };

        /// <summary>
        /// rows[0] is y 0. A faller of "###..##", "###.###" has blocks at x 0,1,2,5,6 in row 0 and
        /// at x 0,1,2,4,5,6 in row 1. Each row needs at least Width characters; a shorter one
        /// throws, and characters past Width are ignored.
        /// </summary>
        private static BlockSetData Blocks(string[] rows)
        {
            var data = new BlockSetData();
            // The set is Width by the number of rows, so a two-row faller is 7×2.
            data.InitializeAll(new Vector2Int(Width, rows.Length));
            for (var y = 0; y < rows.Length; y++)
                for (var x = 0; x < Width; x++)
                    data.GetBlockInfo(new Vector2Int(x, y)).Exists = rows[y][x] == '#';
            // Every cell is written, so a '.' gives an empty cell whatever InitializeAll left
            // there.
            return data;
        }
    }
}
