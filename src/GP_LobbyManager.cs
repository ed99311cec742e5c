/*
 * Runs the lobby scene. It shows the player's gold, spawns the selected character and trail
 * models, and lets the player cycle through owned characters, weapons and effects, writing each
 * choice into GP_MainManager's shared myData. A gacha purchase runs as a timed chain that starts
 * at buySomething, and each step schedules the next through Invoke with a method-name string, so
 * renaming buySomethingEffect, gachaOpen or closeDialog silently breaks it. OnClickUpgradeButton
 * must run before doUpgrade, because it sets selectedUpgradeIndex and upgradePrice; gold and
 * ownership changes go through GP_MainManager calls.
 */
using UnityEngine;

using UnityEngine.UI;

public class GP_LobbyManager : MonoBehaviour {

	public Text goldAmount;
    public Transform PlayerRoot;
    public Transform rotateEffectRoot;

    GP_MainManager GM;
    GameObject playerObject;
    GameObject EffectObject;

    public GameObject dialogPopup;
    public GameObject gachaPopup;
    public GameObject gachaResultPopup;
    public GameObject gachaBox;

    public GameObject shopPopup;

    public Text gachaResult;

    public GameObject upgradeRoot;
    public Sprite greenButtonImg, orangeButtonImg, redButtonImg;
    public GameObject pressedButtonImg;
    public Text upgradeContent;
    public Text upgradePriceText;

    /// <summary>
    /// 0 means nothing is selected; 1 to 5 stand for jump, attack, coin pickup, enemy coin and
    /// shield, and the value is passed to playerUpgradeUpdate.
    /// </summary>
    public int selectedUpgradeIndex;
    public int selectedUpgradeLv;
    /// <summary>
    /// Each array holds one button per level of a stat, so a stat level must not exceed its array's
    /// length (5, 5, 3, 3, 4) or initUpgradeState indexes past the end.
    /// </summary>
    public Button[] jumpUpgrade = new Button[5], atkUpgrade = new Button[5], goldUpgrade = new Button[3],goldEnUpgrade = new Button[3],defUpgrade = new Button[4];
    /// <summary>
    /// Recomputed by OnClickUpgradeButton before it is charged; 100 is only the starting value.
    /// </summary>
    public int upgradePrice = 100;


    public GameObject doUpgradeButton;
    public Transform ThumbnailRoot;
    GameObject resultThumbnail;

    public enum buyType
    {
        None=0,
        Character = 1,
        Weapon = 2,
        Effect = 3
    }

    public Button Rank;
    public RectTransform upgradeRootIcons;

    /// <summary>
    /// Set by gachaOpen to the category being rolled and reset to None by closeDialog.
    /// </summary>
    public buyType buyState;

    void Start () {
        GP_MainManager.Instance.playSound("LOBBY_BGM");
        GM = GP_MainManager.Instance;
        // Hidden when not signed in, and showRanking also checks sign-in before opening the
        // leaderboard.
        if (!Social.localUser.authenticated)
            Rank.gameObject.SetActive(false);

        initPlayerLobby();
        initEffectLobby();

        // Screens whose height-to-width ratio is below 1.6, such as 1080 wide by 1620 tall (ratio
        // 1.5), get the upgrade icons at unit scale.
        if((float)Screen.height/Screen.width < 1.6f)
            upgradeRootIcons.localScale = Vector3.one;
        // The "#,0" format groups thousands, so 12345 shows as 12,345 with the current culture's
        // separator.
        goldAmount.text = GM.myData.gold.ToString("#,0");
    }

    private void OnDestroy()
    {
        GP_MainManager.Instance.stopSound("LOBBY_BGM");
    }

    void initPlayerLobby() 
    {
		// The prefab is picked by charIndex alone; for example, charIndex 3 loads
		// Prefab/Player/Player_3.
		playerObject = Instantiate(Resources.Load("Prefab/Player/Player_" + GM.myData.charIndex) as GameObject);

        // Setting parent keeps the world transform, so local scale, rotation and position are
        // reset afterwards, with the model raised 5 units above PlayerRoot.
        playerObject.transform.parent = PlayerRoot;
        playerObject.transform.localScale = Vector3.one;
        playerObject.transform.localEulerAngles = Vector3.zero;
        playerObject.transform.localPosition = new Vector3(0f, 5f, 0f);
    }

