/*
 * Setting Active switches the row title's key between "Achi_" plus DoneKey and "Achi_Locked".
 */
using UnityEngine;

public class AchievementElement : MonoBehaviour {
    public string DoneKey;
    public LocalLanguage Title;

    private bool _Active;
    public bool Active {
        get { return _Active; }
        set {
            _Active = value;
            Title.SetKey(value ? "Achi_" + DoneKey : "Achi_Locked");
        }
    }
}
