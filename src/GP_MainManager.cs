/*
 * Keeps one manager alive across scenes that holds the player's data, saves and loads it through
 * Google Play Games saved games with a local JSON file as fallback, and changes scenes behind a
 * loading screen. Each change to the data follows the same order: copy myData into myDataSnapshot,
 * change myData, then call savePlayerData. Every save or load path ends in postNetworkProcess. On
 * success it leaves login for the start scene or refreshes the lobby. On failure it restores the
 * snapshot. In every case it hides the BLOCKER image.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine.SocialPlatforms;
using UnityEngine.Advertisements;

public class GP_MainManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first manager whose Start runs, so Instance returns null before then; later
    /// copies are destroyed in Start.
    /// </summary>
    protected static GP_MainManager instance = null;
    static PlayGamesClientConfiguration _GPGConfig;

    public Image loadingBackground, loadingBackgroundLight, loadingProgress, BLOCKER;
    string saveDataPath;
    public UnityAdsHelper UNITY_ADS_MANAGER;


   public static GP_MainManager Instance
    {
        get
        {
            return instance;
        }
    }


    public PlayerInfo myData;
    /// <summary>
    /// Holds myData as it was before the current change; postNetworkProcess copies it back into
    /// myData when a save fails.
    /// </summary>
    public PlayerInfo myDataSnapshot;

    public bool data_saveStatus;
    public bool data_loadStatus;
    public RectTransform systemTextRoot;

    public enum State
    {
        login,
        idle
    }
    /// <summary>
    /// Starts as login, the enum's first value; the first successful save or load moves it to idle,
    /// after which successes refresh the lobby instead of changing scene.
    /// </summary>
    public State mainState;

    public readonly int MAX_CHAR = 8;
    public readonly int MAX_WEAPON = 6;
    public readonly int MAX_EFFECT = 9;


    /// <summary>
    /// Reports only the platform's current sign-in state; both cloud methods check it before every
    /// request.
    /// </summary>
    public static bool CheckLogin ()
    {
        return Social.localUser.authenticated;
    }

    /// <summary>
    /// The Play Games client is configured with saved games, initialized and activated before the
    /// login scene loads, because every saved-game call below goes through
    /// PlayGamesPlatform.Instance.
    /// </summary>
    void Start()
    {
        saveDataPath = Application.persistentDataPath + "/Saves/data.json";
        DontDestroyOnLoad(this);
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(this);
            return;
        }

        _GPGConfig = new PlayGamesClientConfiguration.Builder()
            .EnableSavedGames()
            .Build();

        PlayGamesPlatform.InitializeInstance(_GPGConfig);
        PlayGamesPlatform.DebugLogEnabled = true;
        PlayGamesPlatform.Activate();
        changeScene("S01_LoginScene");
    }

    public void setPlayerInfo(PlayerInfo _data)
    {
        myData = _data;

    }

    public void loadPlayerData()
    {
        GPGS_loadFromCloud();
    }

    /// <summary>
    /// Reads the JSON file written by OTHER_saveToLocal and reports the parsed data as a successful
    /// load.
    /// </summary>
    public void OTHER_loadFromLocal()
    {
        FileInfo fileinfo = new FileInfo(saveDataPath);
        if(fileinfo.Exists)
        {
            Debug.Log("FIND SAVED DATA");
            string file_read_txt = File.ReadAllText(saveDataPath);
            Debug.Log(">>> " + file_read_txt);
            PlayerInfo _info = JsonUtility.FromJson<PlayerInfo>(file_read_txt);
            setPlayerInfo(_info);
            postNetworkProcess(true);
        }
        else
        {
            Debug.Log("CANNOT FIND SAVED DATA, Initializing...");
            // A missing file ends login with fresh default data through the save's own report.
            initPlayerInfo();
        }
    }

    public void savePlayerData()
    {
        GPGS_saveToCloud();
    }

    /// <summary>
    /// Writes myData as indented JSON after making sure the Saves folder exists, then reports
    /// success.
    /// </summary>
    public void OTHER_saveToLocal()
    {
        if (Directory.Exists(saveDataPath) == true)
        {
            Debug.Log("ALREADY EXIST"); // 폴더 또는 파일이 이미 존재하면

        }
        else
        {
            Directory.CreateDirectory(Path.GetDirectoryName(saveDataPath));
        }
        string SaveData = JsonUtility.ToJson(myData, true);
        File.WriteAllText(saveDataPath, SaveData);
        postNetworkProcess(true);
    }


    public void GPGS_saveToCloud()
    {
        // Not being signed in counts as a failed save, so the pending change is rolled back from
        // the snapshot.
        if (!CheckLogin())
        {
            Debug.Log("GPGS_saveToCloud, 로그인 중 아님");
            postNetworkProcess(false);
        }
        else
        {
            // One slot per account: the slot name is the signed-in user's id with a fixed suffix.
            GPGS_OpenSavedGame(Social.localUser.id + "_savedData", true);

        }
    }

    public void GPGS_loadFromCloud()
    {
        // Not being signed in counts as a failed load; while mainState is still login this only
        // restores the snapshot and hides the blocker.
        if (!CheckLogin())
        {
            Debug.Log("GPGS_loadFromCloud, 로그인 중 아님");
            postNetworkProcess(false);
        }
        else
        {
            GPGS_OpenSavedGame(Social.localUser.id + "_savedData", false);
        }
    }

    /// <summary>
    /// Both directions open the same slot from cache or network; bSave only chooses which callback
    /// receives the opened metadata.
    /// </summary>
    void GPGS_OpenSavedGame(string filename, bool bSave)
    {
        ISavedGameClient _client = PlayGamesPlatform.Instance.SavedGame;

        if(bSave)
        {
            // On a conflict the copy with the longest playtime wins, and the playtime written is
            // the UTC clock time at save, so the newer save counts as the longer one.
            _client.OpenWithAutomaticConflictResolution(filename, DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseLongestPlaytime, GPGS_OnSavedGameOpenedToSave);
        }
        else
        {
            _client.OpenWithAutomaticConflictResolution(filename, DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseLongestPlaytime, GPGS_OnSavedGameOpenedToRead);
        }
    }
    /// <summary>
    /// A successful open is followed by a commit of myData as compact JSON.
    /// </summary>
    public void GPGS_OnSavedGameOpenedToSave(SavedGameRequestStatus status, ISavedGameMetadata game)
    {
        if (status == SavedGameRequestStatus.Success)
        {
            GPGS_SaveGame(game, JsonUtility.ToJson(myData), new System.TimeSpan(System.DateTime.UtcNow.Ticks));
        }
        else
        {
            Debug.Log("OnSavedGameOpenedToSave, 파일 오픈 실패");
            // The data is written locally instead, and the local write reports the result.
            OTHER_saveToLocal();

        }

    }

    /// <summary>
    /// Commits the bytes with metadata holding the given played time and the local clock time in
    /// the description; the result arrives in GPGS_OnSavedGameWritten.
    /// </summary>
    void GPGS_SaveGame(ISavedGameMetadata game, string savedData, System.TimeSpan totalPlaytime)
    {
        ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
        SavedGameMetadataUpdate.Builder builder = new SavedGameMetadataUpdate.Builder();

        builder = builder
            .WithUpdatedPlayedTime(totalPlaytime)
            .WithUpdatedDescription("Saved game at " + System.DateTime.Now);

        SavedGameMetadataUpdate updatedMetadata = builder.Build();
        byte[] bytes = System.Text.Encoding.UTF8.GetBytes(savedData);
        Debug.Log(">>>> SAVING" + savedData);
        savedGameClient.CommitUpdate(game, updatedMetadata, bytes, GPGS_OnSavedGameWritten);

    }

    /// <summary>
    /// A failed commit falls back to the local file, so the request still ends in success once that
    /// write finishes.
    /// </summary>
    void GPGS_OnSavedGameWritten(SavedGameRequestStatus status, ISavedGameMetadata game)
    {
        if (status == SavedGameRequestStatus.Success)
        {
            Debug.Log("OnSavedGameWritten, 데이터 저장 완료");
            postNetworkProcess(true);

        }
        else
        {
            Debug.Log("OnSavedGameWritten, 데이터 저장 실패, To Local");
            OTHER_saveToLocal();

        }
    }

    /// <summary>
    /// A failed open is not treated as a failed load: it falls back to the local file.
    /// </summary>
    void GPGS_OnSavedGameOpenedToRead(SavedGameRequestStatus status, ISavedGameMetadata game)
    {
        if (status == SavedGameRequestStatus.Success)
        {
            GPGS_LoadGameData(game);
        }
        else
        {
            Debug.Log("CANNOT FIND SAVED DATA, Go Local Data (1)");
            OTHER_loadFromLocal();

        }
    }

    void GPGS_LoadGameData(ISavedGameMetadata game)
    {
        ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
        savedGameClient.ReadBinaryData(game, GPGS_OnSavedGameDataRead);
    }

    void GPGS_OnSavedGameDataRead(SavedGameRequestStatus status, byte[] data)
    {
        if (status == SavedGameRequestStatus.Success)
        {
            Debug.Log("FIND SAVED DATA");
            string file_read_txt = System.Text.Encoding.UTF8.GetString(data);
            Debug.Log(">>>> READING 1: " + file_read_txt);

            // Text shorter than five characters is taken as no save yet: default data is created
            // and saved, and that save ends the request.
            if(file_read_txt.Length < 5)
            {
                initPlayerInfo();
            }
            else
            {
                myData = JsonUtility.FromJson<PlayerInfo>(file_read_txt);
                Debug.Log(">>>> READING 2 : " + myData.gold);
                postNetworkProcess(true);
            }
          
        }
        else
        {
            Debug.Log("CANNOT FIND SAVED DATA, Go Local Data (2)");
            OTHER_loadFromLocal();

        }
    }

    /// <summary>
    /// Creates default data and saves it; the result of that save ends whichever request called
    /// this.
    /// </summary>
    public void initPlayerInfo()
    {
        this.myData = new PlayerInfo();
        myDataSnapshot = myData;
        savePlayerData();
    }

    public void changeScene( string _SceneName)
    {
        StartCoroutine(coChangeScene(_SceneName));
    }

    /// <summary>
    /// Fades the loading screen in over half a second and loads the scene asynchronously while the
    /// bar fill and the light's alpha follow progress from 0 to 1. It then fades both images out
    /// over half a second and hides the screen.
    /// </summary>
    public IEnumerator coChangeScene(string SceneName)
    {
        loadingBackground.gameObject.SetActive(true);
        iTween.ColorTo(loadingBackground.gameObject, Color.white, 0.5f);
        yield return new WaitForSeconds(0.5f);
        AsyncOperation sceneAsyncInfo = SceneManager.LoadSceneAsync(SceneName);
        // Yields one frame per pass until the load reports full progress.
        while (sceneAsyncInfo.progress < 1)
        {
            loadingProgress.fillAmount = sceneAsyncInfo.progress;
            loadingBackgroundLight.color = new Color(1, 1, 1, sceneAsyncInfo.progress);
            yield return true;
        }
        iTween.ColorTo(loadingBackgroundLight.gameObject, new Color(1, 1, 1, 0), 0.5f);
        iTween.ColorTo(loadingBackground.gameObject, new Color(1, 1, 1, 0), 0.5f);
        yield return new WaitForSeconds(0.5f);
        loadingProgress.fillAmount = 0f;
        loadingBackground.gameObject.SetActive(false);
        // Only the game scene gets a follow-up: enableHowToPlay on its GP_GameManager is called
        // after the fade ends.
        switch (SceneName)
        {
            case "S20_GameScene":
                FindObjectOfType<GP_GameManager>().enableHowToPlay();
                break;
            default:
                break;

        }
    }


    public void updateHighScore(long score)
    {
        string boardID = "LEADERBOARD_ID_PLACEHOLDER";
        // The score is sent whether or not it beats the stored best.
        Social.ReportScore(score, boardID, (bool success) =>
        {
            if (success)
                Debug.Log("스코어 정상 등록 완료");
            else
                Debug.Log("스코어 등록 실패");
        });
        // The snapshot is a copy, so a rollback after a failed save undoes the changes below.
        myDataSnapshot = JsonUtility.FromJson<PlayerInfo>(JsonUtility.ToJson(myData));
        // Example: a stored 120 and a score of 150 give highScore 150; a score of 90 leaves 120,
        // yet the save below still runs.
        if (myData.highScore < (int)score)
        {
            myData.highScore = (int)score;
        }
        savePlayerData();

    }

    public void showLeaderBoard()
    {
        string boardID = "LEADERBOARD_ID_PLACEHOLDER";
        PlayGamesPlatform.Instance.ShowLeaderboardUI(boardID);
    }

    public void setLoadingState(bool state)
    {
        BLOCKER.gameObject.SetActive(state);
    }

    /// <summary>
    /// Central end point of every save and load request; which success branch runs depends on
    /// mainState.
    /// </summary>
    public void postNetworkProcess(bool _success)
    {
        if (_success)
        {

            switch (mainState)
            {
                // First success after start: the data is ready, so the start scene is loaded and
                // later successes take the idle path.
                case State.login:
                    changeScene("S10_StartScene");
                    setLoadingState(false);
                    mainState = State.idle;
                    break;
                case State.idle:

                    playerUpdateCallback();
                    break;

                default:
                    break;
            }
        }
        else
        {
            Debug.Log("네트워크 오류, 다시 시도");
            // Copies the snapshot back, undoing the change made before the save, and leaves
            // mainState unchanged.
            myData = myDataSnapshot;
            setLoadingState(false);

        }
    }



    //코드 간소화를 위해 CallBack 함수는 이 부분에서 실행함.

    public void playerGoldUpdate(int goldAmount)
    {
        myDataSnapshot = JsonUtility.FromJson<PlayerInfo>(JsonUtility.ToJson(myData));
        // goldAmount is added as given, so gold falls only when it is negative.
        myData.gold = myData.gold + goldAmount;
        savePlayerData();
    }

    /// <summary>
    /// Records an owned character and the gold change in one save; Sort keeps charList in ascending
    /// order.
    /// </summary>
    public void playerBuyCharUpdate(int charIndex, int goldAmount)
    {
        myDataSnapshot = JsonUtility.FromJson<PlayerInfo>(JsonUtility.ToJson(myData));
        myData.charList.Add(charIndex);
        myData.charList.Sort();
        myData.gold = myData.gold + goldAmount;
        savePlayerData();

    }

    /// <summary>
    /// Same pattern as the character purchase, for weaponList.
    /// </summary>
    public void playerBuyWeaponUpdate(int weaponIndex, int goldAmount)
    {
        myDataSnapshot = JsonUtility.FromJson<PlayerInfo>(JsonUtility.ToJson(myData));
        myData.weaponList.Add(weaponIndex);
        myData.weaponList.Sort();
        myData.gold = myData.gold + goldAmount;
        savePlayerData();
    }

    /// <summary>
    /// Same pattern as the character purchase, for effectList.
    /// </summary>
    public void playerBuyEffectUpdate(int effectIndex, int goldAmount)
    {
        myDataSnapshot = JsonUtility.FromJson<PlayerInfo>(JsonUtility.ToJson(myData));
        myData.effectList.Add(effectIndex);
        myData.effectList.Sort();
        myData.gold = myData.gold + goldAmount;
        savePlayerData();
    }

    /// <summary>
    /// statIndex 1 to 5 raises jump, damage, gold pick, gold enemy or shield level by one; any
    /// other index changes only gold.
    /// </summary>
    public void playerUpgradeUpdate(int statIndex, int goldAmount)
    {
        // Shows the blocker; postNetworkProcess hides it when the save ends, on success or
        // failure.
        GP_MainManager.Instance.setLoadingState(true);

        myDataSnapshot = JsonUtility.FromJson<PlayerInfo>(JsonUtility.ToJson(myData));

        switch (statIndex)
        {
            case 1:
                myData.stat_jumpLv += 1;
                break;
            case 2:
                myData.stat_damageLv += 1;
                break;
            case 3:
                myData.stat_goldPickLv += 1;
                break;
            case 4:
                myData.stat_goldEnemyLv += 1;
                break;
            case 5:
                myData.stat_shieldLv += 1;
                break;
        }

        myData.gold = myData.gold + goldAmount;
        savePlayerData();
    }
    //각 씬에서 Callback해서 사용
    public void playerUpdateCallback()
    {
        // Only the start scene has a lobby to refresh; in any other scene this just hides the
        // blocker.
        if (SceneManager.GetActiveScene().name == "S10_StartScene")
        {
            FindObjectOfType<GP_LobbyManager>().lobbyDataUpdate();
        }
        setLoadingState(false);
    }

    public bool checkMoney(int money)
    {
        // True when gold is at least money; example gold 100 and money 100 gives 100 > 99, so it
        // passes.
        if (this.myData.gold > money - 1)
        {
            return true;
        }
        else
        {
            // Otherwise a short error text is shown under systemTextRoot.
            GameObject errorText = Instantiate(Resources.Load("Prefab/UI/ERRORTEXT") as GameObject, systemTextRoot);
            errorText.GetComponentInChildren<Text>().text = "YOU DON'T HAVE ENOUGH MONEY";
            iTween.ColorTo(errorText, Color.clear, 5f);
            // The text starts a five-second fade but is destroyed after one second.
            Destroy(errorText, 1f);
            return false;
        }
    }

    //SOUND 섹션.
    public void playSound(string sound)
    {

        // Looks the object up by name each call; when none exists nothing plays.
        if (GameObject.Find(sound) != null)
        {
            GameObject.Find(sound).GetComponent<AudioSource>().Play();
        }


    }

    public void stopSound(string sound)
    {
        // Same name lookup as playSound; a missing object is ignored.
        if (GameObject.Find(sound) != null)
        {
            GameObject.Find(sound).GetComponent<AudioSource>().Stop();
        }




    }

 
}
