/*
 * Keeps named counters in Preference under "Achi_" plus the key. When a counter reaches a target's
 * Count, it unlocks that target once by saving "AchiDone_" plus DoneKey, marking its UI row and
 * showing a popup. Start links the UI rows under AchiUIMother by DoneKey and shows their saved
 * state. ResetAchievement deletes both keys for every target.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class AchievementTarget {
    public string Key;          //計數的名稱
    public int Count = 1;       //達成所需次數
    public string DoneKey;      //成就名稱
}

public class AchievementManager : MonoBehaviour {
    public List<AchievementTarget> Targets;
    public Transform AchiUIMother;          //成就框中的項目
    public Dictionary<string, AchievementElement> AchiUIList = new Dictionary<string, AchievementElement>();

    void Start() {
        for (int i = 0; i < AchiUIMother.childCount; i++) {
            AchievementElement AE = AchiUIMother.GetChild(i).GetComponent<AchievementElement>();
            if (AE != null) {
                AchiUIList[AE.DoneKey] = AE;
                AE.Active = Preference.Has("AchiDone_" + AE.DoneKey);
            }
        }
    }

    public int Get(string Key) {
        // A counter that was never set reads as 0.
        return int.Parse(Preference.Get("Achi_" + Key, "0"));
    }

    public void Set(string Key, int Val) {
        Preference.Set("Achi_" + Key, Val.ToString());
        Preference.Save();
        CheckTarget(Key);
    }

    public void SetAdd(string Key, int Val) {
        Set(Key, Get(Key) + Val);
    }

    private void CheckTarget(string Key) {
        foreach (AchievementTarget T in Targets) {
            // Each target fires once, the first time its counter reaches Count. With Count 3,
            // calling SetAdd(Key, 1) three times unlocks it on the third call.
            if (T.Key != Key || Get(Key) < T.Count || Preference.Has("AchiDone_" + T.DoneKey)) continue;
            Preference.Set("AchiDone_" + T.DoneKey, "Done");
            Preference.Save();
            if (AchiUIList.ContainsKey(T.DoneKey)) AchiUIList[T.DoneKey].Active = true;
            GameManager.GM.UIClickScp.ShowAchievement(T);
        }
    }

    public void ResetAchievement() {
        foreach (AchievementTarget T in Targets) {
            Preference.Delete("Achi_" + T.Key);
            Preference.Delete("AchiDone_" + T.DoneKey);
        }
        Preference.Save();
        foreach (AchievementElement AE in AchiUIList.Values) {
            AE.Active = false;
        }
    }
}