    void initEffectLobby()
    {
        // Parented at creation to rotateEffectRoot and zeroed, so the trail follows that root's
        // motion.
        EffectObject = Instantiate(Resources.Load("Prefab/TrailRenderer/TrailItem_" + GM.myData.effectIndex) as GameObject, rotateEffectRoot);

        EffectObject.transform.localScale = Vector3.one;
        EffectObject.transform.localEulerAngles = Vector3.zero;
        EffectObject.transform.localPosition = Vector3.zero;

        // Both widths are forced to 2, so the lobby preview shows a uniform trail whatever widths
        // the prefab has.
        EffectObject.GetComponent<TrailRenderer>().startWidth = 2;
        EffectObject.GetComponent<TrailRenderer>().endWidth = 2;

    }

    public void lobbyButtonListener_PlayStart()
    {

        GP_MainManager.Instance.playSound("SOUND_UI_BUTTON");
        GM.changeScene("S20_GameScene");
    }

    public void changeChar(bool isNext)
    {
        GP_MainManager.Instance.playSound("SOUND_UI_BUTTON");
        // If the current character is missing from the owned list, IndexOf gives -1, which steps
        // to position 0 going forward and wraps to the last entry going back.
        int curIndex = GM.myData.charList.IndexOf(GM.myData.charIndex);

        // Steps cyclically: with charList {0, 3, 5} and charIndex 5, next moves from position 2 to
        // 3, which equals Count, and wraps to position 0, character 0.
        if (isNext)
        {
            curIndex++;
            if (curIndex == GM.myData.charList.Count)
                curIndex = 0;
        }
        else
        {
            curIndex--;
            if (curIndex < 0)
                curIndex = (GM.myData.charList.Count - 1);
        }
        // The old model is destroyed before the index changes, and initPlayerLobby builds the new
        // one.
        Destroy(playerObject);
        GM.myData.charIndex = GM.myData.charList[curIndex];

        initPlayerLobby();

        
    }

    public void changeWeapon(bool isNext)
    {
        GP_MainManager.Instance.playSound("SOUND_UI_BUTTON");
        // Same cyclic step as changeChar, over weaponList.
        int curIndex = GM.myData.weaponList.IndexOf(GM.myData.weaponIndex);

        if (isNext)
        {
            curIndex++;
            if (curIndex == GM.myData.weaponList.Count)
                curIndex = 0;
        }
        else
        {
            curIndex--;
            if (curIndex < 0)
                curIndex = (GM.myData.weaponList.Count - 1);
        }

        // The player model is rebuilt after the new weaponIndex is stored; the prefab path still
        // comes from charIndex.
        Destroy(playerObject);
        GM.myData.weaponIndex = GM.myData.weaponList[curIndex];
        initPlayerLobby();


    }

    public void changeEffect(bool isNext)
    {
        GP_MainManager.Instance.playSound("SOUND_UI_BUTTON");
        // Same cyclic step over effectList, but only the trail object is replaced.
        int curIndex = GM.myData.effectList.IndexOf(GM.myData.effectIndex);

        if (isNext)
        {
            curIndex++;
            if (curIndex == GM.myData.effectList.Count)
                curIndex = 0;
        }
        else
        {
            curIndex--;
            if (curIndex < 0)
                curIndex = (GM.myData.effectList.Count - 1);
        }
        Destroy(EffectObject);
        GM.myData.effectIndex = GM.myData.effectList[curIndex];
        initEffectLobby();
    }

    public void lobbyDataUpdate()
    {
        // Reformats myData.gold the same way as Start, for use after gold changes.
        goldAmount.text = GM.myData.gold.ToString("#,0");
    }

    public void openShopPopup()
    {
        GP_MainManager.Instance.playSound("SOUND_UI_BUTTON");
        shopPopup.SetActive(true);
    }

    public void openBuyPopup() {
        GP_MainManager.Instance.playSound("SOUND_UI_BUTTON");
        dialogPopup.SetActive(true);
    }

    public void buySomething() {


		GP_MainManager.Instance.playSound("SOUND_UI_BUTTON");

        // checkMoney(200) gates the whole sequence. The dialog is swapped for the gacha popup,
        // which fades in over 1 second before the chest animation starts.
        if (GP_MainManager.Instance.checkMoney(200))
        {
            dialogPopup.SetActive(false);
            gachaPopup.SetActive(true);

            iTween.ColorTo(gachaPopup, new Color(0.925f, 0.925f, 0.925f, 1), 1f);
            // Scheduled 1 second out to match the fade.
            Invoke("buySomethingEffect", 1f);
        }
    }

