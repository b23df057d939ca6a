/*
 * Holds one decoration's map settings and turns them into a scene object. Setting Path loads the
 * model, CreateDecoration spawns it under the cell at Pos and registers it with that cell and the
 * map's list, and RemoveDecoration takes it off the cell and destroys it.
 */
using UnityEngine;

/// <summary>
/// 地圖上的裝飾資料，用於建立與移除裝飾
/// </summary>
public class DecorationObject
{
    public enum DecType
    {
        Item,
        NPC
    }
    public DecType Type;
    string _Path;
    public string Path
    {
        get { return _Path; }
        set
        {
            _Path = value;
            // The model is loaded as soon as Path is set. If the load returns null,
            // CreateDecoration gives null.
            Model = Resources.Load<GameObject>(value);
        }
    }
    public GameObject Model;
    public CellPos Pos;
    public int FaceTo;
    public bool CanAcross;
    public float Fly;
    public float Forward;
    public float Scale = 1f;
    public float Display = 1f;
    public bool Hide;
    DecorationBehaviour DecB;

    public DecorationBehaviour CreateDecoration()
    {
        // Display acts as a spawn chance against Random.value in [0, 1]. At 1 it never skips, and
        // at 0.25 it spawns about a quarter of the time.
        if (Model == null || Random.value > Display)
        {
            return null;
        }
        CellBehaviour CB = Pos.CellBehaviour;
        GameObject Obj = Object.Instantiate(Model);
        Obj.name = Model.name;
        Obj.transform.SetParent(CB.transform);
        Obj.transform.localPosition = Vector3.zero;

        // The prefab must carry a DecorationBehaviour. DecB keeps only the latest spawn, and
        // RemoveDecoration acts on that one.
        DecB = Obj.GetComponent<DecorationBehaviour>();
        DecB.DecObj = this;
        DecB.MotherCB = CB;
        DecB.Face = FaceTo;
        DecB.Scale = Scale;
        DecB.Fly = Fly;
        DecB.Forward = Forward;
        DecB.Hide = Hide;
        DecB.CanAcross = CanAcross;

        CB.CellDecorationEvent.Add(DecB);
        GameManager.GM.MapingScp.DecorationList.Add(Obj);
        return DecB;
    }

    public void RemoveDecoration()
    {
        DecB.MotherCB.CellDecorationEvent.Remove(DecB);
        Object.Destroy(DecB.gameObject);
    }
}
