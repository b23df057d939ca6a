/*
 * Level exit gate that opens when the character's MainValue equals ConditionalValue.
 * CheckCondition runs at initialization and on every value change, setting the cell's CanAcross
 * and the Animator's "Open" flag. IsAcrossAccess runs when a move ends. If the character stands on
 * the open gate, it ends the game and, after the returned delay, PassDo loads nextMap.
 */
using UnityEngine;
using DG.Tweening;

public class ConditionalGate : Machine {
    public string nextMap;
    private bool CouldPass;
    public GameObject ValueObj;

    private Animator GateAnimator;

    public int ConditionalValue {
        get{ return _ConditionalValue;}
        set{
            _ConditionalValue = value;
            // The ball prefab is chosen by magnitude clamped to 0..MaxCharValue. For example, -3
            // uses ValueBallPrefab[3] with the negative material from SetValueBallMat, and 0 shows
            // no ball. Each assignment adds another ball under ValueObj.
            int Newv = Mathf.Clamp(Mathf.Abs(value),0,MainCharScript.MaxCharValue);
            if (Newv != 0) {
                GameObject ValueBall = Instantiate(GM.ValueBallPrefab[Newv],ValueObj.transform.position,Quaternion.identity) as GameObject;
                ValueBall.transform.localScale = ValueObj.transform.lossyScale * 0.7f;
                ValueBall.transform.SetParent(ValueObj.transform);
                ValueBall.transform.localPosition = Vector3.up * 0f;
                GM.SetValueBallMat(ValueBall,value);
            }
        }
    }
    private int _ConditionalValue;

    public override void InitializeMachine(){
        // Runs before the model exists. GateAniInitialize does nothing until Model is set and
        // active, so the animation state is applied on a later call.
        CheckCondition();
        GM.MainCharScp.ValueChangeEvent += CheckCondition;
        GM.MainCharScp.RunFinishEvent += IsAcrossAccess;

        //初始化
        InitializeEvent();
        CantSeeCell = false;
        ValueObj = FindModelChild("ValueBall");
        // Reassigning the stored value builds the ball now that ValueObj has been found.
        ConditionalValue = _ConditionalValue;
    }
    /// <summary>
    /// MakeModel後會滾回來跑
    /// </summary>
    void OnEnable() {
        // Re-applies the Open flag so the gate reflects the current condition whenever it is
        // enabled.
        GateAniInitialize();
        AnimatorCheck();
    }

    private void GateAniInitialize() {
        // The Animator is fetched once, only from an active model, and plays at half speed.
        if(GateAnimator == null && Model != null && Model.activeInHierarchy){
            GateAnimator = Model.GetComponent<Animator>();
            GateAnimator.speed = 0.5f;
        }
    }
    private void AnimatorCheck(){
        // Parameters are set only on an initialized Animator; a later CheckCondition or OnEnable
        // applies the state.
        if (GateAnimator == null || (!GateAnimator.isInitialized)) return;
        GateAnimator.SetBool("Open",CouldPass);
    }

    /// <summary>
    /// 開關的副函式
    /// </summary>
    public void CheckCondition () {
        // Each matching check also calls RightCondition on the character.
        CouldPass = GM.MainCharScp.MainValue == ConditionalValue;

        //撥動
        if (CouldPass) GM.MainCharScp.RightCondition();

        //設定
        CB.CanAcross = CouldPass;

        //動畫
        GateAniInitialize();
        AnimatorCheck();
    }

    /// <summary>
    /// 檢查是否有走上關卡
    /// </summary>
    /// <returns></returns>
    public void IsAcrossAccess(){
        // Requires a matching value, the character on this cell and a non-negative StepValue.
        // Game_End returns how long to wait before PassDo.
        if (GM.MainCharScp.MainValue == ConditionalValue && IsOnCell() && GM.MainCharScp.StepValue >= 0) {
            float WaitDelay = GM.MapingScp.Game_End();
            Invoke("PassDo",WaitDelay);
        }
    }

    public void PassDo() {
        // Stops the gate animation before switching to the next map.
        if (GateAnimator != null) GateAnimator.enabled = false;

        //換下一關
        GM.MapGateScp.ShowMapGate(nextMap,0);
        
        GM.MainCharScp.Pass();
        GM.AchiAdd("PassLevel",1);
    }

    public override void Click() {
        // Only a character on a neighbouring cell gets the denial notice.
        if (IsNeighbor()) {
            GM.Noti("Noti_GateDeny", 5f);
        }
    }
}
