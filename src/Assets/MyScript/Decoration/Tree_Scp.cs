/*
 * Gives each tree's animator a random playback speed from 0.1 to 0.3.
 */
using UnityEngine;
public class Tree_Scp : DecorationBehaviour
{
    void Start()
    {
        if (Ani != null)
        {
            Ani.speed = Random.Range(0.1f, 0.3f);
        }
    }
}
