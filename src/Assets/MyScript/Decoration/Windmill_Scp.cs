/*
 * Gives the child Windmill/Y a random animation speed from 0.5 to 2 and a random starting X angle.
 */
using UnityEngine;
public class Windmill_Scp : DecorationBehaviour
{
    GameObject Y;
    void Start()
    {
        Y = transform.FindChild("Windmill").FindChild("Y").gameObject;
        Y.GetComponent<Animator>().speed = Random.Range(0.5f, 2f);
        Y.transform.localRotation = Quaternion.Euler(Random.Range(0, 360), 270, 0);
    }
}
