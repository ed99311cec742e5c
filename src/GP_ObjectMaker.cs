/*
 * When the marker starts, it spawns one object from Resources chosen by makerType: an enemy at a
 * random spot, a coin or a shield. Each object goes under the marker's parent, seven units up, at
 * half scale. None spawns nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GP_ObjectMaker : MonoBehaviour
{
    public enum ObjectType
    {
        None,
        Enemy,
        Item,
        Gold
    }
    public ObjectType makerType;

    [HideInInspector]
    public int EnemyIndex;
    [HideInInspector]
    public int maxEnemy = 5;

    // Use this for initialization
    void Start()
    {
        float tempRadius = 0;
        float tempAngle = 0;
        switch (makerType)
        {
            case ObjectType.None:
                break;

            case ObjectType.Enemy:
                // Picks a point in a disc whose radius is up to a third of the marker's z scale;
                // example localScale.z 6 gives a radius from 0 to 2, and an angle of π/2 puts the
                // point on the local z axis.
                tempRadius = Random.Range(0, (transform.localScale.z / 3));
                tempAngle = Random.Range(0, (Mathf.PI * 2));
                // EnemyIndex selects the enemy prefab by its name suffix.
                GameObject EnemyObject = Instantiate(Resources.Load("Prefab/Enemy/Enemy_" + EnemyIndex) as GameObject);
                EnemyObject.transform.parent = transform.parent;
                EnemyObject.transform.localPosition = new Vector3(tempRadius * Mathf.Cos(tempAngle), 7f, tempRadius * Mathf.Sin(tempAngle));
                EnemyObject.transform.localScale = Vector3.one * .5f;
                break;

            case ObjectType.Gold:
                GameObject GoldObject = Instantiate(Resources.Load("Prefab/Enemy/COIN") as GameObject);
                GoldObject.transform.parent = transform.parent;
                GoldObject.transform.localPosition = new Vector3(0, 7f, 0);
                GoldObject.transform.localScale = Vector3.one * .5f;
                break;

            case ObjectType.Item:
                GameObject ITEMObject = Instantiate(Resources.Load("Prefab/Enemy/SHIELD") as GameObject);
                ITEMObject.transform.parent = transform.parent;
                ITEMObject.transform.localPosition = new Vector3(0, 7f, 0);
                ITEMObject.transform.localScale = Vector3.one * .5f;
                break;
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
