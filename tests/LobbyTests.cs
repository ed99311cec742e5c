/*
 * Covers start-up, sign-in and the saved record, then the lobby's equipment, chest, upgrade,
 * ranking and shop screens, all driven through the host's click and wait commands.
 * BootAndRecordTests changes the cloud folder under the test's data path to force each branch of
 * loading and saving. A record written there before boot is what sign-in loads. A plain file
 * placed where the cloud folder should be makes cloud access fail, so Saves/data.json is used
 * instead. LobbyTests passes a PlayerInfo to Lobby to start with set gold, owned items and upgrade
 * levels, then checks the record in memory, in the cloud file and on screen.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BootAndRecordTests : GameTest
{
    [Fact]
    public void Boot_KeepsMainManager_FadesLoadingScreen_OpensLogin()
    {
        // Booting alone stops at the login scene with the loading screen hidden and transparent.
        // 0.3 seconds after StartGame that screen is shown, and 2 seconds later the lobby is open
        // with the same GP_MainManager kept across the scene change.
        Host.Boot();
        GP_MainManager main = GP_MainManager.Instance;
        Assert.Equal("S01_LoginScene", Scene);
        Assert.False(main.loadingBackground.gameObject.activeSelf);
        Assert.Equal(0f, main.loadingBackground.color.a);
        Do("click StartGame", "wait 0.3");
        Assert.True(main.loadingBackground.gameObject.activeSelf);
        Do("wait 2");
        Assert.Equal("S10_StartScene", Scene);
        Assert.Same(main, GP_MainManager.Instance);
        Assert.True(main != null);
    }

    [Fact]
    public void SignIn_LoadsRecordAndOpensLobby()
    {
        Lobby(new PlayerInfo { gold = 321 });
        Assert.Equal("S10_StartScene", Scene);
        Assert.Equal(321, Record.gold);
        Assert.False(GP_MainManager.Instance.BLOCKER.gameObject.activeSelf);
    }

    [Fact]
    public void SignIn_WithoutAccount_ShowsErrorAndDropsBlocker()
    {
        // Clearing the account variable makes sign-in fail: the login scene stays, the error text
        // is shown and the blocker is dropped.
        Environment.SetEnvironmentVariable("GPGS_ACCOUNT", null);
        Host.Boot();
        Do("click StartGame", "wait 2");
        Assert.Equal("S01_LoginScene", Scene);
        Assert.Equal("Google Play Login Error, Please Check Google Play Settings", TextOf("Error Text"));
        Assert.False(GP_MainManager.Instance.BLOCKER.gameObject.activeSelf);
    }

    [Fact]
    public void Record_NewAccount_GetsNewRecordWrittenToCloud()
    {
        // With no saved record, a new one is made and written to the cloud at once, with 0 gold,
        // only character 0 and language KO.
        Lobby();
        PlayerInfo saved = CloudRecord;
        Assert.Equal(0, saved.gold);
        Assert.Equal(new List<int> { 0 }, saved.charList);
        Assert.Equal("KO", saved.language);
    }

    [Fact]
    public void Record_CloudFailing_WritesAndReadsLocalFile()
    {
        // A plain file at the cloud folder's path makes cloud reads and writes fail, so the new
        // record goes to Saves/data.json. The second Lobby call boots again and must read the 777
        // gold put into that file.
        File.WriteAllText(Path.Combine(dataPath, "cloud"), "not a folder");
        Lobby();
        Assert.Equal("S10_StartScene", Scene);
        string local = Path.Combine(dataPath, "Saves", "data.json");
        Assert.Equal(0, JsonUtility.FromJson<PlayerInfo>(File.ReadAllText(local)).gold);

        File.WriteAllText(local, JsonUtility.ToJson(new PlayerInfo { gold = 777 }));
        Lobby();
        Assert.Equal(777, Record.gold);
    }

    [Fact]
    public void Record_CloudSaveFailing_SavesLocallyKeepsChangeAndDropsBlocker()
    {
        GP_LobbyManager lobby = Lobby(new PlayerInfo { gold = 500 });
        // Cloud access is broken only after sign-in, so only the save after the upgrade fails.
        // JUMP_1 costs 100 (500 to 400), and the change stays in memory, on screen and in the
        // local file.
        Directory.Delete(Path.Combine(dataPath, "cloud"), true);
        File.WriteAllText(Path.Combine(dataPath, "cloud"), "not a folder");
        Do("click openUpGradePopup", "click OnClickUpgradeButton JUMP_1", "click doUpgrade");
        Assert.Equal(400, Record.gold);
        Assert.Equal(1, Record.stat_jumpLv);
        Assert.Equal("400", lobby.goldAmount.text);
        Assert.False(GP_MainManager.Instance.BLOCKER.gameObject.activeSelf);
        PlayerInfo local = JsonUtility.FromJson<PlayerInfo>(File.ReadAllText(Path.Combine(dataPath, "Saves", "data.json")));
        Assert.Equal(400, local.gold);
    }
}

public class LobbyTests : GameTest
{
    [Fact]
    public void LobbyView_ShowsGoldCharacterWeaponAndTrail()
    {
        // Collection initializers add to the lists PlayerInfo already holds rather than replacing
        // them. Gold shows with a thousands separator, so 5000 appears as 5,000. The character, a
        // weapon in each hand and a trail of width 2 are spawned from the chosen indexes.
        GP_LobbyManager lobby = Lobby(new PlayerInfo
        {
            gold = 5000, charIndex = 3, charList = { 3 }, weaponIndex = 2, weaponList = { 2 }, effectIndex = 4, effectList = { 4 }
        });
        Assert.Equal("5,000", lobby.goldAmount.text);
        Transform player = lobby.PlayerRoot.GetChild(0);
        Assert.Equal("Player_3(Clone)", player.name);
        GP_PlayerManager manager = player.GetComponent<GP_PlayerManager>();
        Assert.Equal("WEAPON_2(Clone)", manager.leftHand.GetChild(0).name);
        Assert.Equal("WEAPON_2(Clone)", manager.rightHand.GetChild(0).name);
        TrailRenderer trail = lobby.rotateEffectRoot.GetChild(0).GetComponent<TrailRenderer>();
        Assert.Equal("TrailItem_4(Clone)", trail.name);
        Assert.Equal(2f, trail.startWidth);
        Assert.True(lobby.Rank.gameObject.activeSelf);
    }

    [Fact]
    public void Equipment_CyclesOwnedItemsBothWaysWithWraparound()
    {
        // Going back from the start gives 5, and going forward then runs 5, 0, 2, so the owned
        // order is 0, 2, 5 with wraparound at both ends, and only one character model stays under
        // PlayerRoot. Weapon 1 forward wraps to 0, and the effect going back wraps to 3.
        GP_LobbyManager lobby = Lobby(new PlayerInfo { charList = { 2, 5 }, weaponIndex = 1, weaponList = { 1 }, effectList = { 3 } });
        Do("click changeChar false");
        Assert.Equal(5, Record.charIndex);
        Do("click changeChar true");
        Assert.Equal(0, Record.charIndex);
        Do("click changeChar true");
        Assert.Equal(2, Record.charIndex);
        Assert.Equal(1, lobby.PlayerRoot.childCount);
        Assert.Equal("Player_2(Clone)", lobby.PlayerRoot.GetChild(0).name);

        Do("click changeWeapon true");
        Assert.Equal(0, Record.weaponIndex);
        Do("click changeEffect false");
        Assert.Equal(3, Record.effectIndex);
        Assert.Equal("TrailItem_3(Clone)", lobby.rotateEffectRoot.GetChild(0).name);
    }

    [Fact]
    public void Chest_NewItemCosts200_ShowsThumbnail_ClosesClean()
    {
        GP_LobbyManager lobby = Lobby(new PlayerInfo { gold = 200 });
        // With exactly 200 gold the chest popup opens. After 4 seconds the result is a new item,
        // gold is 0 on screen, in memory and in the cloud, and a TN_ thumbnail is shown. The count
        // sums all three lists because the new item may land in any of them.
        Do("click openBuyPopup", "click buySomething");
        Assert.False(lobby.dialogPopup.activeSelf);
        Assert.True(lobby.gachaPopup.activeSelf);
        Do("wait 4");
        Assert.StartsWith("NEW ", lobby.gachaResult.text);
        Assert.Equal(0, Record.gold);
        Assert.Equal(4, Record.charList.Count + Record.weaponList.Count + Record.effectList.Count);
        Assert.Equal(0, CloudRecord.gold);
        Assert.Equal("0", lobby.goldAmount.text);
        Transform thumbnail = lobby.ThumbnailRoot.GetChild(0);
        Assert.StartsWith("TN_", thumbnail.name);

        // Closing the chest hides the popup and destroys the thumbnail within 1.5 seconds.
        Do("click closeGacha", "wait 1.5");
        Assert.False(lobby.gachaPopup.activeSelf);
        Assert.True(thumbnail == null);
    }

    [Fact]
    public void Chest_Duplicate_Costs180()
    {
        // Every list is filled, so the chest can only roll an item already owned. It still charges
        // 200 but pays 20 back, so 200 ends at 20, and charList keeps its 8 entries.
        GP_LobbyManager lobby = Lobby(new PlayerInfo
        {
            gold = 200, charList = { 1, 2, 3, 4, 5, 6, 7 }, weaponList = { 1, 2, 3, 4, 5 }, effectList = { 1, 2, 3, 4, 5, 6, 7, 8 }
        });
        Do("click openBuyPopup", "click buySomething", "wait 4");
        Assert.Equal("DUPICATE!!\n+20 GOLD", lobby.gachaResult.text);
        Assert.Equal(20, Record.gold);
        Assert.Equal(8, Record.charList.Count);
    }

    [Fact]
    public void Chest_NotEnoughGold_ShowsErrorAndStaysClosed()
    {
        // One gold short of 200 shows a floating error instead of the chest. The error object is
        // gone after 1.5 seconds, and no gold is taken.
        GP_LobbyManager lobby = Lobby(new PlayerInfo { gold = 199 });
        Do("click openBuyPopup", "click buySomething");
        Assert.False(lobby.gachaPopup.activeSelf);
        Assert.True(lobby.dialogPopup.activeSelf);
        Assert.Equal("YOU DON'T HAVE ENOUGH MONEY", TextOf("ERRORTEXT(Clone)"));
        Do("wait 1.5");
        Assert.Null(Find("ERRORTEXT(Clone)"));
        Assert.Equal(199, Record.gold);
    }

    [Fact]
    public void Upgrade_PaysPriceRaisesLevelAndSaves()
    {
        GP_LobbyManager lobby = Lobby(new PlayerInfo { gold = 150 });
        // Choosing JUMP_1 shows its price of 100 and its 10% effect. Upgrading leaves 50 of 150,
        // saves level 1 to the cloud, hides the button again and marks the bought level with the
        // green sprite and a white icon.
        Do("click openUpGradePopup", "click OnClickUpgradeButton JUMP_1");
        Assert.Equal("100", lobby.upgradePriceText.text);
        Assert.Contains("10%", lobby.upgradeContent.text);
        Assert.True(lobby.doUpgradeButton.activeSelf);
        Do("click doUpgrade");
        Assert.Equal(50, Record.gold);
        Assert.Equal(1, Record.stat_jumpLv);
        Assert.Equal(1, CloudRecord.stat_jumpLv);
        Assert.False(lobby.doUpgradeButton.activeSelf);
        Assert.Same(lobby.greenButtonImg, lobby.jumpUpgrade[0].image.sprite);
        Assert.Equal(Color.white, lobby.jumpUpgrade[0].transform.GetChild(0).GetComponent<Image>().color);
        Assert.Equal("50", lobby.goldAmount.text);
    }

    [Fact]
    public void Upgrade_ReopenedPopup_HidesUpgradeButtonUntilALevelIsChosen()
    {
        GP_LobbyManager lobby = Lobby(new PlayerInfo { gold = 150 });
        // Closing and reopening the popup clears the earlier choice, so the upgrade button stays
        // hidden until a level is picked again.
        Do("click openUpGradePopup", "click OnClickUpgradeButton JUMP_1", "click closeDialog", "click openUpGradePopup");
        Assert.False(lobby.doUpgradeButton.activeSelf);
    }

    [Fact]
    public void Upgrade_PriceGrowsWithLevels_OnlyNextLevelEnabled_ExactGoldIsEnough()
    {
        GP_LobbyManager lobby = Lobby(new PlayerInfo { gold = 130, stat_damageLv = 1, stat_goldEnemyLv = 1 });
        // Damage is at level 1, so ATK_3 is not the next level: its price shows, but the button
        // stays hidden. ENEMY_3 and DEF_3 only show their effect texts. ENEMY_2 is next, and
        // paying it takes 130 gold down to 0, so gold equal to the price is enough; the bought
        // level then takes the orange sprite.
        Do("click openUpGradePopup", "click OnClickUpgradeButton ATK_3");
        Assert.Equal("130", lobby.upgradePriceText.text);
        Assert.False(lobby.doUpgradeButton.activeSelf);
        Do("click OnClickUpgradeButton ENEMY_3");
        Assert.Contains("+2 ", lobby.upgradeContent.text);
        Assert.Contains("25%", lobby.upgradeContent.text);
        Do("click OnClickUpgradeButton DEF_3");
        Assert.Contains("2 Seconds", lobby.upgradeContent.text);
        Do("click OnClickUpgradeButton ENEMY_2");
        Assert.True(lobby.doUpgradeButton.activeSelf);
        Do("click doUpgrade");
        Assert.Equal(0, Record.gold);
        Assert.Equal(2, Record.stat_goldEnemyLv);
        Assert.Same(lobby.orangeButtonImg, lobby.goldEnUpgrade[1].image.sprite);
    }

    [Fact]
    public void Ranking_PrintsBoardBestFirst()
    {
        Directory.CreateDirectory(Path.Combine(dataPath, "cloud"));
        // The leaderboard file is written before boot with tester at 50 and bob at 80. showRanking
        // prints to the console, which is redirected and then restored in finally, so a failure
        // cannot leave Console.Out pointing at the writer for later tests.
        File.WriteAllText(Cloud("leaderboard_LEADERBOARD_ID_PLACEHOLDER.json"), "{\"tester\":50,\"bob\":80}");
        Lobby();
        var output = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(output);
        try
        {
            Do("click showRanking");
        }
        finally
        {
            Console.SetOut(console);
        }
        string text = output.ToString();
        Assert.Contains("1. bob 80", text);
        // bob's line must come before tester's, so the board is sorted by score, highest first.
        Assert.True(text.IndexOf("1. bob 80") < text.IndexOf("2. tester 50"));
    }

    [Fact]
    public void ShopPopup_OpensAndCloses()
    {
        GP_LobbyManager lobby = Lobby();
        Do("click openShopPopup");
        Assert.True(lobby.shopPopup.activeSelf);
        Do("click closeDialog");
        Assert.False(lobby.shopPopup.activeSelf);
    }
}
