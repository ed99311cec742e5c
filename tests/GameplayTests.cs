/*
 * Plays whole runs of the game scene through the host's text commands and checks jumps, pickups,
 * enemies, the three ways to die, the continue choices, the results panel, pause and sounds. Each
 * test starts through the GameTest helpers, so it gets a fresh data folder and begins with the
 * player standing on GEAR_0. Time moves forward with "wait", and drags are made with "press" and
 * "release" at x 540. The standard jump is a 650-pixel upward drag from y 1500, which lands on the
 * next gear, so repeated Jump calls step from gear to gear. Several tests set playerGainedCoin or
 * the Advertisement fields directly to reach one branch of the game-over flow without playing up
 * to it.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;
using State = GP_GameManager.ControlState;

public class GameplayTests : GameTest
{
    /// <summary>
    /// Finds the manager again on each read because OnClickTryAgain reloads the scene with a new
    /// GP_GameManager, so a reference taken earlier would still point at the old one.
    /// </summary>
    static GP_GameManager CurrentGame { get { return Object.FindObjectOfType<GP_GameManager>(); } }

    [Fact]
    public void Play_OpensGameScene_HowToPlayPausesUntilClosed()
    {
        Lobby();
        // Unlike the Game helper, this stops before closing how-to-play, so the paused state can
        // be checked: timeScale is 0 while the panel is up and 1 after pauseGame false.
        Do("click lobbyButtonListener_PlayStart", "wait 2");
        GP_GameManager game = CurrentGame;
        Assert.Equal("S20_GameScene", Scene);
        Assert.True(game.howToPlay.activeSelf);
        Assert.Equal(0f, Time.timeScale);
        Do("click pauseGame false");
        Assert.False(game.howToPlay.activeSelf);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal("GEAR_0", game.player.transform.parent.name);
    }

    [Fact]
    public void Jump_DragAndRelease_LeavesShatteringGearAndLandsOnTheNext()
    {
        GP_GameManager game = Game();
        Transform firstGear = game.player.transform.parent;
        // Holding the press for 0.1 seconds is expected to slow time to half while the player
        // aims.
        Do("press 540 1500", "wait 0.1");
        Assert.Equal(0.5f, Time.timeScale);
        // A second press at y 850 makes the drag 650 pixels (1500 − 850), and for that drag the
        // power sphere is expected to reach scale 65.
        Do("press 540 850");
        Assert.Equal(65f, game.jumpPowerSphere.transform.localScale.x);
        Do("release 540 850");
        Assert.Equal(1f, Time.timeScale);
        Assert.True(game.playerIsJumping);
        // 1.2 seconds into the flight, the gear left behind has shattered. The Transform is
        // compared with == so the engine's equality for destroyed objects applies; Assert.Null
        // would check only the plain reference.
        Do("wait 1.2");
        Assert.True(firstGear == null);
        // 1.2 + 1.3 makes up the default 2.5-second flight. Landing on GEAR_1 is expected to give
        // 24 m, a timer of one digit, a point and one digit, and mapIndex 2.
        Do("wait 1.3");
        Assert.False(game.playerIsJumping);
        Assert.Equal("GEAR_1", game.player.transform.parent.name);
        Assert.Equal("24 m", game.playerMeterText.text);
        Assert.Matches(@"^\d\.\d$", game.GearTimer.text);
        Assert.Equal(2, game.mapIndex);
    }

    [Fact]
    public void Pickups_CoinIsCounted_ShieldIsAdded()
    {
        GP_GameManager game = Game();
        // Three seconds instead of 2.5 give the coin pickup time to count; the count, from one to
        // five, must also appear in the coin text.
        Jump(650, 3);
        Assert.InRange(game.playerGainedCoin, 1, 5);
        Assert.Equal(game.playerGainedCoin.ToString(), game.playerGainedCoinText.text);
        // The second jump reaches a gear with a shield pickup, which is expected to light the
        // first shield slot and put a SHIELD_1 model on the player.
        Jump();
        Assert.True(game.shieldUI[0].activeSelf);
        Assert.Equal("+ 1 SHIELD", TextOf("SHIELD_TEXT(Clone)"));
        Assert.Equal("SHIELD_1(Clone)", game.player.playerShield.name);
    }

    /// <summary>
    /// Both levels start with the first slot lit. After the two jumps that reach the shield pickup,
    /// level 2 shows MAX SHIELD and keeps slot 1 dark, while level 4 adds a second shield in slot
    /// 1.
    /// </summary>
    [Theory]
    [InlineData(2, "MAX SHIELD", false)]
    [InlineData(4, "+ 1 SHIELD", true)]
    public void Shield_StartsWithOne_CapIsOneOrTwoWithDoubleShield(int shieldLevel, string label, bool second)
    {
        GP_GameManager game = Game(new PlayerInfo { stat_shieldLv = shieldLevel });
        Assert.True(game.shieldUI[0].activeSelf);
        Jump();
        Jump();
        Assert.Equal(label, TextOf("SHIELD_TEXT(Clone)"));
        Assert.Equal(second, game.shieldUI[1].activeSelf);
    }

    [Fact]
    public void Enemy_AttackTapsLowerHpUntilKilled()
    {
        GP_GameManager game = Game();
        Jump();
        Jump();
        // The third jump waits only 2.2 seconds, so the check comes just after landing on the
        // enemy's gear, while the player is in Attack.
        Jump(650, 2.2f);
        Assert.Equal(State.Attack, game.playerState);
        GP_EnemyManager enemy = game.enemyMgr;
        int hp = enemy.HP;
        // Each tap is expected to take exactly 5 HP. The loop taps until HP reaches zero, after
        // which the player is back in Idle and the main light is white again.
        Do("tap");
        Assert.Equal(hp - 5, enemy.HP);
        while (enemy.HP > 0)
            Do("tap");
        Assert.Equal(State.Idle, game.playerState);
        Assert.Equal(Color.white, game.MainLight.color);
        // 1.2 seconds after the kill the enemy object is destroyed; it is tested with == for the
        // same reason as the shattered gear.
        Do("wait 1.2");
        Assert.True(enemy == null);
    }

    [Fact]
    public void Enemy_ChargedShotTakesShieldThenKills()
    {
        GP_GameManager game = Game();
        Jump();
        Jump();
        Jump(650, 2.2f);
        Assert.True(game.shieldUI[0].activeSelf);
        // With no taps, the first 2 seconds cost the default single shield while the player stays
        // in Attack; in the next 2 seconds, with no shield left, the player dies.
        Do("wait 2");
        Assert.False(game.shieldUI[0].activeSelf);
        Assert.Equal(State.Attack, game.playerState);
        Do("wait 2");
        Assert.Equal(State.Die, game.playerState);
        Assert.Equal("GAME OVER", game.GearTimer.text);
    }

    [Fact]
    public void Enemy_LandingOnItFromAJumpKillsItAndDropsCoins()
    {
        GP_GameManager game = Game();
        Jump();
        Jump();
        int coins = game.playerGainedCoin;
        // A 700-pixel drag, 50 more than the default, with 3.5 seconds of flight lands on the
        // enemy on GEAR_3. The landing kills it, leaves no child named ENEMY on that gear and adds
        // exactly 2 coins to the count taken before the jump.
        Jump(700, 3.5f);
        Transform gear = game.player.transform.parent;
        Assert.Equal("GEAR_3", gear.name);
        Assert.Equal(State.Idle, game.playerState);
        Assert.DoesNotContain(Enumerable.Range(0, gear.childCount), i => gear.GetChild(i).name.Contains("ENEMY"));
        Assert.Equal(coins + 2, game.playerGainedCoin);
    }

    [Fact]
    public void Death_GearTimerRunsOut()
    {
        GP_GameManager game = Game();
        // Standing idle on the first gear for 6 seconds outlasts its timer; the death shows GAME
        // OVER and opens the continue panel.
        Do("wait 6");
        Assert.Equal(State.Die, game.playerState);
        Assert.Equal("GAME OVER", game.GearTimer.text);
        Assert.True(game.gameoverPanel.activeSelf);
    }

    [Fact]
    public void Death_GearTimerWithEnemyOnGear_EnemyStopsAndContinueStaysOpen()
    {
        GP_GameManager game = Game(new PlayerInfo { stat_shieldLv = 4 });
        Jump();
        Jump();
        Jump(650, 2.2f);
        Assert.Equal(State.Attack, game.playerState);
        // Polls in 0.1-second steps for up to 6 seconds and stops at the first death. One second
        // later the continue panel must still be open, not replaced by the results.
        for (int i = 0; i < 60 && game.playerState != State.Die; i++)
            Do("wait 0.1");
        Assert.Equal(State.Die, game.playerState);
        Do("wait 1");
        Assert.True(game.gameoverPanel.activeSelf);
        Assert.False(game.resultPanel.activeSelf);
    }

    [Fact]
    public void Death_ShortJumpFallsToTheFloor()
    {
        GP_GameManager game = Game();
        // A 100-pixel drag falls short of the next gear; the player ends below y 0 and the run
        // ends just as it does when the timer runs out.
        Jump(100, 2);
        Assert.Equal(State.Die, game.playerState);
        Assert.Equal("GAME OVER", game.GearTimer.text);
        Assert.True(game.player.transform.position.y < 0);
    }

    [Fact]
    public void Continue_ByGold_Costs20AndRespawns()
    {
        GP_GameManager game = Game(new PlayerInfo { gold = 100 });
        // Set directly rather than collected. With 21 coins and 100 gold the gold continue is
        // offered, whereas the next test expects it off at 20 coins and 0 gold. Continuing by gold
        // takes 20 from the record (100 to 80) and respawns the player, in Idle, on a spawned
        // glass gear.
        game.playerGainedCoin = 21;
        Do("wait 6");
        Assert.True(game.GoldButton_Retry.interactable);
        Do("click reStartByGold", "wait 2");
        Assert.Equal(80, Record.gold);
        Assert.False(game.gameoverPanel.activeSelf);
        Assert.Equal("GEAR_S_GLASS(Clone)", game.player.transform.parent.name);
        Assert.Equal(State.Idle, game.playerState);
    }

    [Fact]
    public void Continue_With20Coins_GoldButtonOff_AdRespawnsWhereThePlayerDied()
    {
        GP_GameManager game = Game();
        // One jump puts the death on GEAR_1 at a z of about 24. The ad continue respawns the
        // player there, so z cast to int is 24, and it costs no gold.
        Jump(650, 3);
        game.playerGainedCoin = 20;
        Do("wait 6");
        Assert.False(game.GoldButton_Retry.interactable);
        Assert.True(game.AdButton_Retry.interactable);
        Do("click reStartByAds", "wait 2");
        Assert.Equal("GEAR_S_GLASS(Clone)", game.player.transform.parent.name);
        Assert.Equal(24, (int)game.player.transform.position.z);
        Assert.Equal(0, Record.gold);
        // A second death after the continue goes to the results panel instead of offering the
        // continue again.
        Do("wait 6");
        Assert.True(game.resultPanel.activeSelf);
    }

    [Fact]
    public void Continue_NoOptionReady_GoesToResultsOnce_CoinsBankedOnce()
    {
        GP_GameManager game = Game(new PlayerInfo { gold = 10 });
        // Setting Advertisement.initialized to false leaves no continue ready, so the run goes
        // straight to the results and banks 10 + 5 = 15 gold.
        game.playerGainedCoin = 5;
        Advertisement.initialized = false;
        Do("wait 6");
        Assert.True(game.resultPanel.activeSelf);
        Assert.False(game.gameoverPanel.activeSelf);
        Assert.Equal(15, Record.gold);
        // Six more seconds must not bank the 5 coins a second time, either in memory or in the
        // cloud file.
        Do("wait 6");
        Assert.Equal(15, Record.gold);
        Assert.Equal(15, CloudRecord.gold);
    }

    [Fact]
    public void Results_ScoreRecordBankedCoinsAndRewardAd()
    {
        GP_GameManager game = Game(new PlayerInfo { gold = 10 });
        Jump(650, 3);
        int coins = game.playerGainedCoin;
        // closeContinue declines the continue and opens the results. One jump scores 24 m, which
        // beats the record's high score, so NEW RECORD shows and 24 is written to the cloud record
        // and to the leaderboard file under tester.
        Do("wait 6", "click closeContinue");
        Assert.True(game.resultPanel.activeSelf);
        Assert.Equal("YOUR SCORE : 24 m", game.playerScoreText.text);
        Assert.Equal("NEW RECORD!", game.playerBestScoreText.text);
        Assert.Equal(coins.ToString(), game.playerGainedCoinText2.text);
        Assert.Equal(10 + coins, CloudRecord.gold);
        Assert.Equal(24, CloudRecord.highScore);
        Assert.Contains("\"tester\":24", File.ReadAllText(Cloud("leaderboard_LEADERBOARD_ID_PLACEHOLDER.json")));
        Assert.True(game.AdButton_Reward.interactable);
        // A watched reward ad adds 100 gold, giving 10 + banked coins + 100, and then disables its
        // button, so the reward is paid once.
        Do("click rewardByAds");
        Assert.Equal(110 + coins, Record.gold);
        Assert.False(game.AdButton_Reward.interactable);
    }

    [Fact]
    public void Results_BelowHighScore_ShowsBest_SkippedAdPaysNothing()
    {
        // Dying at 0 m under a high score of 100 shows BEST with the old score and leaves that
        // score unchanged in the cloud.
        GP_GameManager game = Game(new PlayerInfo { highScore = 100 });
        Do("wait 6", "click closeContinue");
        Assert.Equal("BEST : 100 m", game.playerBestScoreText.text);
        Assert.Equal(100, CloudRecord.highScore);
        // A skipped ad pays nothing, keeps its button usable and still drops the input blocker.
        Advertisement.nextResult = ShowResult.Skipped;
        Do("click rewardByAds");
        Assert.Equal(0, Record.gold);
        Assert.True(game.AdButton_Reward.interactable);
        Assert.False(GP_MainManager.Instance.BLOCKER.gameObject.activeSelf);
    }

    [Fact]
    public void Pause_FreezesTimeAndTouches_ThenResumeTryAgainAndLobby()
    {
        GP_GameManager game = Game();
        Do("click pauseGame true");
        Assert.True(game.pausePanel.activeSelf);
        string timer = game.GearTimer.text;
        // While the game is paused, a press held for one second neither starts aiming nor moves
        // the gear timer.
        Do("press 540 1500", "wait 1");
        Assert.Equal(State.Idle, game.playerState);
        Assert.Equal(timer, game.GearTimer.text);
        Do("release 540 1500", "click pauseGame false");
        Assert.False(game.pausePanel.activeSelf);
        Assert.Equal(1f, Time.timeScale);
        // Try Again reloads the game scene with a new manager; the lobby button returns to the
        // start scene with the time scale back at 1.
        Do("click OnClickTryAgain", "wait 2");
        Assert.NotSame(game, CurrentGame);
        Assert.Equal("S20_GameScene", Scene);
        Do("click OnClickToLobby", "wait 2");
        Assert.Equal("S10_StartScene", Scene);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void Sounds_PlayAndStopWithScenesAndEvents()
    {
        Lobby();
        // Each sound is a scene object found by name, and its AudioSource reports whether it
        // plays. The game BGM name comes from the run's bgmIndex, so it is read only after the
        // game has started.
        Assert.True(Playing("LOBBY_BGM"));
        Do("click lobbyButtonListener_PlayStart");
        Assert.True(Playing("SOUND_UI_BUTTON"));
        Do("wait 2", "click pauseGame false");
        string bgm = "BGM_" + CurrentGame.bgmIndex;
        Assert.False(Playing("LOBBY_BGM"));
        Assert.True(Playing(bgm));
        Do("press 540 1500", "wait 0.3", "release 540 850");
        Assert.True(Playing("SOUND_JUMP"));
        // Polls for up to 3 seconds for the first coin, so the coin sound is checked while it is
        // still playing.
        for (int i = 0; i < 30 && CurrentGame.playerGainedCoin == 0; i++)
            Do("wait 0.1");
        Assert.True(Playing("SOUND_COIN"));
        // After 3 more seconds the jump sound has ended and the BGM goes on. The next loop waits
        // up to 9 seconds for the timer death, which is expected to stop the BGM and play the
        // death sound.
        Do("wait 3");
        Assert.False(Playing("SOUND_JUMP"));
        Assert.True(Playing(bgm));
        for (int i = 0; i < 90 && CurrentGame.playerState != State.Die; i++)
            Do("wait 0.1");
        Assert.False(Playing(bgm));
        Assert.True(Playing("SOUND_DEAD"));
    }
}
