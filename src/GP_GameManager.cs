/*
 * Runs one play session: it spawns the player prefab, adds stage chunks as the player advances,
 * turns a mouse drag into a jump, and resolves what each landing platform holds (enemy, coin or
 * shield). Update is a small state machine over ControlState: Idle waits for a press, Jump charges
 * and launches, and Attack fires at the enemy on each release. Shield count, gained coins,
 * moveDistance and isPlayerHasDied are shared by the landing, damage, respawn and results code.
 * playerFindEnemy reads the player's parent transform as the current platform, so the player must
 * already be parented there. Platforms and enemies are removed through voxel explosions, which
 * either destroy the object or reverse and restore it, depending on rebirth.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using VoxelImporter;
using UnityEngine.SceneManagement;

public class GP_GameManager : MonoBehaviour {
    GameObject mainCanvas;
    public GP_PlayerManager player;
    public bool playerIsJumping;
    public bool rebirth;

    /// <summary>
    /// Set only when a charged jump is released, then reset to zero once the impulse is applied.
    /// </summary>
    private float jumpPower;
    public GameObject jumpPowerSpherePrefab, jumpPowerSphere;
    public GameObject enemyObject;
    public GP_EnemyManager enemyMgr;

    public Vector2 startPos;
    public Light MainLight;

    public Text playerMeterText;

    [HideInInspector]
    public int playerGainedCoin;
    public Text playerGainedCoinText, playerGainedCoinText2;
    public Text playerBestScoreText, playerScoreText;

    public Text GearTimer;
    public Text ContinueTimer;

    public int mapIndex;
    public enum ControlState { Idle, Jump, Attack, Die }
    public ControlState playerState;
    IEnumerator GearTimerCoroutine;

    public GameObject gameoverPanel, resultPanel, pausePanel;
    public Button GoldButton_Retry, AdButton_Retry, AdButton_Reward;

    public GameObject howToPlay;

    GameObject coinObject, shieldObject;

    /// <summary>
    /// Kept so the continue buttons can stop this exact countdown instance.
    /// </summary>
    IEnumerator coContinueTimer;
    IEnumerator slowMotionCoroutine;
    /// <summary>
    /// isTimerRun is true only while coGearDestroyer loops. isPlayerHasDied is set on the first
    /// death and never cleared, which makes later respawns start higher and sends the next
    /// SetCountinueMode call straight to results.
    /// </summary>
    bool isTimerRun, isPlayerHasDied;

    /// <summary>
    /// Player z truncated to an int each frame in Update; used as the score and as the respawn z.
    /// </summary>
    public int moveDistance;

    // PlayerStat
    private int playerDamage = 5;
    /// <summary>
    /// Caps the drag-derived force. Start replaces it with 80 + jumpLv * 10, so jump level 2 gives
    /// 100.
    /// </summary>
    private float MAX_POWER = 80f;
    /// <summary>
    /// Seconds the player may stand on a platform; mapInit shortens it as chunks are added.
    /// </summary>
    float gearTime = 5.1f;
    [HideInInspector]
    public int bgmIndex;
    public float lifeTime = 1f;
    public bool realTimeBake = true;
    /// <summary>
    /// Two shield icons; the first N are shown for N shields.
    /// </summary>
    public GameObject[] shieldUI = new GameObject[2];
    /// <summary>
    /// Read as six pairs: mapInit picks index mapIndex % 6 * 2 plus 0 or 1, so entries 0..11 are
    /// all reachable.
    /// </summary>
    public GameObject[] StageList = new GameObject[12];
    private int playerShieldAmount = 0;
    private bool playerCanDoubleShield = false;

    private bool isPaused = false;

    /// <summary>
    /// Works in two phases. The first call shows the game-over panel, starts the 5-second countdown
    /// and enables the continue buttons. A later call, from the countdown ending, closeContinue or
    /// the recursion below, shows results, saves the score and pays out coins.
    /// </summary>
    public void SetCountinueMode()
    {
        if (isPlayerHasDied)
        {
            gameoverPanel.SetActive(false);
            resultPanel.SetActive(true);

            playerGainedCoinText2.text = playerGainedCoinText.text;

            playerScoreText.text = "YOUR SCORE : " + moveDistance + " m";

            // Both branches pass moveDistance to updateHighScore; only the label differs. With a
            // high score of 300 and moveDistance 350, the label reads NEW RECORD!.
            if (GP_MainManager.Instance.myData.highScore < moveDistance)
            {
                playerBestScoreText.text = "NEW RECORD!";
                GP_MainManager.Instance.updateHighScore(moveDistance);
            }
            else
            {
                playerBestScoreText.text = "BEST : " + GP_MainManager.Instance.myData.highScore + " m";
                GP_MainManager.Instance.updateHighScore(moveDistance);
            }

            if (GP_MainManager.Instance.UNITY_ADS_MANAGER.CheckUnityAdsReady())
            {
                AdButton_Reward.interactable = true;
            }
            else
            {
                AdButton_Reward.interactable = false;
            }

            // Coins collected during the run reach the saved gold total only here, on the results
            // screen.
            GP_MainManager.Instance.playerGoldUpdate(playerGainedCoin);
        }
        else
        {
            isPlayerHasDied = true;
            gameoverPanel.SetActive(true);

            coContinueTimer = coContinue();
            StartCoroutine(coContinueTimer);

            // Gold retry needs more than 20 coins, matching the 20 deducted in reStartByGold. With
            // exactly 20 coins the button stays disabled.
            if (playerGainedCoin > 20)
            {
                GoldButton_Retry.interactable = true;
                if (GP_MainManager.Instance.UNITY_ADS_MANAGER.CheckUnitySkipAdsReady())
                {
                    AdButton_Retry.interactable = true;
                }
                else
                {
                    AdButton_Retry.interactable = false;
                }
            }
            else
            {
                GoldButton_Retry.interactable = false;
                if (GP_MainManager.Instance.UNITY_ADS_MANAGER.CheckUnitySkipAdsReady())
                {
                    AdButton_Retry.interactable = true;
                }
                else
                {
                    AdButton_Retry.interactable = false;
                    // Neither continue option is available, so the countdown stops and the call
                    // recurses at once. The flag is now set, so it goes straight to results.
                    StopCoroutine(coContinueTimer);
                    SetCountinueMode();
                }
            }
        }
    }

    /// <summary>
    /// Five one-second steps, then a SetCountinueMode call; because the flag is already set, that
    /// call shows results. WaitForSeconds counts scaled time, so a timeScale of 0 also freezes this
    /// countdown.
    /// </summary>
    IEnumerator coContinue()
    {
        ContinueTimer.text = "5";
        yield return new WaitForSeconds(1);
        ContinueTimer.text = "4";
        yield return new WaitForSeconds(1);
        ContinueTimer.text = "3";
        yield return new WaitForSeconds(1);
        ContinueTimer.text = "2";
        yield return new WaitForSeconds(1);
        ContinueTimer.text = "1";
        yield return new WaitForSeconds(1);
        SetCountinueMode();
    }

    /// <summary>
    /// Halves game speed while the player starts charging a jump. The wait is in scaled seconds, so
    /// at timeScale 0.5 the default 0.5 s lasts about 1 real second, and shield levels 3–4 (1 s)
    /// last about 2 real seconds.
    /// </summary>
    IEnumerator coSlowMotion()
    {
        float slowmotionTime = 0f;
        Time.timeScale = 0.5f;
        switch (GP_MainManager.Instance.myData.stat_shieldLv)
        {
            case 1:
                slowmotionTime = 0.75f;
                break;
            case 2:
                slowmotionTime = 0.75f;
                break;
            case 3:
                slowmotionTime = 1f;
                break;
            case 4:
                slowmotionTime = 1f;
                break;
            default:
                slowmotionTime = 0.5f;
                break;
        }
        yield return new WaitForSeconds(slowmotionTime);
        // Restores normal speed if the press is still held. Releasing the press in Update does the
        // same and stops this coroutine.
        Time.timeScale = 1f;
    }

    public void rewardByAds()
    {
        GP_MainManager.Instance.UNITY_ADS_MANAGER.ShowRewardedAd();
    }

    /// <summary>
    /// Stops the continue countdown so it can't end the run while the ad is showing.
    /// </summary>
    public void reStartByAds()
    {
        StopCoroutine(coContinueTimer);
        GP_MainManager.Instance.UNITY_ADS_MANAGER.ShowRewardedSkipAd();
    }
    public void reStartByGold()
    {
        StopCoroutine(coContinueTimer);
        // Deducts the 20 gold from the saved total before respawning.
        GP_MainManager.Instance.playerGoldUpdate(-20);
        reStart();
    }

    /// <summary>
    /// Declines the continue; the flag is already set, so SetCountinueMode goes directly to
    /// results.
    /// </summary>
    public void closeContinue()
    {
        StopCoroutine(coContinueTimer);
        SetCountinueMode();
    }

    /// <summary>
    /// Respawns at the current moveDistance. isPlayerHasDied stays true, so the new player spawns
    /// at y 12, and the next SetCountinueMode call skips the continue panel. That allows only one
    /// continue per run.
    /// </summary>
    public void reStart()
    {
        GearTimer.text = string.Empty;
        playerState = ControlState.Idle;
        gameoverPanel.SetActive(false);

        // 재부활 보정 처리        
        GameObject gearObject = Instantiate(Resources.Load("Prefab/Stage/GEAR_S_GLASS") as GameObject);
        gearObject.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        gearObject.transform.position = new Vector3(0, 4.75f, moveDistance);

        playerInit(moveDistance);
        // Clears the red tint in case the death happened during an enemy fight.
        MainLight.color = Color.white;
    }

    // Use this for initialization
    void Start()
    {
        // Shield level 2 or more starts the run with one shield; level 4 or more also allows a
        // second one. For example, level 4 gives one shield and a cap of two.
        if (GP_MainManager.Instance.myData.stat_shieldLv > 1)
        {
            playerShieldAmount = 1;
            shieldUI[0].SetActive(true);
            if (GP_MainManager.Instance.myData.stat_shieldLv > 3)
            {
                playerCanDoubleShield = true;
            }
        }

        // Damage per shot is damageLv + 5, so level 0 deals 5.
        playerDamage = GP_MainManager.Instance.myData.stat_damageLv + 5;

        mainCanvas = GameObject.Find("Main UI Canvas");
        MAX_POWER = 80f + GP_MainManager.Instance.myData.stat_jumpLv * 10;

        // The player must exist first, because mapInit reads the player's z position.
        playerInit(moveDistance);
        mapInit();
    }

    /// <summary>
    /// Freezes time behind the tutorial; pauseGame(false) hides it again and resumes.
    /// </summary>
    public void enableHowToPlay()
    {
        howToPlay.SetActive(true);
        Time.timeScale = 0;
        isPaused = true;
    }
    /// <summary>
    /// Replaces any running countdown, so each call restarts the full gearTime.
    /// </summary>
    public void StartGearTimer()
    {
        if (isTimerRun)
            StopCoroutine(GearTimerCoroutine);
        GearTimerCoroutine = coGearDestroyer();
        StartCoroutine(GearTimerCoroutine);
    }

    /// <summary>
    /// Adds at most one chunk per call, while mapIndex &lt; z / 100 + 1. At z 0, chunk 0 is placed
    /// at z 0. Chunk 1, at z 250, needs z above 0, and chunk 2 needs z above 100.
    /// </summary>
    public void mapInit()
    {
        if (mapIndex < player.transform.position.z / 100f + 1)
        {
            // 조각 타입 이원화
            GameObject stage = Instantiate(StageList[(mapIndex % 6 * 2) + UnityEngine.Random.Range(0, 2)]);
            stage.transform.localScale = Vector3.one;
            stage.transform.position = new Vector3(0, 0, mapIndex * 250);
            // Only the first chunk has all of its mesh renderers switched on here.
            if (mapIndex == 0)
            {
                foreach (MeshRenderer renderer in stage.GetComponentsInChildren<MeshRenderer>())
                {
                    renderer.enabled = true;
                }
            }
            mapIndex++;

            // Uses mapIndex after the increment: 1 gives speed 1 and gearTime 5.1; 10 gives about
            // 1.259, so platform animators run faster and gearTime drops to about 4.05 s.
            float SpeedPower = Mathf.Pow(mapIndex, 0.1f);
            Animator[] animatorList = stage.GetComponentsInChildren<Animator>();
            foreach (Animator animator in animatorList)
            {
                animator.SetFloat("totalSpeed", SpeedPower);
            }
            gearTime = 5.1f / SpeedPower;
        }
    }

    /// <summary>
    /// Builds a fresh player each time it is called, including respawns. playerIsJumping starts
    /// true, so Update won't accept a charge until it is set false again.
    /// </summary>
    public void playerInit(int zScore)
    {
        // Integer Range excludes the upper bound, so this picks BGM_1 to BGM_3.
        bgmIndex = UnityEngine.Random.Range(1, 4);
        GP_MainManager.Instance.playSound("BGM_" + bgmIndex);

        if (enemyMgr != null)
        {
            enemyMgr.enBarDisable();
            enemyObject = null;
            enemyMgr = null;
        }
        GameObject playerObject = Instantiate(Resources.Load("Prefab/Player/Player_" + GP_MainManager.Instance.myData.charIndex) as GameObject);
        player = playerObject.GetComponent<GP_PlayerManager>();
        player.gm = this;
        playerObject.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
        if (isPlayerHasDied)
        {
            playerObject.transform.position = new Vector3(0, 12f, zScore);
        }
        else
        {
            playerObject.transform.position = new Vector3(0, 6f, zScore);
        }

        playerIsJumping = true;
        player.playerTrailMaker();

        // The sphere sits 5 units above the player as a child; its x and z scale show the current
        // charge.
        jumpPowerSphere = Instantiate(jumpPowerSpherePrefab);
        jumpPowerSphere.transform.parent = player.transform;
        jumpPowerSphere.transform.localPosition = new Vector3(0, 5, 0);
        jumpPowerSphere.transform.localScale = Vector3.one;
        player.shieldMaker(playerShieldAmount);
    }

    /// <summary>
    /// Treats the player's parent as the landed platform and scans its children by name. The last
    /// matching child of each kind wins. Priority is enemy, then coin, then shield; otherwise the
    /// player returns to Idle.
    /// </summary>
    public void playerFindEnemy()
    {
        Transform playerParent = player.transform.parent;
        iTween.MoveTo(Camera.main.gameObject, new Vector3(0, 40, playerParent.position.z - 30f), 1f);
        for (int i = 0; i < playerParent.childCount; i++)
        {
            if (playerParent.GetChild(i).name.Contains("ENEMY"))
            {
                enemyObject = playerParent.GetChild(i).gameObject;
            }
            else if (playerParent.GetChild(i).name.Contains("COIN"))
            {
                coinObject = playerParent.GetChild(i).gameObject;
            }
            else if (playerParent.GetChild(i).name.Contains("SHIELD"))
            {
                shieldObject = playerParent.GetChild(i).gameObject;
            }
        }

        if (enemyObject != null)
        {
            playerState = ControlState.Attack;
            // Red light marks the fight; destroyEnemy sets it back to white.
            setLightColor(new Color32(255, 150, 150, 150));
            enemyMgr = enemyObject.GetComponent<GP_EnemyManager>();
            enemyMgr.player = player;
            enemyMgr.trackPlayerStart();
        }
        else if (coinObject != null)
        {
            coinObject.GetComponent<GP_ObjectManager>().getCoin();
            // Cleared so a later scan doesn't pick up the same coin again.
            coinObject = null;
            updateStageCoin();
            playerState = ControlState.Idle;
        }
        else if (shieldObject != null)
        {
            shieldObject.GetComponent<GP_ObjectManager>().getShield();
            shieldObject = null;
            addStageShield();
            playerState = ControlState.Idle;
        }
        else
        {
            playerState = ControlState.Idle;
        }
    }

    /// <summary>
    /// Enforces the shield cap: 1 normally, 2 with double shield. Only below the cap is the count
    /// raised; otherwise the player sees MAX SHIELD.
    /// </summary>
    public void addStageShield()
    {
        bool updateCon = false;
        if (playerCanDoubleShield)
        {
            if (playerShieldAmount < 2)
            {
                updateCon = true;
            }
        }
        else
        {
            if (playerShieldAmount < 1)
            {
                updateCon = true;
            }
        }

        if (updateCon)
        {
            Debug.Log("GET SHIELD UPDATE ROUTINE");
            GameObject infoText = Instantiate(Resources.Load("Prefab/UI/SHIELD_TEXT") as GameObject, mainCanvas.transform);
            infoText.GetComponent<Text>().text = "+ 1 SHIELD";
            infoText.transform.position = Camera.main.WorldToScreenPoint(player.transform.position);
            iTween.ColorTo(infoText, Color.clear, 1f);
            Destroy(infoText, 1f);

            updateShieldState(true);
        }
        else
        {
            GameObject infoText = Instantiate(Resources.Load("Prefab/UI/SHIELD_TEXT") as GameObject, mainCanvas.transform);
            infoText.GetComponent<Text>().text = "MAX SHIELD";
            infoText.transform.position = Camera.main.WorldToScreenPoint(player.transform.position);
            iTween.ColorTo(infoText, Color.clear, 1f);
            Destroy(infoText, 1f);
        }
    }

    /// <summary>
    /// True == Up, False == Damage
    /// </summary>
    public bool updateShieldState(bool direction)
    {
        // Returns true when the count changed. It returns false at two shields, or when damage
        // arrives with no shield left, which kills the player. Icons are redrawn by hiding both
        // and showing the first N.
        if (direction)
        {
            GP_MainManager.Instance.playSound("SOUND_SHIELD");
            // Hard limit of two regardless of upgrades; addStageShield applies the lower cap
            // before calling this.
            if (playerShieldAmount < 2)
            {
                playerShieldAmount++;
                shieldUI[0].SetActive(false);
                shieldUI[1].SetActive(false);
                for (int i = 0; i < playerShieldAmount; i++)
                {
                    shieldUI[i].SetActive(true);
                }
                player.shieldMaker(playerShieldAmount);
                return true;
            }
            else
            {
                player.shieldMaker(playerShieldAmount);
                return false;
            }
        }
        else
        {
            if (playerShieldAmount > 0)
            {
                GP_MainManager.Instance.playSound("SOUND_DEF_BROKEN");
                playerShieldAmount--;
                shieldUI[0].SetActive(false);
                shieldUI[1].SetActive(false);
                for (int i = 0; i < playerShieldAmount; i++)
                {
                    shieldUI[i].SetActive(true);
                }
                player.shieldMaker(playerShieldAmount);
                return true;
            }
            else
            {
                // No shield is left to absorb the hit, so the damage kills the player.
                GP_MainManager.Instance.playSound("SOUND_DEAD");
                player.setPlayerDie();
                player.shieldMaker(playerShieldAmount);
                return false;
            }
        }
    }

    /// <summary>
    /// Coins per pickup are goldPickLv plus a roll of 1–5; the integer Range excludes 6. Level 3
    /// with a roll of 5 gives 8.
    /// </summary>
    public void updateStageCoin()
    {
        Debug.Log("GET COIN UPDATE ROUTINE");
        // Level 0 to 5
        int goldLevel = GP_MainManager.Instance.myData.stat_goldPickLv;
        // 1 to 5
        int randomCoin = UnityEngine.Random.Range(1, 6);
        int resultCoin = goldLevel + randomCoin;

        GameObject infoText = Instantiate(Resources.Load("Prefab/UI/COIN_TEXT") as GameObject, mainCanvas.transform);
        infoText.GetComponent<Text>().text = "+" + resultCoin + " COIN";
        infoText.transform.position = Camera.main.WorldToScreenPoint(player.transform.position);
        iTween.ColorTo(infoText, Color.clear, 1f);
        Destroy(infoText, 1f);

        GP_MainManager.Instance.playSound("SOUND_COIN");
        // Tweens the counter over 0.5 s and calls updateCoinText by name on each step;
        // playerGainedCoin reaches the final value only when the tween ends.
        iTween.ValueTo(gameObject, iTween.Hash("from", playerGainedCoin, "to", playerGainedCoin + resultCoin, "time", 0.5f, "onupdate", "updateCoinText"));
    }

    // TRUE = JUMP STATE, FASLE = ATTACK STATE
    public void updateEnemyCoin(bool isJump)
    {
        // Reward is 2 + goldEnemyLv / 2 with integer division, so level 3 gives 3 coins.
        int resultCoin = 1 + (1 + GP_MainManager.Instance.myData.stat_goldEnemyLv / 2);

        float percent;
        if (!isJump)
        {
            // A kill by attack drops coins with chance 10 + 5 × level percent; level 3 gives 25%.
            // Jump mode uses 100, and since Range(0, 100) yields 0–99, it always pays.
            percent = 10 + (GP_MainManager.Instance.myData.stat_goldEnemyLv * 5);
        }
        else
        {
            percent = 100;
        }

        int result = 0;

        if (UnityEngine.Random.Range(0, 100) < percent)
        {
            result = resultCoin;
        }

        if (result > 0)
        {
            GameObject infoText = Instantiate(Resources.Load("Prefab/UI/COIN_TEXT") as GameObject, mainCanvas.transform);
            infoText.GetComponent<Text>().text = "+" + result + " COIN";
            infoText.transform.position = Camera.main.WorldToScreenPoint(player.transform.position);
            iTween.ColorTo(infoText, Color.clear, 1f);
            Destroy(infoText, 1f);

            GP_MainManager.Instance.playSound("SOUND_COIN");
            iTween.ValueTo(gameObject, iTween.Hash("from", playerGainedCoin, "to", playerGainedCoin + result, "time", 0.5f, "onupdate", "updateCoinText"));
        }
    }

    /// <summary>
    /// Receives the tweened value from iTween's onupdate and shows it.
    /// </summary>
    public void updateCoinText(int coinValue)
    {
        playerGainedCoin = coinValue;
        playerGainedCoinText.text = playerGainedCoin.ToString();
    }

    /// <summary>
    /// Counts up in 0.1 s steps while nowTime &lt; gearTime − 0.1, showing the time left. With
    /// gearTime 5.1 that is about 50 ticks, displayed from 5.0 down to near 0.1. When time runs
    /// out, the platform explodes and the player dies.
    /// </summary>
    IEnumerator coGearDestroyer()
    {
        isTimerRun = true;
        float nowTime = 0;
        while (nowTime < gearTime - 0.1)
        {
            nowTime += 0.1f;
            GearTimer.text = (gearTime - nowTime).ToString("0.0");
            yield return new WaitForSeconds(0.1f);
        }
        isTimerRun = false;
        objectExplodeGround(player.transform.parent);
        // Detaches the player so it isn't destroyed with the platform when the explosion finishes.
        player.transform.parent = null;
        // An enemy on the platform stops charging, so its next shot can't kill the player again.
        if (enemyMgr != null)
            enemyMgr.StopAllCoroutines();
        player.setPlayerDie();
    }

    /// <summary>
    /// Rolls the attack-kill coin drop, then detaches the enemy before its explosion. enemyObject
    /// is cleared before the rescan, so playerFindEnemy can move on to a coin, a shield or Idle.
    /// </summary>
    public void destroyEnemy()
    {
        updateEnemyCoin(false);
        enemyObject.transform.parent = null;
        skinnedObjectExplodeGround(enemyObject.transform);
        enemyObject = null;
        setLightColor(Color.white);
        playerFindEnemy();
    }
    // Update is called once per frame
    void Update()
    {
        // Game input is ignored while the pointer is over UI or the game is paused.
        if (!EventSystem.current.IsPointerOverGameObject() && !isPaused)
        {
            switch (playerState)
            {
                case ControlState.Attack:

                    // Each release fires one shot. The player turns toward the enemy while keeping
                    // its own height, so it only rotates horizontally.
                    if (Input.GetMouseButtonUp(0))
                    {
                        Vector3 targetPostition = new Vector3(enemyObject.transform.position.x,
                                                   this.player.transform.position.y,
                                                   enemyObject.transform.position.z);
                        this.player.transform.LookAt(targetPostition);

                        GameObject attackObject = Instantiate(Resources.Load("Prefab/FX/GP_FX_PLAYER_SHOT_" + GP_MainManager.Instance.myData.weaponIndex) as GameObject);
                        attackObject.transform.position = new Vector3(enemyObject.transform.position.x, enemyObject.transform.position.y + 3, enemyObject.transform.position.z);
                        // The effect is removed once its particle system's duration has elapsed.
                        Destroy(attackObject, attackObject.GetComponent<ParticleSystem>().main.duration);

                        GP_MainManager.Instance.playSound("SOUND_ATTACK");
                        enemyMgr.energyUpdate(playerDamage);
                    }

                    break;
                case ControlState.Idle:
                    // A press starts a charge only when the player is idle and not airborne. The
                    // early return skips the distance update for that frame.
                    if (!playerIsJumping)
                    {
                        if (Input.GetMouseButtonDown(0))
                        {
                            playerState = ControlState.Jump;
                            startPos = Input.mousePosition;
                            slowMotionCoroutine = coSlowMotion();
                            StartCoroutine(slowMotionCoroutine);
                            return;
                        }
                    }

                    break;
                case ControlState.Jump:
                    if (Input.GetMouseButton(0))
                    {
                        // Drag length in pixels / 10, capped at MAX_POWER; a 600 px drag gives 60.
                        float tempForce = Vector2.Distance(Input.mousePosition, startPos) / 10f;
                        if (tempForce > MAX_POWER)
                        {
                            tempForce = MAX_POWER;
                        }
                        jumpPowerSphere.transform.localScale = new Vector3(tempForce, 0.1f, tempForce);
                    }
                    else if (Input.GetMouseButtonUp(0))
                    {
                        // Leaving the platform ends slow motion and stops the platform countdown.
                        Time.timeScale = 1;
                        StopCoroutine(slowMotionCoroutine);
                        playerState = ControlState.Idle;
                        GearTimer.text = string.Empty;
                        if (isTimerRun)
                            StopCoroutine(GearTimerCoroutine);

                        float tempForce = Vector2.Distance(Input.mousePosition, startPos) / 10f;
                        if (tempForce > MAX_POWER)
                        {
                            tempForce = MAX_POWER;
                        }
                        // Compresses the input: force 60 gives 60^0.8 × 1.5 + 10 ≈ 49.7, zero drag
                        // gives 10, and force 80 gives about 60.
                        jumpPower = Mathf.Pow(tempForce, 0.8f) * 1.5f + 10f;

                        Debug.Log("Input : " + tempForce + ". Force : " + jumpPower);

                        player.playerGround.SetActive(false);
                        // The platform jumped from explodes; the player is detached in the same
                        // frame, before the explosion's completion callback can destroy the
                        // platform.
                        objectExplodeGround(player.transform.parent);
                        player.transform.parent = null;

                        Vector3 dir = player.transform.TransformDirection(Vector3.forward);
                        player.playerRigidbody.useGravity = true;
                        // Impulse along the player's forward × 1.1 plus up, scaled by 2 ×
                        // jumpPower, so a 49.7 jump pushes with about 99.4 on each weighted axis.
                        player.playerRigidbody.AddForce(jumpPower * 2f * (dir * 1.1f + Vector3.up), ForceMode.Impulse);
                        jumpPower = 0;
                        // Collapses the charge indicator after launch.
                        jumpPowerSphere.transform.localScale = new Vector3(0, 0.1f, 0);
                        playerIsJumping = true;
                        GP_MainManager.Instance.playSound("SOUND_JUMP");
                    }
                    break;
                case ControlState.Die:
                    break;
            }

        }
        else
        {
            if (Input.GetMouseButtonDown(0))
            {
                Debug.Log(" ///////// 예외 처리 For UI ////////");
            }
        }

        if (player != null)
        {
            // Casting to int truncates, so z 123.9 shows as 123 m.
            moveDistance = (int)player.transform.position.z;
            playerMeterText.text = moveDistance + " m";
        }
    }

    public void setLightColor(Color COLOR)
    {
        MainLight.color = COLOR;
    }

    /// <summary>
    /// Resuming also hides the tutorial, so pauseGame(false) closes both overlays.
    /// </summary>
    public void pauseGame(bool state)
    {
        if (state)
        {
            pausePanel.SetActive(true);
            Time.timeScale = 0;
            isPaused = true;
        }
        else
        {
            howToPlay.SetActive(false);
            pausePanel.SetActive(false);
            Time.timeScale = 1;
            isPaused = false;
        }
    }

    public void OnClickToLobby()
    {
        GP_MainManager.Instance.stopSound("BGM_" + bgmIndex);
        // Restores time first, since a pause may have left timeScale at 0 before the scene
        // changes.
        Time.timeScale = 1;
        GP_MainManager.Instance.changeScene("S10_StartScene");
    }

    public void OnClickTryAgain()
    {
        GP_MainManager.Instance.changeScene("S20_GameScene");
    }

    /// <summary>
    /// Acts only on objects with a disabled VoxelBaseExplosion. It turns off the collider and
    /// freezes the rigidbody while the explosion plays. When it finishes, the object either
    /// reverses and gets its settings back (rebirth) or is destroyed along with its children.
    /// </summary>
    public void objectExplodeGround(Transform explodeObject)
    {
        VoxelBaseExplosion voxelExplosion = explodeObject.GetComponent<VoxelBaseExplosion>();
        if (voxelExplosion == null)
        {
            return;
        }

        if (!voxelExplosion.enabled)
        {
            Collider collider = explodeObject.GetComponent<Collider>();
            collider.enabled = false;
            Rigidbody rigidbody = explodeObject.GetComponent<Rigidbody>();
            // Remembers the original kinematic flag so the reverse play can restore it.
            bool rigidbodyKinematic = false;
            if (rigidbody != null)
            {
                rigidbodyKinematic = rigidbody.isKinematic;
                rigidbody.isKinematic = true;
            }

            voxelExplosion.SetExplosionCenter(Vector3.zero);
            voxelExplosion.ExplosionPlay(lifeTime, () =>
            {
                if (rebirth)
                {
                    voxelExplosion.ExplosionReversePlay(lifeTime, () =>
                    {
                        if (rigidbody != null)
                        {
                            rigidbody.isKinematic = rigidbodyKinematic;
                        }
                        collider.enabled = true;
                    });
                }
                else
                {
                    Destroy(voxelExplosion.gameObject);
                }
            });

        }
    }

    /// <summary>
    /// Same flow for animated skinned objects, with two additions: it runs only when realTimeBake
    /// is set, and it turns off the Animator during the baked explosion, then restores all three
    /// settings on reverse.
    /// </summary>
    public void skinnedObjectExplodeGround(Transform explodeObject)
    {
        VoxelSkinnedAnimationObjectExplosion skinnedVoxelExplosion = explodeObject.GetComponent<VoxelSkinnedAnimationObjectExplosion>();
        if (skinnedVoxelExplosion != null && realTimeBake && !skinnedVoxelExplosion.enabled)
        {
            Rigidbody rigidbody = explodeObject.GetComponent<Rigidbody>();
            bool rigidbodyKinematic = false;
            if (rigidbody != null)
            {
                rigidbodyKinematic = rigidbody.isKinematic;
                rigidbody.isKinematic = true;
            }
            Collider collider = explodeObject.GetComponent<Collider>();
            collider.enabled = false;
            skinnedVoxelExplosion.SetExplosionCenter(Vector3.zero);
            Animator animator = collider.GetComponent<Animator>();
            bool animatorEnabled = false;
            if (animator != null)
            {
                animatorEnabled = animator.enabled;
                animator.enabled = false;
            }

            skinnedVoxelExplosion.BakeExplosionPlay(lifeTime, () =>
            {
                if (rebirth)
                {
                    skinnedVoxelExplosion.ExplosionReversePlay(lifeTime, () =>
                    {
                        if (animator != null)
                        {
                            animator.enabled = animatorEnabled;
                        }
                        if (rigidbody != null)
                        {
                            rigidbody.isKinematic = rigidbodyKinematic;
                        }
                        collider.enabled = true;
                    });
                }
                else
                {
                    Destroy(skinnedVoxelExplosion.gameObject);
                }
            });

        }
    }
}
