/*
 * Breakable floor. While useTimes is positive, each run ending on it shakes the model and uses one
 * use. Once the uses are gone, a run ending with this as the character's previous cell collapses
 * it and blocks the cell. JumpingDie repeats every 2 s, lowering StepValue each time, for as long
 * as the character stays on the cell.
 */
using UnityEngine;
using DG.Tweening;

public class CookieFloor : Machine {
    public int useTimes = 1;

    public override void InitializeMachine() {
        GM.MainCharScp.RunFinishEvent += CheckCookie;

        //初始化
        InitializeEvent();
    }

    private void CheckCookie() {
        //抽動
        if (this.useTimes > 0) {
            if (IsOnCell()) {
                Model.transform.DOPunchPosition(Vector3.down/10f, 1f, 3, 1f, false);
                // With the default of 1, the first landing shakes the floor and sets this to 0,
                // and the next run that starts from here breaks it.
                this.useTimes--;
            }
        } else {
            CookieBreak();
        }
    }

    public void CookieBreak() {
        if (!WasOnCell()) return;
        CB.CanAcross = false;
        Model.transform.DOScale(new Vector3(0,0,0), 1f).SetDelay(0.1f).SetEase(Ease.InQuad);
        transform.DOLocalMoveY(0, 1f).SetDelay(0.1f);
    }

    //用於綠水晶
    public void JumpingDie() {
        if (!IsOnCell()) return;
        Invoke("NowJumpingDie",2f);
    }
    private void NowJumpingDie() {
        if (!IsOnCell()) return;
        // The pose is reset before each punch so repeated shakes do not build up an offset.
        Model.transform.localPosition = Vector3.zero;
        Model.transform.rotation = Quaternion.identity;
        Model.transform.DOPunchPosition(Vector3.down, 1f, 10, 1f, false);
        GM.MainCharScp.StepValue--;
        JumpingDie();
    }
}
