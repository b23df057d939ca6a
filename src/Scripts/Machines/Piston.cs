/*
 * Column that rises or sinks on its cell. SetStandPos snaps the model to the raised or lowered
 * position without animating. SetStand animates a relative move of MoveHeight with a short shake
 * and a sound, and locks character movement for the 2.8 s move. Rising blocks the cell at once;
 * lowering reopens it 2.5 s after the move starts. StandToggle flips the state after a delay
 * through Maping.Delay.
 */
using UnityEngine;
using DG.Tweening;

public class Piston : Machine {
    public bool IsStand;
    /// <summary>
    /// Set for the length of a SetStand move and cleared by WaitAnimate; while set, further
    /// SetStand calls are ignored.
    /// </summary>
    private bool IsAni = false;             //按鈕用
    private float MoveHeight = 13.75f;      //10/4*5.5 = 13.75

    public override void InitializeMachine() {
        //初始化
        InitializeEvent();
        SetStandPos(IsStand);
    }
    
    //用於敘述
    public override void Click() {
        if (IsStand && IsNeighbor()) {
            GM.Noti("Noti_PistonNotYet", 5);
        }
    }

    /// <summary>
    /// 會做抬升
    /// </summary>
    /// <param name="SetValue"></param>
    public void SetStand(bool SetValue) {
        if (IsStand == SetValue) return;         //已為目標時，不作用

        if (IsAni)return;      //動畫中不能重複作用

        //復位
        if (!IsStand && Model != null) {
            // A lowered piston snaps back to its origin so the relative rise always starts from
            // the same place.
            Model.transform.localPosition = Vector3.zero;
        }
        
        IsAni = true;                           //動畫中
        //每個步驟秒數
        IsStand = SetValue;
        float MoveTime = 2.8f;
        // The random shake length also delays the move, so the shake plays before the model rises.
        float ShakeTime = Random.Range(0.1f, 0.3f);
        float CrossWaitTime = 2.5f;
        //動畫
        int Dir = (SetValue)?  1 : -1;          //方向
        // A relative move of +13.75 when rising and -13.75 when lowering.
        Vector3 Stand = new Vector3{
            x = 0,
            y = MoveHeight*Dir
        };

        //設平面~升起動畫
        Model.transform.DOMove(Stand, MoveTime).SetRelative().SetDelay(ShakeTime);
        //搖晃
        Model.transform.DOShakePosition(ShakeTime,new Vector3{x=0,y=0.1f,z=0},3,90f);

        //音效
        GM.AudioScp.PlaySound("Poston_Work"
            ,1);

        //設定CheckCross
        if (SetValue) {
            SetCanAcross(false);
        } else {
            // The cell reopens 2.5 s into the 2.8 s lowering move.
            Invoke("WaitToAcross", CrossWaitTime);
        }
        GM.MainCharScp.MoveLock = true;     //暫停移動
        Invoke("WaitAnimate", MoveTime);
    }
    /// <summary>
    /// 不會作動畫的SetStand，僅切換
    /// </summary>
    /// <param name="SetValue"></param>
    public void SetStandPos(bool SetValue) {
        // The raised snap height is MoveHeight/5 = 2.75, not the full 13.75 of the animated rise.
        // A raised piston blocks the cell.
        Vector3 Stand = new Vector3{
            x = 0,
            y = (SetValue)? MoveHeight/5 : 0,
        };
        Model.transform.localPosition = Stand;
        SetCanAcross(!SetValue);
    }

    private void WaitAnimate(){
        IsAni = false;          //動畫中 結束
        GM.MainCharScp.MoveLock = false;    //繼續移動
    }
    public void StandToggle(float DelayTime = 0) {
        // The lambda reads IsStand when the delay fires, so it toggles whatever state the piston
        // is in at that moment.
        StartCoroutine(GM.MapingScp.Delay(() => SetStand(!IsStand), DelayTime));
    }

    private void WaitToAcross() {    //等待角色走完
        SetCanAcross(true);
    }

    private void SetCanAcross(bool value) {
        CB.CanAcross = value;
    }
}