    public void buySomethingEffect()
    {       
        GP_MainManager.Instance.playSound("SOUND_UI_CHEST_OPEN");
        // Shakes the chest for 2 seconds; gachaOpen is scheduled at 2.5 seconds, so the result
        // appears half a second after the shake ends.
        iTween.ShakePosition(gachaBox, Vector3.one * 10f, 2.0f);

        Invoke("gachaOpen", 2.5f);
    }

    public void gachaOpen()
    {
        gachaResultPopup.SetActive(true);

        // Looked up by name, so the chest object in the scene must be named GACHA BOX.
        iTween.ColorTo(GameObject.Find("GACHA BOX"), Color.clear, 0.1f);


        GameObject fx =  Instantiate(Resources.Load("Prefab/FX/GP_FX_PLAYER_DESTROY") as GameObject);
        fx.transform.localScale = Vector3.one * 10f;

        // The burst is placed at this manager's position, scaled up tenfold, and destroyed once
        // its particle system's main duration has elapsed.
        fx.transform.position = transform.position;
        Destroy(fx, fx.GetComponent<ParticleSystem>().main.duration);
       

        // The integer Random.Range excludes its upper bound, so 0, 1 and 2 each pick one category
        // with equal odds.
        int gachaRand = Random.Range(0, 3);
        switch (gachaRand)
        {
            case 0:
                buyState = buyType.Character;
                buyChar();
                break;
            case 1:
                buyState = buyType.Weapon;
                buyWeapon();
                break;
            case 2:
                buyState = buyType.Effect;
                buyEffect();
                break;
            default:
                break;
        }
    }

    public void closeGacha()
    {

       
        GP_MainManager.Instance.playSound("SOUND_UI_BUTTON");
        gachaResultPopup.SetActive(false);
        // The popup fades out over 0.9 seconds, and closeDialog runs at 1 second, after the fade.
        iTween.ColorTo(gachaPopup, Color.clear, 0.9f);

        Invoke("closeDialog", 1f);

        
    }

    public void closeDialog()
    {
        // Closes every lobby popup at once, so it also serves as the close action for the shop and
        // upgrade panels.
        buyState = buyType.None;
        // The button sound plays only when no thumbnail is showing, because the gacha path reaches
        // here from closeGacha, which already played it.
        if (resultThumbnail != null)
        {
            Destroy(resultThumbnail);
        }
        else
            GP_MainManager.Instance.playSound("SOUND_UI_BUTTON");

        dialogPopup.SetActive(false);
        gachaPopup.SetActive(false);
        upgradeRoot.SetActive(false);
        shopPopup.SetActive(false);
    }

    public void buyChar()
    {
        // Requires at least 200 gold. The integer Random.Range yields 1 up to MAX_CHAR minus 1, so
        // id 0, which PlayerInfo owns from the start, never comes from the gacha.
        if(GM.myData.gold > 199)
        {
            GP_MainManager.Instance.playSound("SOUND_UI_CHEST_FIN");
            int buyedChar = Random.Range(1, GM.MAX_CHAR);
            resultThumbnail = Instantiate(Resources.Load("Prefab/ItemThumbnail/TN_PLAYER_"+buyedChar) as GameObject, ThumbnailRoot);
            // A duplicate charges only 180 of the 200, which is the 20-gold refund shown; a new
            // character is added and charged the full 200 through playerBuyCharUpdate.
            if (GM.myData.charList.Exists(x => x == buyedChar))
            {

              
                gachaResult.text ="DUPICATE!!\n+20 GOLD";
                GM.setLoadingState(true);
                GM.playerGoldUpdate(-180);
            }          
            else
            {
                gachaResult.text = "NEW CHARACTER!";
                GM.playerBuyCharUpdate(buyedChar, -200);
               
            }
        }
        else
        {
            // Reached when gold is 199 or less at the moment of the roll.
            gachaResult.text = "NETWORK ERROR (NOT ENOUGH GOLD)";
        }
    }

    public void buyWeapon()
    {
        if (GM.myData.gold > 199)
        {
            GP_MainManager.Instance.playSound("SOUND_UI_CHEST_FIN");
            // Same rules as buyChar: ids run from 1 to MAX_WEAPON minus 1, a duplicate charges 180
            // and a new weapon charges 200.
            int buyedWeapon = Random.Range(1, GM.MAX_WEAPON);
            resultThumbnail = Instantiate(Resources.Load("Prefab/ItemThumbnail/TN_WEAPON_" + buyedWeapon) as GameObject, ThumbnailRoot);
            if (GM.myData.weaponList.Exists(x => x == buyedWeapon))
            {

                gachaResult.text = "DUPICATE!!\n+20 GOLD";
                GM.setLoadingState(true);
                GM.playerGoldUpdate(-180);
            }
            else
            {
                gachaResult.text = "NEW WEAPON!";
                GM.playerBuyWeaponUpdate(buyedWeapon, -200);
               
            }
        }
        else
        {
            gachaResult.text = "NETWORK ERROR (NOT ENOUGH GOLD)";
        }
    }

