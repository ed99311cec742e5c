// The engine's part that the project's scenes and prefabs play: the boot objects, the three scenes
// with every field that their managers read, and blank placeholder prefabs under each path that src/
// loads, with just the components and children that the scripts look up.
using System;
using EnergyBarToolkit;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using VoxelImporter;

/// <summary>
/// Builds in code the objects that the scenes and prefabs would give. Boot makes the persistent
/// objects. Register ties each scene name to a builder that runs when that scene loads, and it
/// registers every prefab once. The builders fill the managers' fields with placeholder UI.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Each name becomes a child AudioSource of GP_MainManager with a one-second clip; names that
    /// contain BGM loop.
    /// </summary>
    public static readonly string[] Sounds =
    {
        "LOBBY_BGM", "BGM_1", "BGM_2", "BGM_3", "SOUND_UI_BUTTON", "SOUND_UI_CHEST_OPEN", "SOUND_UI_CHEST_FIN", "SOUND_COIN",
        "SOUND_SHIELD", "SOUND_DEF_BROKEN", "SOUND_ATTACK", "SOUND_JUMP", "SOUND_JUMP_DEAD", "SOUND_DEAD"
    };

    /// <summary>Gears stand this far apart along z, 10 to a stage of 250.</summary>
    public const float GearSpacing = 25f;

    /// <summary>
    /// UI objects get their RectTransform when they are made. SetParent with false keeps local
    /// values, and a null parent leaves a root object. Passing active false creates the object
    /// hidden.
    /// </summary>
    static GameObject Make(string name, Transform parent, bool active = true, bool ui = false)
    {
        var go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }

    static GameObject Panel(string name, Transform parent, bool active = true)
    {
        GameObject go = Make(name, parent, active, true);
        go.AddComponent<Image>();
        return go;
    }

    static Image Picture(string name, Transform parent, bool active = true) { return Panel(name, parent, active).GetComponent<Image>(); }

    static Text Label(string name, Transform parent, bool active = true)
    {
        return Make(name, parent, active, true).AddComponent<Text>();
    }

    /// <summary>
    /// A Button is added to a Panel, so every button also has an Image.
    /// </summary>
    static Button Press(string name, Transform parent)
    {
        return Panel(name, parent).AddComponent<Button>();
    }

    /// <summary>
    /// Names the object after the last path segment, so Prefab/FX/GP_FX_ENEMY_SHOT_0 gives
    /// GP_FX_ENEMY_SHOT_0. It then adds one T and registers the object, so Resources.Load finds it
    /// under the full path.
    /// </summary>
    static T With<T>(string path) where T : Component
    {
        var go = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
        go.AddComponent<T>();
        Resources.Register(path, go);
        return go.GetComponent<T>();
    }

    /// <summary>The objects of the engine's first scene, all kept across scenes.</summary>
    public static void Boot()
    {
        var main = new GameObject("GP_MainManager");
        var manager = main.AddComponent<GP_MainManager>();
        // The system canvas hangs under GP_MainManager, so it shares that object's lifetime.
        Transform canvas = Make("System Canvas", main.transform, true, true).transform;
        manager.loadingBackground = Picture("Loading", canvas, false);
        // The loading screen starts hidden and fully transparent; its light and progress pictures
        // are children, so they show only with it.
        manager.loadingBackground.color = Color.clear;
        manager.loadingBackgroundLight = Picture("Loading Light", manager.loadingBackground.transform);
        manager.loadingProgress = Picture("Loading Progress", manager.loadingBackground.transform);
        manager.BLOCKER = Picture("BLOCKER", canvas, false);
        manager.systemTextRoot = (RectTransform)Make("System Text", canvas, true, true).transform;
        manager.UNITY_ADS_MANAGER = Make("UNITY_ADS_MANAGER", main.transform).AddComponent<UnityAdsHelper>();
        foreach (string sound in Sounds)
        {
            var source = Make(sound, main.transform).AddComponent<AudioSource>();
            // With a one-second clip, a sound that does not loop counts as playing for one second
            // of frames after Play.
            source.clip = new AudioClip { name = sound, length = 1f };
            source.loop = sound.Contains("BGM");
        }
    }

    public static void Register()
    {
        // This only ties names to builders; a scene's objects are made when that scene is loaded.
        SceneManager.Register("S01_LoginScene", Login);
        SceneManager.Register("S10_StartScene", Lobby);
        SceneManager.Register("S20_GameScene", Game);
        Prefabs();
    }

    static void Login()
    {
        var login = new GameObject("GP_LoginManager").AddComponent<GP_LoginManager>();
        Transform canvas = Make("Login Canvas", null, true, true).transform;
        // No listener is wired to any button here; the host's click command calls manager methods
        // by name instead.
        Press("Start Button", canvas);
        login.errorTxt = Label("Error Text", canvas, false);
    }

    static void Lobby()
    {
        var lobby = new GameObject("GP_LobbyManager").AddComponent<GP_LobbyManager>();
        Transform canvas = Make("Lobby Canvas", null, true, true).transform;
        lobby.goldAmount = Label("Gold", canvas);
        lobby.PlayerRoot = Make("Player Root", null).transform;
        GameObject ground = Make("Ground", null);
        ground.AddComponent<BoxCollider>();
        // Centred at y -1 and 2 high, so with a unit collider the ground's top is at y 0.
        ground.transform.position = new Vector3(0, -1, 0);
        ground.transform.localScale = new Vector3(20, 2, 20);
        lobby.rotateEffectRoot = Make("Effect Root", null).transform;
        lobby.Rank = Press("Rank Button", canvas);
        lobby.dialogPopup = Panel("Buy Popup", canvas, false);
        lobby.gachaPopup = Panel("Chest Popup", canvas, false);
        lobby.gachaBox = Panel("GACHA BOX", lobby.gachaPopup.transform);
        lobby.gachaResultPopup = Panel("Chest Result", lobby.gachaPopup.transform, false);
        lobby.gachaResult = Label("Result Text", lobby.gachaResultPopup.transform);
        lobby.ThumbnailRoot = Make("Thumbnail", lobby.gachaResultPopup.transform, true, true).transform;
        lobby.shopPopup = Panel("Shop Popup", canvas, false);
        lobby.upgradeRoot = Panel("Upgrade Popup", canvas, false);
        Transform root = lobby.upgradeRoot.transform;
        lobby.upgradeRootIcons = (RectTransform)Make("Upgrade Icons", root, true, true).transform;
        lobby.greenButtonImg = new Sprite { name = "green" };
        lobby.orangeButtonImg = new Sprite { name = "orange" };
        lobby.redButtonImg = new Sprite { name = "red" };
        // Button counts per stat are JUMP 5, ATK 5, GOLD 3, ENEMY 3 and DEF 4, named like JUMP_1
        // to JUMP_5, all under the upgrade icons.
        lobby.jumpUpgrade = UpgradeButtons("JUMP", 5, lobby.upgradeRootIcons);
        lobby.atkUpgrade = UpgradeButtons("ATK", 5, lobby.upgradeRootIcons);
        lobby.goldUpgrade = UpgradeButtons("GOLD", 3, lobby.upgradeRootIcons);
        lobby.goldEnUpgrade = UpgradeButtons("ENEMY", 3, lobby.upgradeRootIcons);
        lobby.defUpgrade = UpgradeButtons("DEF", 4, lobby.upgradeRootIcons);
        lobby.pressedButtonImg = Panel("Selected", root);
        lobby.upgradeContent = Label("Upgrade Content", root);
        lobby.upgradePriceText = Label("Upgrade Price", root);
        lobby.doUpgradeButton = Press("Upgrade Button", root).gameObject;
        // Press always makes an active button, so the upgrade button is hidden afterwards.
        lobby.doUpgradeButton.SetActive(false);
    }

    static Button[] UpgradeButtons(string stat, int count, Transform parent)
    {
        var buttons = new Button[count];
        for (int i = 0; i < count; i++)
        {
            buttons[i] = Press(stat + "_" + (i + 1), parent);
            // Each upgrade button gets a gray Icon picture as a child.
            Picture("Icon", buttons[i].transform).color = Color.gray;
        }
        return buttons;
    }

    static void Game()
    {
        var game = new GameObject("GP_GameManager").AddComponent<GP_GameManager>();
        GameObject camera = Make("Main Camera", null);
        camera.AddComponent<Camera>();
        // Forty units up and thirty back. With the stub camera's top-down mapping at 10 pixels a
        // unit, world point (0, 0, 0) shows at screen (540, 1260), because z 0 lies 30 units ahead
        // of the camera.
        camera.transform.position = new Vector3(0, 40, -30);
        game.MainLight = Make("Main Light", null).AddComponent<Light>();
        GameObject floor = Make("FLOOR", null);
        floor.AddComponent<BoxCollider>();
        floor.transform.position = new Vector3(0, -2, 0);
        // With a unit collider its top is at y -1, and it is a million units long in z, so stages
        // laid out along z stay above it.
        floor.transform.localScale = new Vector3(1000, 2, 1000000);

        Transform canvas = Make("Main UI Canvas", null, true, true).transform;
        game.playerMeterText = Label("Meter", canvas);
        game.GearTimer = Label("Gear Timer", canvas);
        game.playerGainedCoinText = Label("Coins", canvas);
        // Two shield panels, both hidden at the start.
        game.shieldUI = new[] { Panel("Shield 1", canvas, false), Panel("Shield 2", canvas, false) };
        game.howToPlay = Panel("How To Play", canvas, false);
        game.pausePanel = Panel("Pause Panel", canvas, false);
        game.gameoverPanel = Panel("Continue Panel", canvas, false);
        game.ContinueTimer = Label("Continue Timer", game.gameoverPanel.transform);
        game.GoldButton_Retry = Press("GoldButton_Retry", game.gameoverPanel.transform);
        game.AdButton_Retry = Press("AdButton_Retry", game.gameoverPanel.transform);
        game.resultPanel = Panel("Result Panel", canvas, false);
        game.playerGainedCoinText2 = Label("Result Coins", game.resultPanel.transform);
        game.playerScoreText = Label("Score", game.resultPanel.transform);
        game.playerBestScoreText = Label("Best", game.resultPanel.transform);
        game.AdButton_Reward = Press("AdButton_Reward", game.resultPanel.transform);
        // These loads find the objects that Prefabs registered, which works because Register runs
        // before any scene is built. Slot i of StageList gets STAGE_i, and only STAGE_0 to
        // STAGE_11 are registered.
        game.jumpPowerSpherePrefab = (GameObject)Resources.Load("Prefab/FX/JUMP_POWER_SPHERE");
        for (int i = 0; i < game.StageList.Length; i++)
            game.StageList[i] = (GameObject)Resources.Load("Prefab/Stage/STAGE_" + i);
    }

    static void Prefabs()
    {
        Resources.Register("Animators/playerAnimator", new RuntimeAnimatorController { name = "playerAnimator" });
        // Eight player prefabs, Player_0 to Player_7, each with two hand children, an Animator and
        // a voxel explosion.
        for (int i = 0; i < 8; i++)
        {
            var player = new GameObject("Player_" + i);
            var manager = player.AddComponent<GP_PlayerManager>();
            manager.leftHand = Make("Left Hand", player.transform).transform;
            manager.rightHand = Make("Right Hand", player.transform).transform;
            player.AddComponent<Animator>();
            player.AddComponent<VoxelSkinnedAnimationObjectExplosion>();
            Resources.Register("Prefab/Player/Player_" + i, player);
        }
        // WEAPON_0 to WEAPON_5 are empty objects, and each shot effect of the same index gets a
        // ParticleSystem.
        for (int i = 0; i < 6; i++)
        {
            Resources.Register("Prefab/Item/WEAPON_" + i, new GameObject("WEAPON_" + i));
            With<ParticleSystem>("Prefab/FX/GP_FX_PLAYER_SHOT_" + i);
        }
        for (int i = 0; i < 9; i++)
            With<TrailRenderer>("Prefab/TrailRenderer/TrailItem_" + i);
        // The loop starts at 1, so only SHIELD_1 and SHIELD_2 exist.
        for (int i = 1; i < 3; i++)
            Resources.Register("Prefab/SHIELD_" + i, new GameObject("SHIELD_" + i));
        foreach (string fx in new[] { "GP_FX_PLAYER_DESTROY", "GP_FX_ENEMY_DESTROY", "GP_FX_SHIELD_DESTROY", "GP_FX_ENEMY_SHOT_0" })
            With<ParticleSystem>("Prefab/FX/" + fx);
        Resources.Register("Prefab/FX/JUMP_POWER_SPHERE", new GameObject("JUMP_POWER_SPHERE"));
        foreach (string text in new[] { "ERRORTEXT", "COIN_TEXT", "SHIELD_TEXT" })
        {
            var go = new GameObject(text, typeof(RectTransform));
            go.AddComponent<Text>();
            Resources.Register("Prefab/UI/" + text, go);
        }
        // Thumbnails start at index 1, so TN_PLAYER_1 to 7, TN_WEAPON_1 to 5 and TN_EFFECT_1 to 8
        // exist, and none is numbered 0. Each is a root UI panel.
        foreach (var (kind, count) in new[] { ("PLAYER", 8), ("WEAPON", 6), ("EFFECT", 9) })
            for (int i = 1; i < count; i++)
                Resources.Register("Prefab/ItemThumbnail/TN_" + kind + "_" + i, Panel("TN_" + kind + "_" + i, null));

        var enemy = new GameObject("ENEMY_0");
        var enemyManager = enemy.AddComponent<GP_EnemyManager>();
        // Two spawner children, HP and SP, each of which builds its own bar when it wakes.
        enemyManager.spawner_HP = Make("HP", enemy.transform).AddComponent<EnergyBarSpawnerUGUI>();
        enemyManager.spawner_SP = Make("SP", enemy.transform).AddComponent<EnergyBarSpawnerUGUI>();
        enemy.AddComponent<BoxCollider>();
        enemy.AddComponent<Animator>();
        enemy.AddComponent<VoxelSkinnedAnimationObjectExplosion>();
        Resources.Register("Prefab/Enemy/Enemy_0", enemy);
        // The coin and shield pickups are registered under the enemy path; each is a
        // GP_ObjectManager with a collider.
        foreach (string item in new[] { "COIN", "SHIELD" })
        {
            var go = new GameObject(item);
            go.AddComponent<GP_ObjectManager>();
            go.AddComponent<BoxCollider>();
            Resources.Register("Prefab/Enemy/" + item, go);
        }

        Resources.Register("Prefab/Stage/GEAR_S_GLASS", Gear("GEAR_S_GLASS"));
        // Twelve identical stages of ten gears each. Gear k sits at local z 25k, so z runs from 0
        // to 225, every gear at height 4 and scaled 8 by 0.5 by 8.
        for (int s = 0; s < 12; s++)
        {
            var stage = new GameObject("STAGE_" + s);
            for (int k = 0; k < 10; k++)
            {
                GameObject gear = Gear("GEAR_" + k);
                gear.transform.SetParent(stage.transform, false);
                gear.transform.localPosition = new Vector3(0, 4, k * GearSpacing);
                gear.transform.localScale = new Vector3(8, 0.5f, 8);
                var maker = Make("MAKER", gear.transform).AddComponent<GP_ObjectMaker>();
                maker.transform.localScale = new Vector3(1, 1, 0);
                // Gear 0 of each stage makes nothing; the rest follow k % 4, so k 1 to 9 give
                // Gold, Item, Enemy, None, Gold, Item, Enemy, None, Gold.
                maker.makerType = k == 0 ? GP_ObjectMaker.ObjectType.None
                    : new[] { GP_ObjectMaker.ObjectType.None, GP_ObjectMaker.ObjectType.Gold, GP_ObjectMaker.ObjectType.Item, GP_ObjectMaker.ObjectType.Enemy }[k % 4];
            }
            Resources.Register("Prefab/Stage/STAGE_" + s, stage);
        }
    }

    /// <summary>A unit box gear with a thick landing box "gCollider" on its top.</summary>
    static GameObject Gear(string name)
    {
        var gear = new GameObject(name);
        gear.AddComponent<MeshCollider>();
        gear.AddComponent<MeshRenderer>();
        gear.AddComponent<Animator>();
        gear.AddComponent<VoxelBaseExplosion>();
        GameObject top = Make("gCollider", gear.transform);
        // Placed 1.5 up and 2 high, the collider spans local y 0.5 to 2.5, just above a unit box's
        // top. In a stage gear (y 4, y scale 0.5), that becomes world y 4.25 to 5.25.
        top.transform.localPosition = new Vector3(0, 1.5f, 0);
        top.AddComponent<BoxCollider>().size = new Vector3(1, 2, 1);
        return gear;
    }
}
