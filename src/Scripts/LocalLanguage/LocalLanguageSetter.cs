/*
 * Holds the current language's key-to-string table and the multicast LocalFunc that LocalLanguage
 * components subscribe to. Setting NowLanguage to a non-negative index loads the TextAsset named
 * by LanguageNameList from Resources/LocalLanguage. The file is parsed with Inf into
 * LanguageString, and LocalFunc is invoked so every subscriber refreshes. The constructor
 * registers itself as LocalLanguage.Setter and loads index 0.
 */
using UnityEngine;
using System.Collections.Generic;

public class LocalLanguageSetter {
    public delegate void LocalSetFunc();        //各腳本的重新正名結婚函式
    public LocalSetFunc LocalFunc;              //結婚證書

    public static LocalLanguageSetter Setter;         //結婚申請人
    public Dictionary<string,string> LanguageString;           //語言本

    //初始化
    private int _NowLanguage = -1;
    public List<string> LanguageNameList;           //用於讀取檔案的檔名對照表

    public LocalLanguageSetter() {
        LanguageString = new Dictionary<string, string>();
        // -1 means nothing is loaded, and negative values skip loading; this also lets
        // SetLanguage(0) below see a different index and load the first file.
        NowLanguage = -1;
        LanguageNameList = new List<string>();

        //语言
        LanguageNameList.Add("zh-tw");
        // The list order defines the indexes: 0 is zh-tw and 1 is en.
        LanguageNameList.Add("en");

        LocalLanguage.Setter = this;

        // EmptyFunc keeps LocalFunc non-null, so invoking it does not throw when no LocalLanguage
        // has subscribed.
        LocalFunc = new LocalSetFunc(EmptyFunc);
        SetLanguage(0);
    }

    public int NowLanguage{                     //屬性目前語言
        get {
            return _NowLanguage;  
        }
        set{
            _NowLanguage = value;
            if (value >= 0) { 
                ReadLanguageList();             //讀取語言本
            }
        }
    }
    /// <summary>
    /// 沒事做用函式
    /// </summary>
    private void EmptyFunc(){}

    /// <summary>
    /// 讀取語言檔案
    /// </summary>
    private void ReadLanguageList(){
        // A fresh table is created on each load, so keys from the previous language do not linger.
        // If the file is missing, the table stays empty and no subscriber is notified.
        LanguageString = new Dictionary<string, string>();

        //用於判定語言檔存在的checker
        TextAsset TA = Resources.Load<TextAsset>("LocalLanguage/" + GetLanguage());
        if (TA != null) {
            Inf I = new Inf(TA.text, true);      //本地資訊解析物件
            //逐一解析其中內容
            foreach (var S in I.SourceDic) {
                LanguageString[S.Key] = S.Value;
            }
            LocalFunc();                        //呼叫每個人
        } else {
            Debug.LogError("無法讀取語言本");
        }
    }

    /// <summary>
    /// 用於更改語言的方法函式(用NowLanguage屬性，也會自動讀取語言本)
    /// </summary>
    /// <param name="Inx"></param>
    public void SetLanguage(int Inx){
        // Asking for the current index does nothing, so no reload happens.
        if (NowLanguage == Inx) {
            return;
        } else {
            NowLanguage = Inx;
        }
    }

    /// <summary>
    /// 回傳目前語言，用於找出檔名
    /// </summary>
    /// <returns></returns>
    public string GetLanguage(){
        // NowLanguage must be a valid index into LanguageNameList here.
        return LanguageNameList[NowLanguage];
    }
}
