/*
 * IsBattery reads and sets whether this object is active.
 */
using UnityEngine;

public class BatteryAndTime : MonoBehaviour {
    //電力提示
    public bool IsBattery {
        get { return gameObject.activeSelf; }
        set { gameObject.SetActive(value); }
    }
}
