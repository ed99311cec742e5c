/*
 * Runs one enemy's health and charge bars and its attack loop. Start randomizes HP, sizes the two
 * spawned bars, makes them ignore raycasts and hides them. trackPlayerStart turns the enemy toward
 * the player, shows the bars and starts chargeAttack, which fires a shot whenever the charge bar
 * fills. energyUpdate applies damage and, at zero HP, stops charging, fades and destroys the bars
 * and calls player.gm.destroyEnemy. The other methods read the bars, so Start must run before
 * them.
 */
using System.Collections;
using UnityEngine;
using EnergyBarToolkit;

public class GP_EnemyManager : MonoBehaviour {

	[HideInInspector]
	public GP_PlayerManager player;
	[HideInInspector]
	public bool isTrackPlayer;

	public int HP = 10;
	public int SP = 100;

	public EnergyBarSpawnerUGUI spawner_HP;
	public EnergyBarSpawnerUGUI spawner_SP;
	public int weaponIndex;

	private EnergyBar enBar_HP;
	private EnergyBar enBar_SP;
	private bool isCharging;

	private void Start(){
		// The integer Range excludes its upper bound, so a starting HP of 10 becomes a value from
		// 10 to 19.
		HP = UnityEngine.Random.Range (HP, HP + 10);

		enBar_HP = spawner_HP.instance.GetComponent<EnergyBar> ();
		enBar_HP.valueMin = 0;
		enBar_HP.valueMax = HP;
		enBar_HP.valueCurrent = HP;

		// Turning off raycastTarget keeps the bar graphics from catching UI clicks or touches.
		foreach (UnityEngine.UI.Graphic g in enBar_HP.GetComponentsInChildren<UnityEngine.UI.Graphic>()) {
			g.raycastTarget = false;
		}
		enBar_HP.gameObject.SetActive (false);

		enBar_SP = spawner_SP.instance.GetComponent<EnergyBar> ();
		enBar_SP.valueMin = 0;
		enBar_SP.valueMax = SP;
		enBar_SP.valueCurrent = 0;

		foreach (UnityEngine.UI.Graphic g in enBar_SP.GetComponentsInChildren<UnityEngine.UI.Graphic>()) {
			g.raycastTarget = false;
		}
		enBar_SP.gameObject.SetActive (false);
	}

	public void energyUpdate(int _damage){
		iTween.ShakePosition (Camera.main.gameObject, Vector3.one / 10, 0.2f);

		HP = HP - _damage;
		// Negative HP is clamped, for example HP 3 with damage 5 gives 0. Clearing isCharging
		// makes chargeAttack stop at its next check.
		if (HP < 1) {
			HP = 0;
			isCharging = false;
		}
		enBar_HP.valueCurrent = HP;

		if (HP == 0) {
			enBar_SP.valueCurrent = 0;
			iTween.ColorTo (enBar_HP.gameObject, Color.clear, 0.5f);
			iTween.ColorTo (enBar_SP.gameObject, Color.clear, 0.5f);
			enBarDestroy ();
			player.gm.destroyEnemy ();
		}
	}

	public void enBarDisable(){
		enBar_HP.gameObject.SetActive (false);
		enBar_SP.gameObject.SetActive (false);
	}

	public void enBarDestroy(){
		GameObject cloneBoom = 
			Instantiate (Resources.Load ("Prefab/FX/GP_FX_ENEMY_DESTROY") as GameObject);
		cloneBoom.transform.position = new Vector3 (transform.position.x,
			transform.position.y + 3, transform.position.z);
		Destroy (cloneBoom, cloneBoom.GetComponent<ParticleSystem> ().main.duration);

		Destroy (enBar_HP.gameObject, 0.4f);
		Destroy (enBar_SP.gameObject, 0.4f);
	}

	public void enemyKill(){
		iTween.ShakePosition (Camera.main.gameObject, Vector3.one / 10, 0.2f);

		// Unlike energyUpdate, this does not call player.gm.destroyEnemy.
		HP = 0;
			enBar_HP.valueCurrent = HP;
			iTween.ColorTo (enBar_HP.gameObject, Color.clear, 0.5f);
			iTween.ColorTo (enBar_SP.gameObject, Color.clear, 0.5f);
			enBarDestroy ();
	}

	public void trackPlayerStart(){
		trackPlayer ();
		isCharging = true;
		enBar_HP.gameObject.SetActive (true);
		enBar_SP.gameObject.SetActive (true);

		StartCoroutine (chargeAttack ());
	}

	public void trackPlayer(){
		if (player != null) {
			Debug.Log ("TRACK START");
			// The enemy's own height is used so that it only turns around the vertical axis.
			Vector3 setPos = new Vector3 (player.transform.position.x, transform.position.y, player.transform.position.z);
			transform.LookAt (setPos);
		}
	}

	IEnumerator chargeAttack(){
		// Each step adds 1 and then waits 0.01 seconds, so an SP of 100 takes about 100 steps. If
		// charging stops, the loop exits without firing.
		while (enBar_SP.valueCurrent != enBar_SP.valueMax) {
			if (isCharging) {
				enBar_SP.valueCurrent += 1;
				yield return new WaitForSeconds (0.01f);
			} else {
				yield break;
			}
		}
		enBar_SP.valueCurrent = 0;

		// When this returns true, a new charge cycle starts. This run still goes on to fire its
		// shot.
		if (player.gm.updateShieldState (false))
			StartCoroutine (chargeAttack ());

		iTween.ShakePosition (Camera.main.gameObject, Vector3.one, 0.5f);

		if (player != null) {
			GameObject cloneBoom = 
				Instantiate (Resources.Load ("Prefab/FX/GP_FX_ENEMY_SHOT_0") as GameObject);
			cloneBoom.transform.position = new Vector3 (player.transform.position.x, player.transform.position.y + 3, player.transform.position.z);
			Destroy (cloneBoom, cloneBoom.GetComponent<ParticleSystem> ().main.duration);
		}

		yield return null;
	}
}
