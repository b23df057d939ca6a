/*
 * Shows a localized string in a UI Text. The first time Key is assigned, either from the
 * serialized SetterKey in Start or through SetKey, FreshText is subscribed to the shared setter's
 * LocalFunc. From then on the text refreshes whenever a language file loads, and OnDestroy
 * unsubscribes. The static Setter is filled in by the LocalLanguageSetter constructor, which must
 * have run before any key is set.
 */
using UnityEngine;
using UnityEngine.UI; 

public class LocalLanguage : MonoBehaviour {
    //一些宣告
    [SerializeField]
    private string SetterKey;    //語言key
    public static LocalLanguageSetter Setter;         //全體共用

    //初始化
    public Text TargetText;     //文字物件(預設抓自己的Text物件)
    private string _Key;
    private string DefaultTxt;
    private bool IsInitialized = false;

    //屬性宣告
    public string Key{
        get{
            return _Key;
        }
        set{
            _Key = value;
            if (!IsInitialized) Initialize();
            // The text is refreshed only when the key is known, so an unknown key leaves the Text
            // showing whatever it had.
            bool b = Setter.LanguageString.ContainsKey(_Key);
            if (b) FreshText();
        }
    }

    // Use this for initialization
    void Start () {
        // An empty serialized key leaves the component idle until SetKey is called.
        if (SetterKey != string.Empty) {
            Key = SetterKey;
        }
    }

    /// <summary>
    /// 呼叫及開始
    /// </summary>
    void Initialize () {
        if (TargetText == null) {
            TargetText = GetComponent<Text>();
        }  
        // Subscribes once, because IsInitialized guards every call to Initialize.
        Setter.LocalFunc += FreshText;           //向大家報名
        FreshText();
        IsInitialized = true;
    }

    void OnDestroy() {
        // Runs even if Initialize never ran; removing a handler that is not in the delegate has no
        // effect.
        Setter.LocalFunc -= FreshText;
    }

    /// <summary>
    /// 給非Awake時使用
    /// </summary>
    /// <param name="K"></param>
    /// <returns></returns>
    public bool SetKey(string K) {
        if (!IsInitialized) Initialize();
        // Reports whether K exists in the currently loaded table at the time of the call.
        bool b = Setter.LanguageString.ContainsKey(K);
        Key = K;
        return b;
    }
    /// <summary>
    /// 給非Awake時使用
    /// </summary>
    /// <param name="K"></param>
    /// <returns></returns>
    public bool SetKey(string K,string _DefaultTxt) {
        bool b = SetKey(K);
        // The default is stored after SetKey has already refreshed, so it is applied directly here
        // when the key is missing, and by FreshText on later language reloads.
        DefaultTxt = _DefaultTxt;
        if (b == false) TargetText.text = _DefaultTxt;
        return b;
    }

    /// <summary>
    /// 更新字串副函式
    /// </summary>
    private void FreshText() {
        //防呆
        if (Key == string.Empty) {
            return;  
        }
        if (Key == null) {
            return;
        }
        // When the key is missing and no default was given, the previous text stays.
        if (Setter.LanguageString.ContainsKey(Key)) {
            string T = Setter.LanguageString[Key];
            TargetText.text = T;
        } else if(DefaultTxt != null) {
            TargetText.text = DefaultTxt;
        }
    }

}
