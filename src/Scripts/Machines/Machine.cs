/*
 * Base class for cell machines. Initialize copies the cell's MachineType and the GameManager and
 * Maping references, then calls the subclass's InitializeMachine. Subclasses usually subscribe
 * there to MainCharScript events and call InitializeEvent to build the themed model. Helpers
 * compare the character's last two HistoryCell entries with this cell. SimpleKill removes this
 * instance's handlers from four character events, then destroys the model and the component.
 */
using UnityEngine;

[DisallowMultipleComponent]
public abstract class Machine : MonoBehaviour {
    public string Name;
    protected GameManager GM;
    protected Maping MP;
    protected int MachineType;
    public CellBehaviour CB;
    public GameObject Model;
    protected GameObject RealModel;
    public int FaceTo;

    //是否隱藏格子
    public bool CantSeeCell {
        get {
            return _CantSeeCell;
        }
        set {
            CB.YouCantSeeMe = value;
            _CantSeeCell = value;
        }
    }
    private bool _CantSeeCell;

    /// <summary>
    /// 初始化
    /// </summary>
    public void Initialize() {
        Name = GetType().Name;
        GM = GameManager.GM;
        MP = GM.MapingScp;
        // MachineType indexes MachinePrefab, MachineMat and Maping.Machines.
        MachineType = CB.MachineType;
        InitializeMachine();
    }

    protected void MachineName(string Name) {
        this.Name = Name;
    }

    public virtual void InitializeMachine() {
    }

    public virtual void Kill() {
        SimpleKill();
    }

    public virtual void Click() {
    }

    /// <summary>
    /// MakeModel must run before SetRealModel, which searches the new model's children. It hides
    /// the cell, and several subclasses set CantSeeCell back to false afterwards.
    /// </summary>
    protected void InitializeEvent() {
        MakeModel(true);
        SetRealModel();
    }

    /// <summary>
    /// 角色是否在此格上
    /// </summary>
    protected bool IsOnCell() {
        // HistoryCell[1] is the character's current cell and HistoryCell[0] the previous one.
        return GM.MainCharScp.HistoryCell[1] == CB;
    }
    protected bool IsOnCell(CellBehaviour _CB) {
        return GM.MainCharScp.HistoryCell[1] == _CB;
    }
    /// <summary>
    /// 角色上一步是否在此格上
    /// </summary>
    protected bool WasOnCell() {
        return GM.MainCharScp.HistoryCell[0] == CB;
    }
    protected bool IsNeighbor() {
        return CB.IsNeighbor(GM.MainCell.Pos);
    }

    /// <summary>
    /// 建立模型
    /// </summary>
    /// <param name="IsCantSee"></param>
    /// <returns></returns>
    protected GameObject MakeModel(bool IsCantSee = true) {
        // If the theme has no prefab for this type, logs an error and returns null without
        // touching Model.
        if (GM.MachinePrefab[MachineType] == null) {
            Debug.LogError("該主題的ThemeMachine沒有 " + Maping.Machines[MachineType] + " 這個Prefab");
            return null;
        }
        Model = Instantiate<GameObject>(GM.MachinePrefab[MachineType]);
        // FaceTo turns the model in 60° steps, so 2 gives 120°, one step per side of a six-sided
        // cell.
        Model.transform.rotation = Quaternion.Euler(0, FaceTo * 60, 0);
        Model.transform.parent = gameObject.transform;
        Model.transform.localPosition = Vector3.zero;
        Model.transform.localScale = Vector3.one * 1f;
        CantSeeCell = IsCantSee;
        return Model;
    }

    protected GameObject FindModelChild(string Name) {
        // Transform.FindChild looks only at Model's direct children unless Name is a path.
        Transform Child = Model.transform.FindChild(Name);
        return (Child != null) ? Child.gameObject : null;
    }

    protected void SetRealModel() {
        string ModelName = Maping.Machines[MachineType];
        RealModel = FindModelChild(ModelName);
        if (RealModel != null) {
            // Assigns the shared theme material, so every model using that renderer asset gets the
            // same material.
            RealModel.GetComponent<MeshRenderer>().sharedMaterial = GM.MachineMat[MachineType];
        } else {
            Debug.LogError(ModelName + " RealModel 取得失敗");
        }
    }

    protected void SimpleKill() {
        MainCharScript MC = GM.MainCharScp;
        MC.ArriveCellEvent = Unlink(MC.ArriveCellEvent);
        MC.RunFinishEvent = Unlink(MC.RunFinishEvent);
        MC.ValueChangeEvent = Unlink(MC.ValueChangeEvent);
        MC.ClickSelf = Unlink(MC.ClickSelf);
        CantSeeCell = false;
        Destroy(Model);
        Destroy(this);
    }

    //移除此機關向角色報名的事件
    private MainCharScript.BallEvent Unlink(MainCharScript.BallEvent Event) {
        // Only delegates whose target is this instance are removed, so other machines' handlers
        // stay subscribed.
        foreach (System.Delegate D in Event.GetInvocationList()) {
            if (D.Target == (object)this) Event -= (MainCharScript.BallEvent)D;
        }
        return Event;
    }
}
