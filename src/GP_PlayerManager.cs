/*
 * Builds the player's physics body, collider, animator and hand weapons. It detects landing,
 * pickups, kills and death through collisions and height checks, and reports each one to the
 * GP_GameManager in gm. Collision and Update checks run only while gm is set and the player is not
 * in the Die state, so setPlayerDie switches them off. Weapon and trail prefabs are chosen from
 * the saved data in GP_MainManager.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GP_PlayerManager : MonoBehaviour
{
    [HideInInspector]
    public GP_GameManager gm;
    [HideInInspector]
    public Rigidbody playerRigidbody;
    [HideInInspector]
    public BoxCollider playerCC;
    [HideInInspector]
    public GameObject playerGround, playerTrail, playerShield;
    public Transform leftHand, rightHand;

    void Awake()
    {
        playerInitialize();
    }

    /// <summary>
    /// Puts a copy of the selected weapon in each assigned hand, at the hand's origin with no
    /// rotation and 0.4 scale.
    /// </summary>
    void setWeapon()
    {
        if (leftHand != null)
        {
            GameObject WeaponPrefab = Instantiate(Resources.Load("Prefab/Item/WEAPON_" + GP_MainManager.Instance.myData.weaponIndex) as GameObject);
            WeaponPrefab.transform.parent = leftHand;
            WeaponPrefab.transform.localScale = Vector3.one * .4f;
            WeaponPrefab.transform.localPosition = Vector3.zero;
            WeaponPrefab.transform.localEulerAngles = Vector3.zero;
        }
        if (rightHand != null)
        {
            GameObject WeaponPrefab = Instantiate(Resources.Load("Prefab/Item/WEAPON_" + GP_MainManager.Instance.myData.weaponIndex) as GameObject);
            WeaponPrefab.transform.parent = rightHand;
            WeaponPrefab.transform.localScale = Vector3.one * .4f;
            WeaponPrefab.transform.localPosition = Vector3.zero;
            WeaponPrefab.transform.localEulerAngles = Vector3.zero;
        }
    }

    /// <summary>
    /// Adds a Rigidbody and BoxCollider only when they are missing; a new Rigidbody gets frozen
    /// rotation and mass 10. The collider is always reset to a flat 3 by 0.2 by 2 box at the
    /// centre.
    /// </summary>
    public void playerInitialize()
    {
        if (gm != null)
        {
            gm.playerIsJumping = true;    //이 초기화는 플레이어 컨트롤 시간 타이머에서도 작동해야 하므로 게임 씬에서 작동하도록 함

        }
        playerRigidbody = GetComponent<Rigidbody>();
        if (playerRigidbody == null)
        {
            playerRigidbody = gameObject.AddComponent<Rigidbody>();
            playerRigidbody.freezeRotation = true;
            playerRigidbody.mass = 10;
        }
        playerCC = GetComponent<BoxCollider>();
        if (playerCC == null)
        {
            playerCC = gameObject.AddComponent<BoxCollider>();
        }
        playerCC.center = Vector3.zero;
        playerCC.size = new Vector3(3, 0.2f, 2);

        GetComponent<Animator>().runtimeAnimatorController = Resources.Load("Animators/playerAnimator") as RuntimeAnimatorController;

        setWeapon();
    }
    /// <summary>
    /// Replaces any current shield; shieldAmount picks the prefab by suffix, and zero or less
    /// leaves the player without one.
    /// </summary>
    public void shieldMaker(int shieldAmount)
    {
        if (playerShield != null)
        {
            Destroy(playerShield);
        }
        if (shieldAmount > 0)
        {
            playerShield = Instantiate(Resources.Load("Prefab/SHIELD_" + shieldAmount) as GameObject, transform);
            playerShield.transform.localPosition = new Vector3(0, 8f, 0);
            playerShield.transform.localEulerAngles = new Vector3(0, 270, 0);
        }
    }

    public void playerTrailMaker()
    {
        playerTrail = Instantiate(Resources.Load("Prefab/TrailRenderer/TrailItem_" + GP_MainManager.Instance.myData.effectIndex) as GameObject, transform);
        playerTrail.transform.localPosition = Vector3.zero;
        playerTrail.transform.localScale = Vector3.one;
        // The trail keeps one second of history.
        playerTrail.GetComponent<TrailRenderer>().time = 1f;
    }


    void OnCollisionEnter(Collision collision)
    {
        if (gm != null && gm.playerState != GP_GameManager.ControlState.Die)
        {
            // Enemies, ground and coins count only while the player is jumping.
            if (gm.playerIsJumping)
            {
                if (collision.gameObject.name.Contains("ENEMY"))
                {
                    gm.updateEnemyCoin(true);
                    collision.gameObject.GetComponent<GP_EnemyManager>().enemyKill();
                    collision.transform.parent = null;
                    gm.skinnedObjectExplodeGround(collision.transform);

                }
                // Landing: gravity is turned off and the player is parented to the ground's parent
                // so it moves with it. That parent's MeshCollider is disabled before enemy search,
                // gear timer and map setup run.
                if (collision.gameObject.name.Contains("gCollider"))
                {
                    this.playerGround = collision.gameObject;
                    gm.playerIsJumping = false;
                    playerRigidbody.useGravity = false;
                    this.transform.parent = collision.gameObject.transform.parent;
                    transform.parent.GetComponent<MeshCollider>().enabled = false;
                    gm.playerFindEnemy();
                    gm.StartGearTimer();
                    gm.mapInit();
                }
                if (collision.gameObject.name.Contains("COIN"))
                {
                    gm.updateStageCoin();
                    collision.gameObject.GetComponent<GP_ObjectManager>().getCoin();
                    collision.transform.parent = null;
                }
            }
            // Touching a gear kills at any time; otherwise any collision below height 0 does.
            if (collision.gameObject.name.Contains("GEAR"))    //플레이어가 기어에 닿음
            {
                GP_MainManager.Instance.playSound("SOUND_JUMP_DEAD");
                setPlayerDie();
            }
            else if (transform.position.y < 0)
            {
                GP_MainManager.Instance.playSound("SOUND_JUMP_DEAD");
                setPlayerDie();
            }
        }
    }

    void Update()
    {
        if (gm != null && gm.playerState != GP_GameManager.ControlState.Die)
        {
            // After landing, with gravity off, dropping below 2.5 ends the game.
            if (transform.position.y < 2.5f && !gm.playerIsJumping)
            {
                GP_MainManager.Instance.playSound("SOUND_JUMP_DEAD");
                setPlayerDie();
            }
        }
    }

    public void setPlayerDie()
    {
        GP_MainManager.Instance.stopSound("BGM_" + gm.bgmIndex);
        GP_MainManager.Instance.playSound("SOUND_DEAD");
        // Setting Die turns off the collision and Update checks, so they cannot call this again.
        gm.playerState = GP_GameManager.ControlState.Die;
        gm.setLightColor(Color.gray);
        gm.playerIsJumping = false;
        gm.skinnedObjectExplodeGround(transform);
        gm.GearTimer.text = "GAME OVER";
        // Stops every coroutine running on gm before the continue mode is set up.
        gm.StopAllCoroutines();
        GameObject fxObject = Instantiate(Resources.Load("Prefab/FX/GP_FX_PLAYER_DESTROY") as GameObject);
        fxObject.transform.position = new Vector3(this.transform.position.x, this.transform.position.y + 3f, this.transform.position.z);
        Destroy(fxObject, fxObject.GetComponent<ParticleSystem>().main.duration);

        gm.SetCountinueMode();
    }

}
