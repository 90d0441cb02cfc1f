/*
 * Tests that play the game headlessly as a host would, sending the same command strings through
 * Program.Command and reading state back from the "show" report, public fields, PlayerPrefs and
 * the captured error stream. The constructor points PlayerPrefs at a temp file, clears it and
 * redirects Console.Error into a buffer. Dispose then fails any test whose buffer mentions
 * "Exception". The helpers layer on each other: Run sends commands, Show parses the report,
 * NewGame clicks through the menu, and PlaceFigure and RunUntilShown stage and time the figure.
 * Tests run one at a time because they share static state such as PlayerPrefs, Console.Error,
 * Camera.main and Engine.quit.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the game as the host does, from a fresh scene and empty PlayerPrefs, and plays it
// with the host's commands. No script may log an exception.
public class GameTests : IDisposable
{
    /// <summary>
    /// Holds everything written to the error stream during one test. Dispose scans it for
    /// exceptions, and several tests search it for logged calls such as "Application.OpenURL",
    /// "Adding vignetting" or "pixel = ".
    /// </summary>
    readonly StringWriter log = new StringWriter();

    /// <summary>
    /// xUnit creates a new instance for each test, so this setup runs before every test.
    /// </summary>
    public GameTests()
    {
        // Every test shares this one file, so the DeleteAll on the next line is what gives each
        // test empty prefs.
        PlayerPrefs.file = Path.Combine(Path.GetTempPath(), "horror-game-tests", "playerprefs.txt");
        // Runs after the path is set, so the clearing applies to the test file.
        PlayerPrefs.DeleteAll();
        // Console.Error is process-wide. This capture only works because parallel runs are
        // disabled, which leaves one test owning it at a time.
        Console.SetError(log);
    }

    /// <summary>
    /// Runs after each test. A single case-sensitive "Exception" anywhere in the captured text
    /// fails the test, even if every assert passed.
    /// </summary>
    public void Dispose() => Assert.DoesNotContain("Exception", log.ToString());

    /// <summary>
    /// Sends the commands in order and joins their replies with no separator. Only Show makes use
    /// of the joined reply.
    /// </summary>
    static string Run(params string[] commands) => string.Concat(commands.Select(Program.Command));
    /// <summary>
    /// Takes the first report line that starts with the key plus ": " and returns the rest. For key
    /// "mode" and the line "mode: Running" it skips 4 + 2 characters and returns "Running". First
    /// throws when no line matches, which fails the test.
    /// </summary>
    static string Show(string key) => Run("show").Split('\n').First(l => l.StartsWith(key + ": ")).Substring(key.Length + 2);
    /// <summary>
    /// The main camera stands for the player. Its position and forward vector are the eye and the
    /// view direction in every test.
    /// </summary>
    static Transform Eye => Camera.main.transform;
    /// <summary>
    /// Drops the height so distances and directions compare on the ground plane only; for example,
    /// (3, 1.7, 4) becomes (3, 0, 4).
    /// </summary>
    static Vector3 Flat(Vector3 v) => new Vector3(v.x, 0, v.z);

    /// <summary>
    /// Button command names are built from the arguments, for example "Easy" becomes
    /// "EasyButtonPressed". Two frames then run so the level is set up before the test inspects it.
    /// </summary>
    static GameManager NewGame(string difficulty = "Hard", string conditions = "Day", params string[] args)
    {
        GameManager game = Program.Start(args);
        Run("NewGameButtonPressed", difficulty + "ButtonPressed", conditions + "ButtonPressed", "frames 2");
        return game;
    }

    // Puts the figure on the ground ahead of the camera, facing it.
    static SlendermanBasic PlaceFigure(GameManager game, float distance)
    {
        Transform figure = game.slendermanBasic.transform;
        // The figure stands at height 0 on the spot `distance` units ahead of the camera, measured
        // horizontally even when the camera looks up or down.
        figure.position = Flat(Eye.position + Eye.forward * distance);
        // Uses the flattened direction to the camera so the figure turns toward the player without
        // tilting.
        figure.forward = Flat(Eye.position - figure.position);
        return game.slendermanBasic;
    }

    /// <summary>
    /// Runs up to 500 single frames until the figure's body renderer turns on and asserts that it
    /// did. It returns the ground-plane distance to the camera, which the spawn tests compare with
    /// their expected distance.
    /// </summary>
    static float RunUntilShown(SlendermanBasic figure)
    {
        for (int i = 0; i < 500 && !figure.slendermanSkinnedMeshRenderer.enabled; i++) Run("frames");
        Assert.True(figure.slendermanSkinnedMeshRenderer.enabled);
        return Vector3.Distance(Flat(figure.transform.position), Flat(Eye.position));
    }

    [Fact]
    public void StartOpensPausedOnTheMenuWithTheSavedSettings()
    {
        // Settings are saved before Start so the test can check they are read back into the
        // controls and the scene at startup.
        PlayerPrefs.SetFloat("LookSensativity", 0.4f);
        PlayerPrefsX.SetBool("EnableImageEffects", true);
        PlayerPrefsX.SetBool("UseFog", true);
        PlayerPrefs.SetString("Language1", "German");
        GameManager game = Program.Start("version=Free", "--platform", "Android");
        Assert.Equal(0, Time.timeScale);
        Assert.Equal("mainMenuPanel", Show("panels"));
        Assert.Equal(0.4f, game.sensativitySlider.sliderValue);
        Assert.True(game.useImageEffectsCheckbox.isChecked);
        Assert.NotNull(Camera.main.GetComponent<Vignetting>());
        Assert.True(game.useFogCheckbox.isChecked);
        Assert.Equal("German", Localization.instance.currentLanguage);
        Assert.Equal("German", game.languagePopUpList.selection);
        // The Android platform argument selects the touch controller. The Paid run below passes no
        // platform and gets the mouse controller.
        Assert.True(game.touchController.active && !game.mouseController.active);
        Assert.Contains("Ambient Wind 1", Show("audio"));
        Assert.Contains("Menu Music 1", Show("audio"));
        Assert.False(game.continueButton.gameObject.active);
        // Colours are compared through ToString, which rounds each channel to three decimals.
        Assert.Equal(new Color(0, 1, 0).ToString(), game.logoSprite.color.ToString());
        Assert.True(game.freeLabel.gameObject.active && game.buyFullVersionButton.gameObject.active);

        // Starts again in the same test. The PlayerPrefs set above remain, and only the version
        // and platform differ.
        game = Program.Start("version=Paid");
        Assert.True(game.mouseController.active && !game.touchController.active);
        Assert.False(game.freeLabel.gameObject.active || game.buyFullVersionButton.gameObject.active);
        Assert.Equal(new Color(1, 1, 1).ToString(), game.logoSprite.color.ToString());
    }

    /// <summary>
    /// Each row gives the unit direction from a tree to its page (sideX, sideZ) and the grey level
    /// expected for fog and background, which is 1 for Day and 0 for Night.
    /// </summary>
    [Theory]
    [InlineData("Easy", "Day", 0, 1, 1)]
    [InlineData("Med", "Night", 1, 0, 0)]
    [InlineData("Hard", "Day", 0, -1, 1)]
    public void NewGameLoadsTheLevelWithOnePagePerTreeOnThatDifficultysSide(string difficulty, string conditions, float sideX, float sideZ, float colour)
    {
        GameManager game = NewGame(difficulty, conditions);
        Assert.Equal("Running", Show("mode"));
        Assert.Equal("scorePanel", Show("panels"));
        Assert.Equal("0 / 4", Show("score"));
        GameObject[] trees = GameObject.FindGameObjectsWithTag("SpawnParent"), pages = GameObject.FindGameObjectsWithTag("Page");
        Assert.Equal(trees.Length, pages.Length);
        foreach (GameObject tree in trees)
        {
            // The expected page spot is the tree's position plus the side offset scaled by 1.06,
            // lowered by 3.71. For Easy, a tree at (100, 5, 200) gives (100, 1.29, 201.06); only x
            // and z are checked.
            Vector3 side = tree.transform.position + new Vector3(sideX, -3.5f, sideZ) * 1.06f;
            // Along the axis with offset 0 the page may lie up to 0.6 units either way, while the
            // offset axis must match within 0.01. Assert.Single requires exactly one page per
            // tree.
            Assert.Single(pages, p => Math.Abs(p.transform.position.x - side.x) < (sideX == 0 ? 0.6f : 0.01f) && Math.Abs(p.transform.position.z - side.z) < (sideZ == 0 ? 0.6f : 0.01f));
        }
        // The camera must sit 0.7 above one of the Respawn markers.
        Assert.Contains(GameObject.FindGameObjectsWithTag("Respawn"), r => Vector3.Distance(r.transform.position + new Vector3(0, 0.7f, 0), Eye.position) < 0.01f);
        Assert.Equal(new Color(colour, colour, colour).ToString(), RenderSettings.fogColor.ToString());
        Assert.Equal(new Color(colour, colour, colour).ToString(), Camera.main.backgroundColor.ToString());
        // Fog is off and the far plane is 500 because the prefs start empty. The options test
        // shows the far plane dropping to 150 once fog is on.
        Assert.False(RenderSettings.fog);
        Assert.Equal(500, Camera.main.farClipPlane);
        Assert.Contains("Game Music 1 1", Show("audio"));
    }

    [Fact]
    public void ExposureGrowsWithTheInverseSquareDistanceInSightDecaysOutOfItAndLosesOver100()
    {
        GameManager game = NewGame("Hard");
        PlaceFigure(game, 10);
        Run("frames");
        // Expected gain from one frame with the figure 10 ahead and the eye 1.7 above its ground
        // point: 120 / (10² + 1.7²) = 120 / 102.89 ≈ 1.166.
        float exposure = 120 / (100 + 1.7f * 1.7f);
        Assert.Equal(exposure, game.exposureLevel, 3);
        // Looking at a point behind the player takes the figure out of sight, so one frame
        // multiplies the level by 0.998 instead of adding to it.
        Run($"look {Eye.position.x} 1.7 {Eye.position.z - 10}", "frames");
        Assert.Equal(exposure * 0.998f, game.exposureLevel, 3);

        Run($"look {Eye.position.x} 1.7 {Eye.position.z + 10}");
        PlaceFigure(game, 3);
        // At 3 units the gain is 120 / (9 + 2.89) ≈ 10.1 per frame, so the level passes 100 after
        // about ten frames; twelve leaves a margin.
        Run("frames 12");
        Assert.Equal("GameOver", Show("mode"));
        Assert.Equal("gameOverPanel", Show("panels"));
        Assert.Contains("LoseGame", Show("audio"));
    }

    [Fact]
    public void EachPageFoundCountsAndSendsTheFigureToIdleAndTheLastOneWins()
    {
        GameManager game = NewGame("Easy");
        for (int found = 1; found <= 4; found++)
        {
            // The figure is made visible 30 units away so the test can see each pickup hide it and
            // move it back to the origin.
            PlaceFigure(game, 30).slendermanSkinnedMeshRenderer.enabled = true;
            Run("pickup", "frames");
            Assert.Equal(found + " / 4", game.pagesFoundLabel.text);
            Assert.StartsWith("hidden (0.0, 0.0, 0.0)", Show("slenderman"));
            // Each pickup removes one page object, so 4 − found remain.
            Assert.Equal(4 - found, GameObject.FindGameObjectsWithTag("Page").Length);
        }
        Assert.Equal("GameOver", Show("mode"));
        Assert.Equal("gameOverWinPanel", Show("panels"));
        Assert.Contains("WinGame", Show("audio"));
    }

    [Fact]
    public void PauseStopsTimeAndMusicAndContinueResumes()
    {
        GameManager game = NewGame();
        // Pausing is tested through the button and through the application-pause callback. Each
        // pass must also resume correctly so the second pass starts from a running game.
        foreach (string pause in new[] { "PauseButtonPressed", "OnApplicationPause false" })
        {
            Run(pause);
            Assert.Equal("Pause", Show("mode"));
            Assert.Equal("mainMenuPanel", Show("panels"));
            Assert.Equal(0, Time.timeScale);
            Assert.EndsWith("; music paused", Show("audio"));
            // Sound effects are turned down to 0.01 rather than muted, while the music is paused
            // and the ambient source stopped.
            Assert.Equal(0.01f, AudioController.categoryVolumes["SFX"]);
            Assert.False(GameObject.FindGameObjectWithTag("AmbientAudio").audio.isPlaying);
            Assert.True(game.continueButton.gameObject.active);
            Run("ContinueButtonPressed");
            Assert.Equal("Running", Show("mode"));
            Assert.Equal("scorePanel", Show("panels"));
            Assert.Equal(1, Time.timeScale);
            Assert.DoesNotContain("Menu Music", Show("audio"));
            Assert.False(AudioController.IsMusicPaused());
            Assert.True(GameObject.FindGameObjectWithTag("AmbientAudio").audio.isPlaying);
        }
    }

    [Fact]
    public void OptionsChangeAndSaveTheirSettings()
    {
        GameManager game = Program.Start();
        Run("OptionsButtonPressed");
        Assert.Equal("optionsPanel", Show("panels"));
        // All options are changed at once. The asserts below check that the values that take
        // effect immediately were saved or applied.
        Run("OnSensativitySliderChange 0.3", "OnFogActivate true", "OnUseImageEffectsCheckboxClicked true", "OnUseLowRezCheckboxClicked true", "OnAntiAliasActivate true", "OnLanguageSelectionChange French");
        Assert.Equal(0.3f, PlayerPrefs.GetFloat("LookSensativity"));
        Assert.True(RenderSettings.fog && PlayerPrefsX.GetBool("UseFog", false));
        // Turning fog on shortens the far plane from 500 to 150.
        Assert.Equal(150, Camera.main.farClipPlane);
        Assert.True(PlayerPrefsX.GetBool("EnableImageEffects", false));
        Assert.NotNull(Camera.main.GetComponent<Vignetting>());
        // Low resolution halves the 1280x720 screen to 640x360.
        Assert.Equal("fog True, far 150, background RGBA(0.000, 0.000, 0.000, 0.000), screen 640x360", Show("world"));
        Assert.Equal(2, QualitySettings.antiAliasing);
        Assert.Equal("French", Localization.instance.currentLanguage);
        Run("OnUseLowRezCheckboxClicked false", "OnAntiAliasActivate false", "OnFogActivate false");
        Assert.Equal("fog False, far 500, background RGBA(0.000, 0.000, 0.000, 0.000), screen 1280x720", Show("world"));
        Assert.Equal(0, QualitySettings.antiAliasing);
        // The language is applied right away but saved only when OK is pressed, so the key is
        // still empty here.
        Assert.Equal("", PlayerPrefs.GetString("Language1"));
        Run("OptionsOKButtonPressed");
        Assert.Equal("mainMenuPanel", Show("panels"));
        Assert.Equal("French", PlayerPrefs.GetString("Language1"));
    }

    [Fact]
    public void HelpShowsAndGoesBackToTheMenu()
    {
        Program.Start();
        Run("HelpButtonPressed");
        Assert.Equal("helpPanel", Show("panels"));
        Run("HelpOKButtonPressed");
        Assert.Equal("mainMenuPanel", Show("panels"));
    }

    [Fact]
    public void GameOverOkGoesToTheMenuOrTheRateMePanelUntilItIsDismissed()
    {
        NewGame();
        // GameOverLose ends the round directly, with no exposure build-up.
        Run("GameOverLose", "GameOverOKButtonPressed");
        Assert.Equal("mainMenuPanel", Show("panels"));

        // The rate-me panel appears only when the game is started with enableRateMePanel=true.
        NewGame("Easy", "Day", "enableRateMePanel=true");
        Run("GameOverLose", "GameOverOKButtonPressed");
        Assert.Equal("rateMePanel", Show("panels"));
        Run("RateMeOKButtonPressed");
        Assert.Equal("mainMenuPanel", Show("panels"));
        // A whole second round, from new game to a win and its OK button, reused below to check
        // the panel before and after it is dismissed for good.
        string[] round = { "NewGameButtonPressed", "EasyButtonPressed", "DayButtonPressed", "frames 2", "GameOverWin", "GameOverOKButtonPressed" };
        Run(round);
        Assert.Equal("rateMePanel", Show("panels"));
        Run("RateMeDontShowAgainButtonPressed");
        Assert.Equal("mainMenuPanel", Show("panels"));
        // The dismissal is stored under DontShowRateMe1. Because of it, the next round's OK goes
        // straight back to the menu.
        Assert.True(PlayerPrefsX.GetBool("DontShowRateMe1", false));
        Run(round);
        Assert.Equal("mainMenuPanel", Show("panels"));
        Run("FeedBackButtonPressed");
        Assert.Contains("Application.OpenURL mailto:feedback@studio.example?subject=Slenderman", log.ToString());
    }

    /// <summary>
    /// Each row pairs a store and a version with the review page it should open. The last row
    /// expects an empty address.
    /// </summary>
    [Theory]
    [InlineData("iTunes", "Paid", "itms-apps://ax.itunes.apple.com/WebObjects/MZStore.woa/wa/viewContentsUserReviews?type=Purple+Software&id=612363457")]
    [InlineData("GooglePlay", "Paid", "https://play.google.com/store/apps/details?id=com.cyrotor.slenderman")]
    [InlineData("GooglePlay", "Free", "https://play.google.com/store/apps/details?id=com.cyrotor.slendermanfree")]
    [InlineData("AmazonAppStore", "Free", "http://www.amazon.com/gp/product/B00AE9UYJ4/ref=cm_cr_rev_prod_img")]
    [InlineData("Nook", "Free", "")]
    public void SendLoveOpensTheStoresReviewPage(string store, string version, string url)
    {
        Program.Start("store=" + store, "version=" + version);
        Run("SendLoveButtonPressed");
        // The trailing newline makes the address match exactly, so a longer address that merely
        // starts with it does not pass.
        Assert.Contains("Application.OpenURL " + url + Environment.NewLine, log.ToString());
    }

    [Fact]
    public void QuitAsksAndCancelGoesBack()
    {
        Program.Start();
        Run("QuitButtonPressed");
        Assert.Equal("quitPanel", Show("panels"));
        Run("QuitCancelButtonPressed");
        Assert.Equal("mainMenuPanel", Show("panels"));
        // Engine.quit records a quit request without ending the test process, so Cancel must leave
        // it false.
        Assert.False(Engine.quit);
        Run("QuitButtonPressed", "QuitOKButtonPressed");
        Assert.True(Engine.quit);
    }

    [Fact]
    public void BuyFullVersionOpensTheChosenStoresPage()
    {
        Program.Start("store=GooglePlay", "version=Free");
        Run("BuyFullVersionButtonPressed");
        // The full-version address is a prefix of the free version's, so the newline is what
        // proves the full version's page was opened.
        Assert.Contains("Application.OpenURL https://play.google.com/store/apps/details?id=com.cyrotor.slenderman" + Environment.NewLine, log.ToString());
        Program.Start("store=iTunes", "version=Free");
        Run("BuyFullVersionButtonPressed");
        Assert.Contains("Application.OpenURL https://itunes.apple.com/us/app/slenderman-chapter-1-alone/id566919923?ls=1&mt=8", log.ToString());
    }

    [Theory]
    [InlineData("WindowsPlayer", "PC", "quitPanel scorePanel", false)]
    [InlineData("Android", "Nexus 7", "scorePanel", true)]
    [InlineData("Android", "BNRV200", "quitPanel scorePanel", false)]
    [InlineData("LinuxPlayer", "PC", "scorePanel", false)]
    public void EscapeOpensTheQuitPanelOrQuitsByPlatformAndModel(string platform, string model, string panels, bool quits)
    {
        NewGame("Easy", "Day", "--platform", platform, "--model", model);
        Run("key escape", "frames");
        Assert.Equal(panels, Show("panels"));
        Assert.Equal(quits, Engine.quit);
    }

    [Fact]
    public void TheFigureWaitsHiddenThenAppearsBehindOrBesideWatchesWhenSeenAndAttacksWithin2Units()
    {
        GameManager game = NewGame("Hard");
        SlendermanBasic figure = game.slendermanBasic;
        Assert.StartsWith("hidden (0.0, 0.0, 0.0)", Show("slenderman"));
        Assert.False(figure.navMeshAgent.enabled);
        // With no pages found, the first appearance is 24 units from the player.
        Assert.Equal(24, RunUntilShown(figure), 3);
        Vector3 toFigure = Flat(figure.transform.position - Eye.position);
        // The horizontal dot product of the view direction and the direction to the figure is at
        // most about zero, so the figure appeared behind or beside the player, never ahead.
        Assert.True(toFigure.x * Eye.forward.x + toFigure.z * Eye.forward.z < 0.01f);
        Assert.Equal(0, figure.transform.position.y);
        Assert.Equal("walk", figure.animation.clip.name);
        // The stopping distance starts at 30 and shrinks as pages are found (see the theory
        // below).
        Assert.Equal(30, figure.navMeshAgent.stoppingDistance);
        Assert.True(figure.navMeshAgent.enabled && !figure.tentacleSkinnedMeshRenderer.enabled);

        PlaceFigure(game, 10);
        // Looking at the figure's head puts it into watching, shown by the idle clip.
        Run($"look {figure.headXform.position.x} 2.5 {figure.headXform.position.z}", "frames");
        Assert.Equal("idle", figure.animation.clip.name);
        Vector3 close = Eye.position + Eye.forward * 8.5f;
        // The figure stood 10 ahead and the player moves 8.5 toward it, leaving 1.5 units, which
        // is under the attack range of 2.
        Run($"move {close.x} 1 {close.z}", $"look {figure.headXform.position.x} 2.5 {figure.headXform.position.z}", "frames");
        Assert.Equal("attack", figure.animation.clip.name);
        Assert.True(figure.tentacleSkinnedMeshRenderer.enabled);
        // Stepping back 2 leaves 3.5 units, so the figure returns to watching and its body stays
        // visible.
        Vector3 back = close - Eye.forward * 2;
        Run($"move {back.x} 1 {back.z}", $"look {figure.headXform.position.x} 2.5 {figure.headXform.position.z}", "frames");
        Assert.Equal("idle", figure.animation.clip.name);
        Assert.True(figure.slendermanSkinnedMeshRenderer.enabled);
    }

    [Theory]
    [InlineData(2, 14, 15, false)]
    [InlineData(3, 9, 7.5f, true)]
    [InlineData(4, 5, 5, true)]
    public void WaitSpawnsAndStopsCloserAsPagesAreFoundWithAFloorOf5AndTentaclesPastHalf(int found, float spawn, float stopping, bool tentacles)
    {
        GameManager game = NewGame("Hard");
        // The count is set directly so the figure's distances change while the level's pages stay
        // in place.
        game.numberOfMcGuffinsFound = found;
        Assert.Equal(spawn, RunUntilShown(game.slendermanBasic), 3);
        Assert.Equal(stopping, game.slendermanBasic.navMeshAgent.stoppingDistance);
        Assert.Equal(tentacles, game.slendermanBasic.tentacleSkinnedMeshRenderer.enabled);
    }

    [Fact]
    public void WaitTriesAgainWhenTheAgentCantBePlacedBeyondTheTerrainsEdge()
    {
        GameManager game = NewGame("Hard");
        // The terrain ends at 1000 (see the bounds check near the end of this file). Standing at
        // its corner and facing outward leaves no ground behind or beside the player, so 500
        // frames pass with the figure still hidden.
        Run("move 999.5 1 999.5", "look 900 1 900", "frames 500");
        Assert.StartsWith("hidden", Show("slenderman"));
        // Moving to the middle of the terrain lets the next placement attempt succeed.
        Run("move 500 1 500");
        RunUntilShown(game.slendermanBasic);
        Assert.True(game.slendermanBasic.navMeshAgent.enabled);
    }

    [Theory]
    [InlineData(10, 1, "walk")]
    [InlineData(24, 2, "hidden")]
    public void WatchLosingSightOfThePlayerChasesWithinMaxDistanceAndRespawnsBeyond(float distance, int frames, string next)
    {
        GameManager game = NewGame("Hard");
        SlendermanBasic figure = game.slendermanBasic;
        RunUntilShown(figure);
        PlaceFigure(game, distance);
        Run($"look {figure.headXform.position.x} 2.5 {figure.headXform.position.z}", "frames");
        Assert.Equal("idle", figure.animation.clip.name);
        // Turning the figure to face away breaks its sight of the player while it is watching.
        figure.transform.forward = -figure.transform.forward;
        Run("frames " + frames);
        Assert.Contains(next, Show("slenderman"));
    }

    [Fact]
    public void SightIsBlockedByABoxBetweenThePlayerAndTheFigureBothWays()
    {
        GameManager game = NewGame();
        SlendermanBasic figure = PlaceFigure(game, 10);
        Assert.True(game.canPlayerSeeSlenderman() && figure.canSlendermanSeePlayer());
        // A 4×6×4 box centred halfway along the 10-unit line of sight blocks both sight checks.
        Scenes.Box("Wall", null, Eye.position + Eye.forward * 5, new Vector3(4, 6, 4));
        Assert.False(game.canPlayerSeeSlenderman() || figure.canSlendermanSeePlayer());
    }

    [Fact]
    public void StartingTheLoadedLevelAgainSetsUpWithoutALoadAndWrapsThePagePrefabs()
    {
        GameManager game = NewGame("Easy");
        GameObject terrain = GameObject.FindGameObjectWithTag("Terrain");
        // Adds a fifth tree before restarting, so the new game places five pages from the four
        // page prefabs.
        Scenes.SpawnParent(new Vector3(600, 5, 540));
        game.exposureLevel = 50;
        Run("PauseButtonPressed", "NewGameButtonPressed", "EasyButtonPressed", "DayButtonPressed", "frames");
        // The same terrain object proves the level was set up again without being reloaded.
        Assert.Same(terrain, GameObject.FindGameObjectWithTag("Terrain"));
        Assert.Equal(0, game.exposureLevel);
        // With five trees, the prefabs wrap around and the fifth page reuses the first prefab.
        Assert.Equal(2, GameObject.FindGameObjectsWithTag("Page").Count(p => p.name == "Page 1(Clone)"));
        Assert.Equal(5, GameObject.FindGameObjectsWithTag("Page").Length);
        Assert.Contains("Game Music 2", Show("audio"));
    }

    [Fact]
    public void TheNightSkyboxShowsOnlyAtNightWithoutFog()
    {
        NewGame("Easy", "Night");
        // Searches Engine.objects because the skybox is inactive at times, and this lets the test
        // hold it in every state.
        GameObject sky = Engine.objects.Single(g => g.tag == "Skybox");
        Assert.True(sky.active);
        Run("OnFogActivate true");
        Assert.False(sky.active);
        // A new Day game hides the night sky even with fog off.
        Run("OnFogActivate false", "PauseButtonPressed", "NewGameButtonPressed", "EasyButtonPressed", "DayButtonPressed");
        Assert.False(sky.active);
    }

    [Fact]
    public void TheVignetteIsAddedOnceFollowsExposureAndIsRemoved()
    {
        GameManager game = Program.Start();
        Run("OnUseImageEffectsCheckboxClicked true", "OnUseImageEffectsCheckboxClicked true");
        // Splitting on the marker gives two parts, so vignetting was added only once for two
        // clicks.
        Assert.Equal(2, log.ToString().Split("Adding vignetting").Length);
        game.exposureLevel = 80;
        Run("frames");
        // The intensity is a tenth of the exposure: 80 gives 8.
        Assert.Equal(8, Camera.main.GetComponent<Vignetting>().intensity);
        Run("OnUseImageEffectsCheckboxClicked false", "frames");
        Assert.Null(Camera.main.GetComponent<Vignetting>());
    }

    [Fact]
    public void WalkingOver4MetresPlaysTheGroundsFootstepAndUpdateFootstepsTellsTheGround()
    {
        NewGame();
        int Steps() => AudioController.playing.Count(o => o.audioID == "Footstep Grass");
        int Pixels() => log.ToString().Split("pixel = ").Length - 1;
        int before = Steps(), pixels = Pixels();
        // A 3-metre walk stays under the 4-metre threshold, so no step plays.
        Run($"move {Eye.position.x} 1 {Eye.position.z + 3}", "frames");
        Assert.Equal(before, Steps());
        // Two more metres make 5 from the last step, so one footstep plays and one ground-pixel
        // sample is logged.
        Run($"move {Eye.position.x} 1 {Eye.position.z + 2}", "frames");
        Assert.Equal(before + 1, Steps());
        Assert.Equal(pixels + 1, Pixels());
        // UpdateFootsteps plays a step and samples the ground on its own, without any walking.
        Run("UpdateFootsteps");
        Assert.Equal(before + 2, Steps());
        Assert.Contains("walking on Terrain", log.ToString());
        Assert.Equal(pixels + 2, Pixels());
    }

    [Fact]
    public void TheStaticOverlayShowsAndItsVolumeFollowsTheIntensity()
    {
        GameManager game = Program.Start();
        // The static effect's volume is private, so it is read through reflection.
        FieldInfo volume = typeof(GLEffects).GetField("volume", BindingFlags.Instance | BindingFlags.NonPublic);
        GLEffects effects = Camera.main.GetComponent<GLEffects>();
        game.exposureLevel = 200;
        Run("frames 4");
        Assert.True(effects.on);
        // The volume reads 0.4 after four frames and 1 after fourteen, which fits a ramp of 0.1
        // per frame capped at 1. It falls back to 0 within twenty frames of the exposure dropping
        // to 0.
        Assert.Equal(0.4f, (float)volume.GetValue(effects), 3);
        Run("frames 10");
        Assert.Equal(1, (float)volume.GetValue(effects), 3);
        game.exposureLevel = 0;
        Run("frames 20");
        Assert.Equal(0, (float)volume.GetValue(effects), 3);
    }

    [Fact]
    public void TheFpsLabelShowsTheRateOnceASecondHasPassed()
    {
        NewGame();
        // The ten paused frames do not count. Forty running frames at 0.02 s each make 0.8 s, so
        // no rate is shown yet.
        Run("PauseButtonPressed", "frames 10", "ContinueButtonPressed", "frames 40");
        Assert.Equal("FPS:", Show("gui"));
        Run("frames 20");
        // Twenty more frames bring the total past one second, and the rate shows 50.
        Assert.Equal("FPS: 50", Show("gui"));
    }

    [Fact]
    public void SlendermanAIReaimsItsAgentAtTheCameraFramesPerSecondTimesASecond()
    {
        NewGame();
        GameObject follower = Scenes.Make("Follower");
        NavMeshAgent agent = follower.AddComponent<NavMeshAgent>();
        agent.enabled = false;
        // At 2 re-aims per second and 50 frames per second, the destination is updated every 25
        // frames.
        follower.AddComponent<SlendermanAI>().framesPerSecond = 2;
        Run("frames");
        Vector3 first = Eye.position;
        Assert.Equal(first.ToString(), agent.destination.ToString());
        // After 21 frames in total the destination still holds the first eye position.
        Run($"move {first.x + 10} 1 {first.z}", "frames 20");
        Assert.Equal(first.ToString(), agent.destination.ToString());
        Run("frames 10");
        // By frame 31 a re-aim has happened, so the destination follows the moved camera.
        Assert.Equal(Eye.position.ToString(), agent.destination.ToString());
    }

    [Fact]
    public void UIViewportSetsItsCameraRectAndSizeFromItsMarkers()
    {
        Program.Start();
        GameObject view = Scenes.Make("Viewport Camera");
        Camera camera = view.AddComponent<Camera>();
        UIViewport viewport = view.AddComponent<UIViewport>();
        viewport.fullSize = 2;
        viewport.topLeft = Scenes.Make("Top Left", null, Eye.position + new Vector3(-1, 1, 10)).transform;
        viewport.bottomRight = Scenes.Make("Bottom Right", null, Eye.position + new Vector3(1, -1, 10)).transform;
        Run("frames");
        // Half the on-screen size in pixels of a 2-unit square 10 units away, with a 60° vertical
        // view on a 720-pixel-high screen: 360 / tan 30° / 10 ≈ 62.35.
        float half = 360 / (float)Math.Tan(Math.PI / 6) / 10;
        Assert.Equal((640 - half) / 1280, camera.rect.x, 4);
        Assert.Equal((360 - half) / 720, camera.rect.y, 4);
        Assert.Equal(2 * half / 1280, camera.rect.width, 4);
        Assert.Equal(2 * half / 720, camera.rect.height, 4);
        // The orthographic size is the rect's height fraction times fullSize: 2 × 0.1732 ≈ 0.3464.
        Assert.Equal(2 * 2 * half / 720, camera.orthographicSize, 4);
    }

    [Fact]
    public void TalvolioUtilsFrustumsNearestVertexPlacementAndBounds()
    {
        NewGame();
        Transform origin = Scenes.Make("Origin").transform;
        // For a point 2 ahead, the narrow frustum accepts a sideways offset of 1 but not 1.1. The
        // wide one accepts an offset of 2 but not 2.1, and rejects points behind the origin.
        Assert.True(TALVOLIOUtils.isPointInSimpleFrustum45(origin, new Vector3(1, 0, 2)));
        Assert.False(TALVOLIOUtils.isPointInSimpleFrustum45(origin, new Vector3(1.1f, 0, 2)));
        Assert.True(TALVOLIOUtils.isPointInSimpleFrustum90(origin, new Vector3(2, 2, 2)));
        Assert.False(TALVOLIOUtils.isPointInSimpleFrustum90(origin, new Vector3(0, 2.1f, 2)));
        Assert.False(TALVOLIOUtils.isPointInSimpleFrustum90(origin, new Vector3(0, 0, -1)));

        GameObject rock = Scenes.Make("Rock", null, new Vector3(10, 0, 0));
        rock.transform.rotation = Quaternion.Euler(0, 90, 0);
        rock.AddComponent<MeshFilter>().mesh = new Mesh { vertices = new[] { new Vector3(0, 0, 1), new Vector3(0, 0, 5) } };
        // Turning the rock 90° about y maps its local vertices to (11, 0, 0) and (15, 0, 0). The
        // nearer one to (14, 0, 0) is (15, 0, 0).
        Assert.Equal("(15.0, 0.0, 0.0)", TALVOLIOUtils.NearestVertexTo(rock.transform, new Vector3(14, 0, 0)).ToString());

        // A point over the terrain is dropped to ground height 0. A point off the terrain fails
        // and comes back unchanged.
        Assert.True(TALVOLIOUtils.PlaceObject(null, new Vector3(300, -5, 300), out Vector3 onGround));
        Assert.Equal("(300.0, 0.0, 300.0)", onGround.ToString());
        Assert.False(TALVOLIOUtils.PlaceObject(null, new Vector3(-5, 7, 300), out Vector3 offGround));
        Assert.Equal("(-5.0, 7.0, 300.0)", offGround.ToString());
        Assert.Equal("(1000.0, 0.0, 1000.0)", TALVOLIOUtils.GetRendererBoundsOfObjectByTag("Terrain").max.ToString());
        // An unknown tag yields empty bounds with a zero maximum.
        Assert.Equal("(0.0, 0.0, 0.0)", TALVOLIOUtils.GetRendererBoundsOfObjectByTag("Nothing").max.ToString());
    }

    [Fact]
    public void TheDontDestroyOnLoadComponentKeepsItsObjectThroughALevelLoad()
    {
        Program.Start();
        GameObject kept = Scenes.Make("Kept"), left = Scenes.Make("Left");
        kept.AddComponent<DontDestroyOnLoad>();
        Run("frames", "NewGameButtonPressed", "EasyButtonPressed", "DayButtonPressed", "frames");
        // A destroyed Unity object converts to false, so this checks that Kept survived the load
        // and Left did not.
        Assert.True(kept && !left);
        Assert.NotNull(GameObject.FindGameObjectWithTag("Terrain"));
        Assert.NotNull(Camera.main);
    }
}
