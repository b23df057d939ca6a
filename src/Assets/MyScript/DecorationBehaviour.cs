/*
 * Base for objects placed on a cell. It links to its DecorationObject and mother cell, and its
 * layout properties write straight into the transform or the mother cell. By default Click
 * squashes the object and Enter flattens it once. Subclasses override the four event hooks, and
 * the SetAni helpers do nothing when there is no Animator.
 */
using UnityEngine;
using DG.Tweening;

[DisallowMultipleComponent]
public class DecorationBehaviour : MonoBehaviour
{
    protected GameManager GM;
    public DecorationObject DecObj;
    [HideInInspector]
    public CellBehaviour MotherCB;
    #region 外觀、動畫變數
    [HideInInspector]
    public Animator Ani;
    [Range(0f, 20f)]
    public float PopPos;
    public bool CanPunch;
    public bool CanFlat;
    int _Face;
    public int Face
    {
        set
        {
            // Sets the world yaw in 60-degree steps, so 2 means 120 degrees and six steps make a
            // full turn.
            transform.rotation = Quaternion.Euler(0f, value * 60, 0f);
            _Face = value;
        }
        get { return _Face; }
    }
    float _Scale;
    public float Scale
    {
        set
        {
            transform.localScale = Vector3.one * value;
            _Scale = value;
        }
        get { return _Scale; }
    }
    float _Fly;
    public float Fly
    {
        set
        {
            // Fly and Forward both rebuild the whole position: a height of Fly*5 plus Forward
            // units along the object's current facing. For example, Fly 0.2 and Forward 1 give a
            // height of 1 plus one unit along forward. Set Face before Forward so the offset
            // follows the facing.
            transform.localPosition = new Vector3(0, value * 5f, 0) + transform.forward * Forward;
            _Fly = value;
        }
        get { return _Fly; }
    }
    float _Forward;
    public float Forward
    {
        set
        {
            transform.localPosition = new Vector3(0, Fly * 5f, 0) + transform.forward * value;
            _Forward = value;
        }
        get { return _Forward; }
    }
    bool _Hide;
    public bool Hide
    {
        set
        {
            // MotherCB must be set first, and CellBehaviour.Initialize later resets the cell's
            // visibility.
            MotherCB.YouCantSeeMe = value;
            _Hide = value;
        }
        get { return _Hide; }
    }
    bool _CanAcross;
    public bool CanAcross
    {
        set
        {
            // MotherCB must be set first, and CellBehaviour.Initialize later resets the cell's
            // CanAcross.
            MotherCB.CanAcross = value;
            _CanAcross = value;
        }
        get { return _CanAcross; }
    }
    #endregion
    void Remove()
    {
        DecObj.RemoveDecoration();
    }
    void Start()
    {
        GM = GameManager.GM;
    }
    void OnEnable()
    {
        if (Ani == null && transform.childCount > 0)
        {
            // Takes the Animator from the first child once and keeps it.
            Ani = transform.GetChild(0).GetComponent<Animator>();
        }
    }
    #region 按下、躍入時觸發的功能
    public virtual void Click()
    {
        Punch();
    }
    public virtual void Enter()
    {
        Flat();
    }
    public virtual void AroundEnter()
    {
    }
    public virtual void AroundLeave()
    {
    }
    #endregion
    #region 設定動畫
    protected void SetAni(string N, bool V)
    {
        if (Ani != null)
        {
            Ani.SetBool(N, V);
        }
    }
    protected void SetAni(string N, float V)
    {
        if (Ani != null)
        {
            Ani.SetFloat(N, V);
        }
    }
    protected void SetAni(string N, int V)
    {
        if (Ani != null)
        {
            Ani.SetInteger(N, V);
        }
    }
    protected void SetAni(string N)
    {
        if (Ani != null)
        {
            Ani.SetTrigger(N);
        }
    }
    #endregion
    #region 縮放動畫
    bool Punching;
    protected void Punch()
    {
        // The Punching flag blocks overlapping squashes until the 1 s punch tween completes.
        if (Punching || !CanPunch)
        {
            return;
        }
        float CT = 1f;
        gameObject.transform.DOPunchScale(new Vector3(0f, -0.1f, 0f), CT, 1, 0.5f).OnComplete(EndAni);
        Punching = true;
    }

    void EndAni()
    {
        Punching = false;
    }
    #endregion
    #region 壓扁
    bool IsFlat;
    protected void Flat()
    {
        if (IsFlat || !CanFlat)
        {
            return;
        }
        // Squashes the height to 0.3 over 0.1 s after a 0.15 s delay. Nothing here resets IsFlat,
        // so this happens at most once.
        gameObject.transform.DOScaleY(0.3f, 0.1f).SetDelay(0.15f);
        IsFlat = true;
    }
    #endregion
}