    public void buyEffect()
    {
        if (GM.myData.gold > 199)
        {
            GP_MainManager.Instance.playSound("SOUND_UI_CHEST_FIN");
            // Same rules for effects, with ids from 1 to MAX_EFFECT minus 1.
            int buyedEffect = Random.Range(1, GM.MAX_EFFECT);
            resultThumbnail = Instantiate(Resources.Load("Prefab/ItemThumbnail/TN_EFFECT_" + buyedEffect) as GameObject, ThumbnailRoot);
            if (GM.myData.effectList.Exists(x => x == buyedEffect))
            {

                gachaResult.text = "DUPICATE!!\n+20 GOLD";
                GM.setLoadingState(true);
                GM.playerGoldUpdate(-180);
            }
            else
            {
                gachaResult.text = "NEW EFFECT!";
                GM.playerBuyEffectUpdate(buyedEffect, -200);
               
            }
        }
        else
        {
            gachaResult.text = "NETWORK ERROR (NOT ENOUGH GOLD)";
        }
    }

    public void openUpGradePopup()
    {
        GP_MainManager.Instance.playSound("SOUND_UI_BUTTON");
        upgradeRoot.SetActive(true);
        initUpgradeState();
    }

    void initUpgradeState()
    {
        // For each stat, the first N buttons are recolored and their icons set to white, N being
        // that stat's current level, to mark the levels already bought.
        for(int i=0; i < GM.myData.stat_jumpLv; i++)
        {
            jumpUpgrade[i].image.sprite = greenButtonImg;
            jumpUpgrade[i].transform.GetChild(0).GetComponent<Image>().color = Color.white;
        }

        for (int i = 0; i < GM.myData.stat_damageLv; i++)
        {
            atkUpgrade[i].image.sprite = greenButtonImg;
            atkUpgrade[i].transform.GetChild(0).GetComponent<Image>().color = Color.white;
        }

        for (int i = 0; i < GM.myData.stat_goldPickLv; i++)
        {
            goldUpgrade[i].image.sprite = orangeButtonImg;
            goldUpgrade[i].transform.GetChild(0).GetComponent<Image>().color = Color.white;
        }

        for (int i = 0; i < GM.myData.stat_goldEnemyLv; i++)
        {
            goldEnUpgrade[i].image.sprite = orangeButtonImg;
            goldEnUpgrade[i].transform.GetChild(0).GetComponent<Image>().color = Color.white;
        }

        for (int i = 0; i < GM.myData.stat_shieldLv; i++)
        {
            defUpgrade[i].image.sprite = redButtonImg;
            defUpgrade[i].transform.GetChild(0).GetComponent<Image>().color = Color.white;
        }

        // Parks the selection marker off-screen and clears the selection, and the upgrade button
        // stays hidden until a button is clicked again.
        pressedButtonImg.transform.position = new Vector3(-1000f, -1000f, -1000f);
        doUpgradeButton.SetActive(false);
        selectedUpgradeIndex = 0;
        selectedUpgradeLv = 0;

    }

