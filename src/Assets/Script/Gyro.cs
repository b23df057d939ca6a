/*
 * Maps a 0..1 input to camera zoom and tilt. GyroAct blends the orthographic size between V_max
 * and V_min and the pitch between R_max and R_min, then passes both results to the camera pivot,
 * UI_Click and GameManager. Start calls it with 1, after GameManager's Awake may already have
 * changed V_max.
 */
using UnityEngine;

public class Gyro : MonoBehaviour {
    public GameManager GM;

    public bool IsViewGyro; //是否讀取手機陀螺儀

    //Using Camera
    private Camera Cam;
    private GameObject CamPoint;
    public bool LockGyro = true;
    [Range(0,1)]
    public float Gyro_testV = 1f;
    
    //field of view 最大 40, 最小 60
    [HideInInspector]
    public float V_min = 40f;
    [HideInInspector]
    public float V_max = 60f;

    //最小 60, 最大 45
    [HideInInspector]
    public float R_min = 60f;
    [HideInInspector]
    public float R_max = 45f;

    // Use this for initialization
    void Start() {
        Cam = GM.MainCam.GetComponent<Camera>();
        CamPoint = Cam.transform.parent.gameObject;
        GyroAct(1f);
    }

    public void GyroAct(float Value) {      //1~0 大c 小
        //改變鏡頭距離
        Cam.orthographicSize = GetP(Value,V_max,V_min);
        GM.UIClickScp.ViewRangeValue = GetP(Value,V_max,V_min);
        //改變視角
        float T = GetP(Value,R_max,R_min);
        CamPoint.transform.localRotation = Quaternion.Euler(T,0,0);
        GM.UIClickScp.ViewAngleValue = Quaternion.Euler(T,0,0);
        GM.CamAngle = T;
    }
    /// <summary>
    /// Returns the second argument when P is 1 and the third when P is 0. So GyroAct(1) gives size
    /// V_max (60) and tilt R_max (45), while GyroAct(0) gives 40 and 60.
    /// </summary>
    private float GetP(float P, float min, float max) {
        return ((1f-P) * (max - min) + min);
    }

}
