/*
 * Book that changes the character's model once. When clicked from a neighbouring cell while Enable
 * is set, it picks a model different from the current "ModelPath" preference, unless that model is
 * the only entry. It throws the book onto the character, shakes the character, swaps the model and
 * head-value display, and records an achievement. The cell stays impassable from initialization
 * until the sequence finishes.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;

public class MagicBook : Machine {
    //類別宣告
    public class MagicBookObj{
        public string Path;
        public bool IsShowHeadValue = true;
    }
    /// <summary>
    /// Each entry gives the model path passed to SetCharModel and whether the head value is shown
    /// with it.
    /// </summary>
    public List<MagicBookObj> ModelList = new List<MagicBookObj>();

    public bool Enable = true;      //初始化

    public override void InitializeMachine()
    {
        //沒事

        //初始化
        InitializeEvent();
        CantSeeCell = false;
        CB.CanAcross = false;
    }

    //單純點角色
    public override void Click() {
        if (Enable && IsNeighbor()) {

            //打亂
            MagicBookObj RandModel;
            string NowModelPath = Preference.Get("ModelPath","Rabbit");
            // A single entry equal to the current model is used as is, since the loop below could
            // never pick anything else.
            if (ModelList.Count == 1 && ModelList[0].Path == NowModelPath) {
                RandModel = ModelList[0];
            } else {
                do{
                    RandModel = ModelList[Random.Range(0, ModelList.Count)];
                }while(RandModel.Path == NowModelPath);
            }

            //跳一下
            Sequence JumpUp = DOTween.Sequence()
            .Append(RealModel.transform.DOJump(GM.MainChar.transform.position, 30, 1, 1.5f))
            .Join(RealModel.transform.DORotate(new Vector3(360, -360, 360), 1.5f,RotateMode.Fast).SetRelative())
            .Join(RealModel.transform.DOScale(0, 1f).SetDelay(0.5f));
            //主角動畫 & 結束
            Sequence ColorOn = DOTween.Sequence()
            .Append(GM.MainCharScp.P.transform.DOShakeScale(1f, 1f, 10, 90f))
            .AppendCallback(()=> {
                GM.MainCharScp.SetCharModel(RandModel.Path);
                GM.MainCharScp.SetHeadValue(RandModel.IsShowHeadValue);
                Enable = false;     //關閉
            })
            .Append(GM.MainCharScp.P.transform.DOShakeScale(1f, 0.5f, 10, 90f))
            .AppendCallback(() => {
                // The achievement key drops the "Decoration/" prefix, so a path "Decoration/X"
                // records "MagicBook_X".
                GM.AchiAddOnce("MagicBook_"+ RandModel.Path.Replace("Decoration/",string.Empty));
                CB.CanAcross = true;
            });
            //表演開始
            DOTween.Sequence()
            .Append(JumpUp)
            .Append(ColorOn)
            .Play();
        }
    }
}
