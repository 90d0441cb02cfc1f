// The engine's part that loads scenes: the menu scene (level 0) and the levels, built in code in the
// plainest form that the scripts need. The art is blank placeholders: renderers, box colliders, a
// blank texture and material.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Scenes
{
    /// <summary>
    /// The number of pages made in the menu scene and of trees in each level. Menu also hands it to
    /// GameManager as numberOfMcGuffins.
    /// </summary>
    public const int Pages = 4;

    // An empty world with the levels registered and the menu scene built.
    public static GameManager Start()
    {
        Engine.Reset();
        // Engine.Reset keeps the level list, so it is emptied here before the levels are added
        // again. The order gives each level its index, the number Engine.Load passes to
        // OnLevelWasLoaded: menu is 0, and level1 to level3 are 1 to 3.
        Engine.levels.Clear();
        // Menu returns the GameManager, so it is wrapped in a lambda to fit Action.
        Engine.levels.Add(new KeyValuePair<string, System.Action>("menu", () => Menu()));
        foreach (string name in new[] { "level1", "level2", "level3" }) Engine.levels.Add(new KeyValuePair<string, System.Action>(name, Level));
        return Menu();
    }

    /// <summary>
    /// The parent is set before localPosition, so position is relative to the parent, or to the
    /// world when there is none.
    /// </summary>
    public static GameObject Make(string name, Transform parent = null, Vector3 position = default, string tag = "Untagged")
    {
        GameObject go = new GameObject(name) { tag = tag };
        go.transform.parent = parent;
        go.transform.localPosition = position;
        return go;
    }

    public static GameObject Box(string name, Transform parent, Vector3 position, Vector3 size, string tag = "Untagged")
    {
        GameObject go = Make(name, parent, position, tag);
        go.AddComponent<BoxCollider>().size = size;
        // The bounds come from the object's world position at this moment and do not follow the
        // object if it moves later.
        go.AddComponent<Renderer>().bounds = new Bounds(go.transform.position, size);
        return go;
    }

    /// <summary>
    /// The widget's object is made a child of the panel and named after the GameManager field it
    /// fills.
    /// </summary>
    static T Widget<T>(string name, Component panel) where T : Component, new() => Make(name, panel.transform).AddComponent<T>();

    static GameManager Menu()
    {
        // Both controllers are built, and each holds a camera tagged MainCamera. Camera.main gives
        // the first active one in creation order, which is the mouse controller's while both are
        // active.
        GameObject mouse = Controller("First Person Controller"), touch = Controller("TALVOLIO Character Controller");
        SlendermanBasic figure = Figure();
        GameObject ambient = Make("Ambient", null, new Vector3(0, 2, 0), "AmbientAudio");
        ambient.AddComponent<AudioSource>();
        ambient.AddComponent<AmbientAudio>().audioItemName = "Ambient Wind";
        for (int i = 0; i < 2; i++)
        {
            // Two spawn points, at (0, 0, 30) and (10, 0, 30).
            GameObject marker = Make("SpawnPoint", null, new Vector3(10 * i, 0, 30));
            marker.AddComponent<Renderer>();
            marker.AddComponent<SpawnPoint>();
        }
        AudioController.musicPlaylist = new[] { "Game Music 1", "Game Music 2" };

        GameObject ui = Make("UI Root"), manager = Make("GameManager");
        GameManager game = manager.AddComponent<GameManager>();
        // Each public UIPanel field of GameManager gets its own panel under UI Root, named after
        // the field, so a new panel field is filled with no change here. This step must come
        // before the widgets, which are placed inside these panels.
        foreach (FieldInfo panel in typeof(GameManager).GetFields().Where(f => f.FieldType == typeof(UIPanel))) panel.SetValue(game, Widget<UIPanel>(panel.Name, ui.transform));
        game.continueButton = Widget<UIButton>("continueButton", game.mainMenuPanel);
        game.quitButton = Widget<UIButton>("quitButton", game.mainMenuPanel);
        game.buyFullVersionButton = Widget<UIButton>("buyFullVersionButton", game.mainMenuPanel);
        game.freeLabel = Widget<UILabel>("freeLabel", game.mainMenuPanel);
        game.logoSprite = Widget<UISprite>("logoSprite", game.mainMenuPanel);
        game.sensativitySlider = Widget<UISlider>("sensativitySlider", game.optionsPanel);
        game.useImageEffectsCheckbox = Widget<UICheckbox>("useImageEffectsCheckbox", game.optionsPanel);
        game.useFogCheckbox = Widget<UICheckbox>("useFogCheckbox", game.optionsPanel);
        game.languagePopUpList = Widget<UIPopupList>("languagePopUpList", game.optionsPanel);
        game.pagesFoundLabel = Widget<UILabel>("pagesFoundLabel", game.scorePanel);
        game.mouseController = mouse;
        game.touchController = touch;
        game.slendermanBasic = figure;
        // The figure and the GameManager refer to each other.
        figure.gameManager = game;
        game.pages = new GameObject[Pages];
        for (int i = 0; i < Pages; i++)
        {
            // Pages are children of the GameManager object, at its origin, tagged Page and given a
            // thin box collider. They start inactive, so FindGameObjectsWithTag skips them until
            // they are switched on.
            game.pages[i] = Box("Page " + (i + 1), manager.transform, Vector3.zero, new Vector3(0.3f, 0.4f, 0.02f), "Page");
            game.pages[i].active = false;
        }
        game.numberOfMcGuffins = Pages;
        // These are inspector values. Program.Start applies its name=value arguments after Menu
        // returns, so those arguments override them.
        game.easyDecayRate = 0.99f;
        game.medDecayRate = 0.995f;
        game.hardDecayRate = 0.998f;
        game.easyExposureFactor = 50;
        game.medExposureFactor = 80;
        game.hardExposureFactor = 120;
        game.ticksBetweenAudioCues = 250;
        // The component goes only on root objects, and only on those built so far: UI Root, the
        // GameManager, both controllers, the figure, the ambient sound and the spawn points.
        foreach (GameObject root in Engine.objects.Where(g => g.transform.parent == null).ToList()) root.AddComponent<DontDestroyOnLoad>();
        return game;
    }

    // A player controller: its box, and a camera tagged MainCamera inside it.
    static GameObject Controller(string name)
    {
        // The box is 2 high with its centre at y 1, so it stands on a level's ground, whose top is
        // at 0. The camera, at local y 0.7, sits at world y 1.7.
        GameObject player = Box(name, null, new Vector3(0, 1, -20), new Vector3(1, 2, 1));
        player.AddComponent<FootstepController>().defaultAudioItemName = "Footstep";
        GameObject eye = Make("Main Camera", player.transform, new Vector3(0, 0.7f, 0), "MainCamera");
        eye.AddComponent<Camera>();
        eye.AddComponent<GLEffects>().mat = new Material();
        eye.AddComponent<FPSIndicator>();
        return player;
    }

    static SlendermanBasic Figure()
    {
        // The figure starts at the origin, which in a level lies inside the rock.
        GameObject figure = Make("Slenderman");
        figure.AddComponent<NavMeshAgent>();
        figure.AddComponent<Animation>();
        SlendermanBasic basic = figure.AddComponent<SlendermanBasic>();
        basic.slendermanStateIdle = new SlendermanStateIdle();
        basic.slendermanStateActive = new SlendermanStateActive();
        basic.slendermanStateWatch = new SlendermanStateWatch();
        basic.slendermanStateWait = new SlendermanStateWait();
        basic.slendermanStateAttack = new SlendermanStateAttack();
        basic.idleAnim = new AnimationClip { name = "idle" };
        basic.walkAnim = new AnimationClip { name = "walk" };
        basic.attackAnim = new AnimationClip { name = "attack" };
        basic.tentaclesIdleAnim = new AnimationClip { name = "tentacles idle" };
        basic.tentaclesAttackAnim = new AnimationClip { name = "tentacles attack" };
        basic.tentaclesGrowAnim = new AnimationClip { name = "tentacles grow" };
        basic.tentaclesShrinkAnim = new AnimationClip { name = "tentacles shrink" };
        basic.audioItemName = "Slenderman Noise";
        basic.slendermanSkinnedMeshRenderer = Make("Body", figure.transform).AddComponent<SkinnedMeshRenderer>();
        basic.tentacles = Make("Tentacles", figure.transform);
        basic.tentacles.AddComponent<Animation>();
        basic.tentacleSkinnedMeshRenderer = basic.tentacles.AddComponent<SkinnedMeshRenderer>();
        Transform bone = figure.transform;
        // Each bone becomes a child of the one before, giving the path Bip001/Bip001 Pelvis/Bip001
        // Spine/Bip001 Spine1/Anchor under the figure, which Transform.Find can follow. Only
        // Anchor is offset, so while unrotated it sits at the figure's position plus (0, 2.5, 0).
        foreach (string name in "Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Anchor".Split('/')) bone = Make(name, bone, name == "Anchor" ? new Vector3(0, 2.5f, 0) : Vector3.zero).transform;
        // The collider is 3.2 high and centred 1.5 up, so it spans y -0.1 to 3.1 relative to the
        // figure.
        Box("Slenderman Collider", figure.transform, new Vector3(0, 1.5f, 0), new Vector3(1, 3.2f, 1));
        return basic;
    }

    // level1 to level3: flat ground with its top at 0 and a corner at the origin, where a rock hides the
    // figure while it waits; a skybox, a tree per page holding the page markers of each difficulty, and
    // the player's spawn points, facing the trees.
    static void Level()
    {
        // Centre (500, -0.5, 500) and size 1000 x 1 x 1000 put the top at y 0 and x and z from 0
        // to 1000. NavMeshAgent counts only positions inside that square as on its mesh.
        GameObject terrain = Box("Terrain", null, new Vector3(500, -0.5f, 500), new Vector3(1000, 1, 1000), "Terrain");
        FootstepSoundTerrain ground = terrain.AddComponent<FootstepSoundTerrain>();
        ground.textureMap = new Texture2D(4, 4);
        ground.audioItemName = "Footstep Grass";
        // The rock spans -3 to 3 in x and z and -4 to 4 in y around the origin.
        Box("Rock", null, Vector3.zero, new Vector3(6, 8, 6));
        Make("Skybox", null, Vector3.zero, "Skybox").AddComponent<Renderer>();
        // Trees stand at x 440, 480, 520 and 560, with z 540. Each is 10 high with its centre at y
        // 5, so it rises from the ground at 0 to 10.
        for (int i = 0; i < Pages; i++) SpawnParent(new Vector3(440 + 40 * i, 5, 540));
        // Respawn points keep the identity rotation, so they face +z, from z 500 toward the trees
        // at z 540.
        foreach (int x in new[] { 480, 500, 520 }) Make("Respawn", null, new Vector3(x, 1, 500), "Respawn");
    }

    // A tree with a group of two markers on three of its sides, one side for each difficulty; each
    // marker faces away from the tree, so that its backward ray meets it.
    public static GameObject SpawnParent(Vector3 position)
    {
        GameObject tree = Box("SpawnParent", null, position, new Vector3(2, 10, 2), "SpawnParent");
        string[] difficulties = { "Easy", "Med", "Hard" };
        for (int i = 0; i < 3; i++)
        {
            // side turns 0, 90 or 180 degrees about y, for Easy, Med and Hard in turn.
            Quaternion side = Quaternion.Euler(0, 90 * i, 0);
            // Each group sits 3 out from the tree's centre on its side and 3.5 below it: Easy at
            // local (0, -3.5, 3), Med at (3, -3.5, 0), Hard at (0, -3.5, -3). That puts each at
            // world height 1.5 and 2 from the tree's face, whose half-width is 1.
            GameObject group = Make(difficulties[i], tree.transform, side * new Vector3(0, 0, 3) + new Vector3(0, -3.5f, 0), difficulties[i]);
            // Turning the group by side points its forward away from the tree, so a ray sent
            // backward from a marker meets the tree 2 away.
            group.transform.localRotation = side;
            group.AddComponent<Renderer>();
            // The two markers sit 0.5 to either side of the group's centre along its local x.
            Make("Marker", group.transform, new Vector3(-0.5f, 0, 0));
            Make("Marker", group.transform, new Vector3(0.5f, 0, 0));
        }
        return tree;
    }
}