    public void setUpgradeInfo(string _TEXTINFO)
    {
        // Button names carry the stat and level separated by an underscore, so "ATK_3" gives stat
        // ATK and level 3. A name without a numeric second part makes int.Parse throw, and an
        // unknown stat changes nothing.
        string[] upgradeData = _TEXTINFO.Split('_');
     
        int lv = 0;
        switch (upgradeData[0])
        {
            case "JUMP":
                
                selectedUpgradeIndex = 1;
                lv = int.Parse(upgradeData[1]);
                // The upgrade button appears only for the next level: with stat_jumpLv 2, only
                // level 3 enables it, while other levels just show their description.
                if (lv == GM.myData.stat_jumpLv + 1)
                    doUpgradeButton.SetActive(true);
                else
                    doUpgradeButton.SetActive(false);

                // Level 2 reads as 20%.
                upgradeContent.text = "The maximum <color=#59C159>[JUMP POWER]</color> is increased by <color=#00ffff>" +(lv*10) +"%</color>.";

                break;

            case "ATK":
                selectedUpgradeIndex = 2;
                lv = int.Parse(upgradeData[1]);

                
                if (lv == GM.myData.stat_damageLv + 1)
                    doUpgradeButton.SetActive(true);
                else
                    doUpgradeButton.SetActive(false);

                upgradeContent.text = "<color=#59C159>[ATTACK POWER]</color> increases <color=#00ffff>"+lv+"</color>.";
                break;

            case "GOLD":
                selectedUpgradeIndex = 3;
                lv = int.Parse(upgradeData[1]);

                if (lv == GM.myData.stat_goldPickLv + 1)
                    doUpgradeButton.SetActive(true);
                else
                    doUpgradeButton.SetActive(false);

                upgradeContent.text = "Get <color=#00ffff>+"+lv+"</color> <color=#FBAD33>[COIN]</color> when obtaining coin Objects.";
                break;

            case "ENEMY":
                selectedUpgradeIndex = 4;
                lv = int.Parse(upgradeData[1]);
                if (lv == GM.myData.stat_goldEnemyLv + 1)
                    doUpgradeButton.SetActive(true);

                else
                    doUpgradeButton.SetActive(false);

                // Integer division makes levels 1 and 2 show +1 coin and level 3 show +2; the
                // chance is 10 plus 5 per level, so level 1 shows 15%.
                upgradeContent.text = "Increased probability of obtaining <color=#00ffff>+" + (1 + lv)/2 + " </color><color=#FBAD33>[COIN]</color> from enemy by <color=#00ffff>"+(10+(lv*5))+"%</color>.";
                break;

            case "DEF":
                selectedUpgradeIndex = 5;
                lv = int.Parse(upgradeData[1]);
                if (lv == GM.myData.stat_shieldLv + 1)
                    doUpgradeButton.SetActive(true);
                else
                    doUpgradeButton.SetActive(false);

                // Only levels 1 to 4 have text; any other level leaves the previous description in
                // place.
                switch (lv)
                {
                    case 1:
                        upgradeContent.text = "Your <color=#F05634>[SLOW MOTION TIME]</color> is Up to <color=#00ffff>1.5 Seconds</color>.";
                        break;
                    case 2:
                        upgradeContent.text = "Start with <color=#00ffff>1 </color><color=#F05634>[SHIELD]</color> on each.";
                        break;
                    case 3:
                        upgradeContent.text = "Your <color=#F05634>[SLOW MOTION TIME]</color> is Up to <color=#00ffff>2 Seconds</color>.";
                        break;
                    case 4:
                        upgradeContent.text = "Up to <color=#00ffff>2 </color><color=#F05634>[SHIELD]</color>.";
                        break;
                }
                
                break;
        }

    }

   

    public void OnClickUpgradeButton(GameObject button) {

        GP_MainManager.Instance.playSound("SOUND_UI_BUTTON");
        setUpgradeInfo(button.name);

        // The selection marker is re-parented to the pressed button and centered on it.
        pressedButtonImg.transform.SetParent(button.transform);
        pressedButtonImg.transform.localPosition = Vector3.zero;

        // The price grows with the total of all stat levels, as 100 plus 10 times the triangular
        // number of that total: a total of 3 gives 100 + 0 + 10 + 20 + 30 = 160, and a total of 0
        // gives 100.
        int maxLvSum = GM.myData.stat_damageLv + GM.myData.stat_jumpLv + GM.myData.stat_goldPickLv + GM.myData.stat_goldEnemyLv + GM.myData.stat_shieldLv;
        int upgradePriceSum = 0;
        for (int i = 0; i < maxLvSum+1; i++)
        {
            upgradePriceSum += i * 10;
        }
        upgradePrice = 100 + upgradePriceSum;

        upgradePriceText.text = upgradePrice.ToString();
    }

    public void doUpgrade()
    {
        GP_MainManager.Instance.playSound("SOUND_UI_BUTTON");
        // The amount checked and charged is the price last computed by OnClickUpgradeButton.
        if (GP_MainManager.Instance.checkMoney(upgradePrice)) {
            doUpgradeButton.SetActive(false);

            // The price is passed negated as a gold change; initUpgradeState then redraws the
            // buttons and clears the selection.
            GP_MainManager.Instance.playerUpgradeUpdate(selectedUpgradeIndex, -1 * upgradePrice);

            initUpgradeState();
        }
    }

    public void showRanking()
    {
        // Does nothing when not signed in.
        if (Social.localUser.authenticated)
        {
            GP_MainManager.Instance.playSound("SOUND_UI_BUTTON");
            GP_MainManager.Instance.showLeaderBoard();
        }     
        else
        {
            
        }
    }
}
