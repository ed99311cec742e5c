using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The engine stand-in's state is static, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test gets its own data folder and a fresh boot through the host.</summary>
public abstract class GameTest : IDisposable
{
    protected readonly string dataPath = Directory.CreateTempSubdirectory("gearjump").FullName;

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", dataPath);
        Environment.SetEnvironmentVariable("GPGS_ACCOUNT", "tester");
        Engine.errors.Clear();
    }

    public void Dispose()
    {
        Directory.Delete(dataPath, true);
        Assert.Empty(Engine.errors);
    }

    protected string Cloud(string file) { return Path.Combine(dataPath, "cloud", file); }
    protected PlayerInfo CloudRecord { get { return JsonUtility.FromJson<PlayerInfo>(File.ReadAllText(Cloud("tester_savedData"))); } }

    protected static string Do(params string[] commands) { return string.Concat(commands.Select(Host.Command)); }
    protected static PlayerInfo Record { get { return GP_MainManager.Instance.myData; } }
    protected static string Scene { get { return SceneManager.GetActiveScene().name; } }
    protected static GameObject Find(string name) { return GameObject.Find(name); }
    protected static string TextOf(string name) { return Find(name).GetComponent<Text>().text; }
    protected static bool Playing(string sound) { return Find(sound).GetComponent<AudioSource>().isPlaying; }

    protected void Save(PlayerInfo record)
    {
        Directory.CreateDirectory(Path.Combine(dataPath, "cloud"));
        File.WriteAllText(Cloud("tester_savedData"), JsonUtility.ToJson(record));
    }

    /// <summary>Boots, signs in and waits for the lobby; a record given is the saved game.</summary>
    protected GP_LobbyManager Lobby(PlayerInfo record = null)
    {
        if (record != null)
            Save(record);
        Host.Boot();
        Do("click StartGame", "wait 2");
        return UnityEngine.Object.FindObjectOfType<GP_LobbyManager>();
    }

    /// <summary>From the lobby into a game, past how-to-play, the player standing on the first gear.</summary>
    protected GP_GameManager Game(PlayerInfo record = null)
    {
        Lobby(record);
        Do("click lobbyButtonListener_PlayStart", "wait 2", "click pauseGame false", "wait 0.5");
        return UnityEngine.Object.FindObjectOfType<GP_GameManager>();
    }

    /// <summary>A drag of that many pixels and the flight after it; 650 lands on the next gear.</summary>
    protected static void Jump(int pixels = 650, float seconds = 2.5f)
    {
        Do("press 540 1500", "wait 0.3", "release 540 " + (1500 - pixels), "wait " + seconds);
    }
}
