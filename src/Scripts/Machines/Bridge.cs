/*
 * Teleport cell. When a run ends, or the character clicks itself, while standing here with a
 * non-zero StepValue, PassBridge fades out and locks movement. After FadeTime plus DelayTime (1.3
 * s), Passing fades back in, unlocks movement, moves the character to SendPos on map LinkIndex and
 * raises ArriveCellEvent so that machines on the target cell react.
 */
using UnityEngine;

public class Bridge : Machine {
    public CellPos SendPos;     //目的Cell
    public int LinkIndex;       //目的Map
    private float FadeTime = 0.5f;
    private float DelayTime = 0.8f;

    public override void InitializeMachine() {
        GM.MainCharScp.RunFinishEvent += PassBridge;
        GM.MainCharScp.ClickSelf += PassBridge;

        //初始化
        InitializeEvent();
        // MakeModel hides the cell; the bridge keeps it visible.
        CantSeeCell = false;
    }

    /// <summary>
    /// 讓角色通過的函式
    /// </summary>
    public void PassBridge(){
        if (!IsOnCell() || GM.MainCharScp.StepValue == 0) return;

        //漸變
        GM.MapingScp.FadeControl(true,0,FadeTime);
        GM.MainCharScp.MoveLock = true;

        //傳送
        Invoke("Passing", FadeTime + DelayTime);
    }
    private void Passing(){
        //漸變
        GM.MapingScp.FadeControl(false,0,FadeTime);
        GM.MainCharScp.MoveLock = false;

        //更改cell的指標
        GM.MainCharScp.SetIndexSend(LinkIndex,SendPos);
        GM.MainCharScp.ArriveCellEvent();
    }
}
