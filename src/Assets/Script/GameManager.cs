/*
 * Central scene singleton that other scripts reach through GameManager.GM. Awake publishes the
 * instance and creates the shared Maps and language setter. It then sorts the screen's physical
 * diagonal into a size class, applies per-platform lighting, battery and click-area settings,
 * scales the click area by size class and sets the frame rate. Other components call its helpers
 * for notices, delayed activation, achievements and value-ball materials. Focus and pause
 * callbacks, which do nothing on iPad and PC, show a continue panel while the app is paused and
 * restore TargetVsync when it returns.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;

public class GameManager : MonoBehaviour {
    [HideInInspector]
    public const int CellSideCount = 6;
    [HideInInspector]
    public const int MoveBarrierHeight = 8;
    [HideInInspector]
    public const float CameraPosY = 10;
    /// <summary>
    /// Static instance assigned in Awake; it is null until this object's Awake has run, so other
    /// components should read it in Start or later.
    /// </summary>
    public static GameManager GM;
    //設備狀態宣告
    [SerializeField]
    public DeviceSizeList DeviceSizeSelect;
    [HideInInspector]
    public PlatformList PlatformSelect;

    //物件宣告
    [Space]
    public MainCharScript MainCharScp;
    public Maping MapingScp;
    public UI_Click UIClickScp;
    public MapGateScript MapGateScp;
    public TouchEvent TouchScp;
    public Gyro GyroScp;
    public NPCUI NPCUIScp;
    public BatteryAndTime BatteryScp;
    public LocalLanguageSetter LocalLanguageSetterScp;
    public AchievementManager AchiManagerScp;
    public AudioManager AudioScp;

    public Maps Maps;

    public SavingPower SavingPowerScp;

    //場景宣告
    [Space]
    public Camera MainCam;
    public GameObject MainChar;

    //格子種類宣告
    [Space]
    [HideInInspector]
    public CellBehaviour MainCell;     //用於座標資訊(檢查用)
    public SpriteRenderer CellDot;

    //紀錄相關
    [Space]
    [HideInInspector]
    public CellPos[] LookIndex;                 //擁有4個狀態：上下左右
    [HideInInspector]
    public int NowIndex;                        //[width]*NowIndex
    [HideInInspector]
    public float CamAngle;

    [HideInInspector]
    public bool IsStartRotating;                //是否有在旋轉中

    //本機物件宣告
    public GameObject LookPoint;                //相機看的點
    public GameObject[] MapIndex;               //小地圖
    public GameObject SoundDiv;                 //音效總開關
    //新遊戲畫面設定
    [Space]
    public GameObject GameDiv;
    /// <summary>
    /// The setter runs GameCheck before storing the value, so the three linked objects are switched
    /// even when the value does not change.
    /// </summary>
    public bool IsGaming{
        get{
            return _IsGaming;
        }
        set{
            GameCheck(value);
            _IsGaming = value;
        }
    }
    private bool _IsGaming;
    public Image CamFade;
    public GameObject Base;
    public GameObject BackPic;
        [HideInInspector][Space]
    public bool MapReady;

    //特效區
    [Space]
    public GameObject[] ValueBallPrefab;
    public Material[] Material_PN;
        [HideInInspector][Space]
    public GameObject[] MachinePrefab;
        [HideInInspector]
    public Material[] MachineMat;
    
        //主題
        [HideInInspector]
        [Space]
        public int MapTheme = -1;

    //RePause介面
    public CanvasGroup AppContinueDiv;

    //DarkMod
    [HideInInspector]
    public float Am_Filter_Alpha;

    //TestUseValue
    private Vector3 Vel;

    /// <summary>
    /// Frame rate restored whenever the app regains focus. Awake assigns VSyncFrame from this value
    /// after PlatformSetting has run, so any rate set there is replaced.
    /// </summary>
    [HideInInspector]
    public int TargetVsync;         //解鎖幀數
    private int _VSyncFrame;
    /// <summary>
    /// 30 and 60 map to vSyncCount 2 and 1. Any other value turns vSync off and uses
    /// targetFrameRate instead, for example 90 on desktop or 1 while paused. The raw value is
    /// stored in every case.
    /// </summary>
    public int VSyncFrame{
        get{
            return _VSyncFrame;
        }
        set{
            if(value == 30){
                UnityEngine.QualitySettings.vSyncCount = 2;
            } else if (value == 60) {
                UnityEngine.QualitySettings.vSyncCount = 1;
            } else {
                UnityEngine.QualitySettings.vSyncCount = 0;
                UnityEngine.Application.targetFrameRate = value;
            }
            _VSyncFrame = value;
        }
    }

    //Debug
    [SerializeField]
    private Text PhysicTxt;

    /// <summary>
    /// Order matters here. GM must be set before anything reads it, and the size class from
    /// ScreenSizeSetting must exist before SetScalers and SizeSetting use it. SizeSetting runs
    /// after PlatformSetting, so its Hole scale replaces the 1.4 set for PC and OSX.
    /// </summary>
    void Awake() {
        GM = this;                          //GameManager類別宣告
        Maps = new Maps();
        LocalLanguageSetterScp = new LocalLanguageSetter();   //初始化
        // The platform is fixed here, so as written only the Android branch of PlatformSetting
        // runs.
        PlatformSelect = PlatformList.Android;

        ScreenSizeSetting();                //螢幕大小設定
        PlatformSetting();                  //設備設定
        UIClickScp.SetScalers(DeviceSizeSelect);
        SizeSetting();                      //地圖相關物件大小設定

        //遊戲部分
        TargetVsync = 60;
        VSyncFrame = TargetVsync;
    }

    // Use this for initialization
    void Start() {
        // Replaces any inspector-assigned MainCharScp with the component found on MainChar.
        MainCharScp = MainChar.GetComponent<MainCharScript>();
    }

    void ScreenSizeSetting() {
        // Diagonal in inches is the pixel diagonal divided by dots per inch. For example,
        // 1080x1920 at 440 dpi gives about 2203/440 ≈ 5.0, which falls into M. Unity reports a dpi
        // of 0 when it is unknown, which makes s infinite and selects XL.
        float s = Mathf.Sqrt(Screen.width*Screen.width + Screen.height*Screen.height)/Screen.dpi;
        float ratio = (float)Screen.height/(float)Screen.width;
        PhysicTxt.text = s.ToString() + "''　" + Screen.width + "px * " + Screen.height + "px　DPI: " + Screen.dpi;

        //設定成對應的大小
        if (s > 9) {                                //XL
            DeviceSizeSelect = DeviceSizeList.XL;
        } else if (s > 7) {                         //L
            DeviceSizeSelect = DeviceSizeList.L;
        } else if (s > 4) {                         //M
            DeviceSizeSelect = DeviceSizeList.M;
        } else if (s > 0) {                       //S
            DeviceSizeSelect = DeviceSizeList.S;
        }

        //撇設定大小 & 旋轉角度
        if (ratio < 1.34f) {
            GyroScp.V_max = 75f;
        } else {
            GyroScp.V_max = 60f;
        }
    }

    void PlatformSetting() {
        // Each branch sets the main scene light, the dark-mode filter alpha and whether battery
        // info is shown. The desktop branches also enlarge the click Hole and request 90 fps, both
        // of which Awake later overrides.
        switch ((int)PlatformSelect) {
            case (int)PlatformList.PC:
                //設定燈光
                MapingScp.SceneLight[0].intensity = 0.9f;     //方向光亮度
                MapingScp.SceneLight[0].shadowBias = 0;     //陰影位置
                MapingScp.SceneLight[0].shadows = LightShadows.Soft;

                //DarkMod
                Am_Filter_Alpha = 0.5f;

                //電力提示直打叉
                BatteryScp.IsBattery = false;

                //增加點選判定
                UIClickScp.Hole.transform.localScale = Vector3.one * 1.4f;
                VSyncFrame = 90;
                break;
            case (int)PlatformList.OSX:
                //設定燈光
                MapingScp.SceneLight[0].intensity = 0.5f;     //方向光亮度
                MapingScp.SceneLight[0].shadowBias = 0;     //陰影位置
                MapingScp.SceneLight[0].shadows = LightShadows.Soft;

                //DarkMod
                Am_Filter_Alpha = 0.5f;

                //電力提示直打叉
                BatteryScp.IsBattery = false;

                //增加點選判定
                UIClickScp.Hole.transform.localScale = Vector3.one * 1.4f;
                VSyncFrame = 90;
                break;

            case (int)PlatformList.Android:
                MapingScp.SceneLight[0].intensity = 0.5f;     //方向光亮度

                //陰影
                MapingScp.SceneLight[0].shadowBias = 1.02f;     //陰影位置

                //DarkMod
                Am_Filter_Alpha = 1;

                //電力提示直打叉
                BatteryScp.IsBattery = true;
                break;
            case (int)PlatformList.iPad:
                MapingScp.SceneLight[0].intensity = 0.5f;     //方向光亮度

                //陰影
                MapingScp.SceneLight[0].shadowBias = 1.02f;     //陰影位置

                //DarkMod
                Am_Filter_Alpha = 1;

                //電力提示直打叉
                BatteryScp.IsBattery = false;

                //Shadow Mod on
                MapingScp.SceneLight[0].shadows = LightShadows.Soft;
                break;
        }
    }

    public void SizeSetting(){
        // The default case covers S. The Hole scale grows with the size class (1, 1.2, 1.3, 1.7),
        // and XL also turns on soft shadows for the main light.
        switch ((int)DeviceSizeSelect) {
            default:
                UIClickScp.Hole.transform.localScale = Vector3.one * 1f;
                break;
            case (int)DeviceSizeList.M:
                UIClickScp.Hole.transform.localScale = Vector3.one * 1.2f;
                break;
            case (int)DeviceSizeList.L:
                UIClickScp.Hole.transform.localScale = Vector3.one * 1.3f;
                break;
            case (int)DeviceSizeList.XL:
                UIClickScp.Hole.transform.localScale = Vector3.one * 1.7f;
                //亮度
                MapingScp.SceneLight[0].shadows = LightShadows.Soft;
            break;
        }
    }

    /// <summary>
    /// Objects shown only while a game is running.
    /// </summary>
    private void GameCheck(bool bln){
        CamFade.gameObject.SetActive(bln);
        SoundDiv.SetActive(bln);
        this.LookPoint.SetActive(bln);
    }

    /// <summary>
    /// On regaining focus during a game, the game resumes through the UI. The frame rate is
    /// restored even outside a game, which undoes the 1 fps set while paused.
    /// </summary>
    private void OnApplicationFocus(bool hasFocus) {
        if (PlatformSelect == PlatformList.iPad || PlatformSelect == PlatformList.PC) return;
        if(hasFocus){   //浮到上方時
            //接續上次遊戲
            if (IsGaming) {
                UIClickScp.AppContinue();
            }
                VSyncFrame = TargetVsync;
        }
    }

    /// <summary>
    /// When paused mid-game, touch input is disabled, the game panel is hidden and the continue
    /// panel is shown fully opaque. The frame rate drops to 1 whether or not a game is running.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus) {
        if (PlatformSelect == PlatformList.iPad || PlatformSelect == PlatformList.PC) return;
        if(pauseStatus){
            if (IsGaming) {
            	TouchScp.TouchCheck = false;
                GameDiv.SetActive(false);
                AppContinueDiv.alpha = 1;
                AppContinueDiv.gameObject.SetActive(true);
            }
            VSyncFrame = 1;
        }
    }

    /// <summary>
    /// 自行呼叫
    /// </summary>
    /// <param name="T"></param>
    public void Noti(string T, float DelayTime = 10){
        UIClickScp.Noti(T, DelayTime);
    }
    /// <summary>
    /// Changes the active state after Delay seconds through a coroutine on this component, so the
    /// change never happens if this object is disabled or destroyed first.
    /// </summary>
    public void Set_Act(GameObject Obj, bool IsAct, float Delay) {
        StartCoroutine(Set_Act_IE(Obj, IsAct, Delay));
    }
    private IEnumerator Set_Act_IE(GameObject Obj, bool IsAct, float Delay) {
        yield return new WaitForSeconds(Delay);
        Obj.SetActive(IsAct);
    }

    /// <summary>
    /// 成就用
    /// </summary>
    /// <param name="Str"></param>
    /// <param name="Val"></param>
    public void AchiAdd(string Str, int Val = 1){
        GM.AchiManagerScp.SetAdd(Str,Val);
    }
    public void AchiSet(string Str, int Val = 1) {
        GM.AchiManagerScp.Set(Str, Val);
    }
    /// <summary>
    /// Sets the counter to 1 only while its value is 0 or less, so repeated calls record the
    /// achievement once.
    /// </summary>
    public void AchiAddOnce(string Str) {
        if (GM.AchiManagerScp.Get(Str) <= 0) {
            GM.AchiManagerScp.Set(Str, 1);
        }
    }

    /// <summary>
    /// 修改ValueBall材質的副函式
    /// </summary>
    /// <param name="MyVB"></param>
    /// <param name="value"></param>
    public void SetValueBallMat(GameObject MyVB, int value) {
        // Walks the children recursively: a child with a MeshRenderer is recoloured, and a child
        // without one is searched further. When value > 0, body parts get material 0 and the
        // "Ring" child gets material 1's colour; otherwise the two are swapped. The Ring uses its
        // own material instance at alpha 0.8, while the other parts get the shared material asset.
        Transform t = MyVB.transform;
        for (int i = 0; i < t.childCount; i++) {
            MeshRenderer MR = t.GetChild(i).GetComponent<MeshRenderer>();
            if (MR != null)
            {
                if(t.GetChild(i).name == "Ring") {
                    Color C = Material_PN[value > 0 ? 1:0].color;
                    C.a = 0.8f;
                    MR.material.color = C;
                } else {
                    MR.sharedMaterial = Material_PN[value > 0 ? 0:1];
                }
            } else {
                SetValueBallMat(t.GetChild(i).gameObject, value);
            }
        }
    }

    public enum DeviceSizeList : int{
        S,M,L,XL
    }
    public enum PlatformList : int{
        Android,iPad, PC, OSX 
    }
}
