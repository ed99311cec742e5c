/*
 * Handles a collected coin or shield. It plays a particle effect three units above the object,
 * shakes the main camera for 0.2 seconds and destroys the object.
 */
using UnityEngine;

public class GP_ObjectManager : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void getCoin()
    {
        Debug.Log("GET COIN UPDATE ROUTINE2");
        GameObject fxObject = Instantiate(Resources.Load("Prefab/FX/GP_FX_ENEMY_DESTROY") as GameObject);
        fxObject.transform.position = new Vector3(this.transform.position.x, this.transform.position.y + 3f, this.transform.position.z);
        // The effect object removes itself after its particle system's main duration.
        Destroy(fxObject, fxObject.GetComponent<ParticleSystem>().main.duration);
        iTween.ShakePosition(Camera.main.gameObject, Vector3.one / 10f, 0.2f);
        Destroy(this.gameObject);

    }
    public void getShield()
    {
        Debug.Log("GET SHIELD UPDATE ROUTINE2");
        GameObject fxObject = Instantiate(Resources.Load("Prefab/FX/GP_FX_SHIELD_DESTROY") as GameObject);
        fxObject.transform.position = new Vector3(this.transform.position.x, this.transform.position.y + 3f, this.transform.position.z);
        Destroy(fxObject, fxObject.GetComponent<ParticleSystem>().main.duration);
        iTween.ShakePosition(Camera.main.gameObject, Vector3.one / 10f, 0.2f);
        Destroy(this.gameObject);

    }
}
