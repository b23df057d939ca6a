/*
 * Controls the player's character on a hex grid of cells. A move is checked by MainBallMove or
 * started directly by MainBallTP. Each move updates HistoryCell and GM.MainCell, plays DOTween
 * jump and turn animations, and adds the cell's value into MainValue partway through the hop. The
 * events set up in InitializeDelegate tie the move together: starting a move spends a step and
 * tells the previous cell's neighbours, and arriving tells the new cell's neighbours. The
 * MainValue and StepValue setters redraw the head icon and step light, and can end the game. Model
 * swapping, camera facing and click reactions share the same GM references and the MoveLock, IsRun
 * and ClickSelfLock flags.
 */
using System.Linq;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class MainCharScript : MonoBehaviour {
    public GameManager GM;
    #region Event
    /// <summary>
    /// Every event below gets a placeholder in InitializeDelegate, so each can be invoked without a
    /// null check, but only after Start has run.
    /// </summary>
    public delegate void BallEvent();
    public delegate void RotateEvent(Quaternion A);
    public BallEvent RunFinishEvent;  // 移動結束時
    public BallEvent RunStartEvent;   // 開始移動時
    public BallEvent ArriveCellEvent; // 到達Cell
    public BallEvent TPArriveCellEvent; // 到達Cell
    public BallEvent ValueChangeEvent; // 數值更動時
    public BallEvent ClickSelf;       // 點到自己
    #endregion

    /// <summary>
    /// Largest allowed absolute MainValue; a total of 0 or beyond ±5 counts as a died value in
    /// IsDiedValue.
    /// </summary>
    public const int MaxCharValue = 5;

    #region Character

    public GameObject MainChar;
    public GameObject PlayerObj;
    public GameObject P;
    public GameObject ValueObj;
    public GameObject StepValueT;
    public GameObject PairLight;
    private Text StepValueTxt;
    public Image StepLight;
    /// <summary>
    /// Indexed by the absolute MainValue, so both sprite arrays need entries for 0 through
    /// MaxCharValue.
    /// </summary>
    public Sprite[] ValueIcon;
    public Sprite[] ValueLine;
    public GameObject ValueBk;
    public GameObject ValueT;
    public GameObject ValueL;
    private SpriteRenderer[] VIconRenderer;
    private List<PlayerModel> B_Body = new List<PlayerModel>();
    public RotateEvent IsRotate;

    [HideInInspector]
    public Vector3 Target;
    [HideInInspector]
    public bool IsRun;                //判斷玩家是否在Run，如果是不可點擊其他
    [HideInInspector]
    public bool ClickSelfLock;        //判斷玩家點到自己
    [HideInInspector]
    public CellBehaviour[] HistoryCell;
    /// <summary>
    /// While true, walking moves are refused; it is set on death and by CharClick, and released
    /// elsewhere through GM.MapingScp.SetMoveLock.
    /// </summary>
    public bool MoveLock;
    public ParticleSystem CharParticle;
    private float MoveTime;
    private float JumpHeight;
    private bool IsJump;

    public int LastMainValue;
    private int _MainValue;
    /// <summary>
    /// The setter needs Start to have filled VIconRenderer and ValueChangeEvent first, or it
    /// throws. Example: going from 3 to -2 gives a product of -6 ≤ 0, so the body is recoloured.
    /// Setting 7 shows the over notice, is stored as 0, recolours, and ValueDiedCheck ends the
    /// game.
    /// </summary>
    public int MainValue {
        get { return _MainValue; }
        set {
            if (value == 0) {
                GM.Noti("Noti_ValueZero", 10f);
            } else if (Mathf.Abs(value) > MaxCharValue) {
                GM.Noti("Noti_ValueOver", 10f);
            }
            if (Mathf.Abs(value) > MaxCharValue) {
                value = 0;
            }
            _MainValue = value;
            SetValueIcon(value);
            // Recolouring only happens when the sign flips or passes through zero; moving within
            // one sign keeps the current colours.
            if (LastMainValue * value <= 0) {
                SetCharColor(value);
            }
            // Fires after the value and icon are updated, so ValueDiedCheck sees the new
            // MainValue.
            ValueChangeEvent();
            LastMainValue = value;
        }
    }
    private int _StepValue;
    public int StepValue {
        get { return _StepValue; }
        set {
            _StepValue = value;
            // Negative counts display as "0".
            StepValueTxt.text = _StepValue > 0 ? _StepValue.ToString() : "0";
            StepValueT.transform.DOKill();
            StepValueT.transform.localPosition = Vector3.zero;
            StepValueT.transform.DOPunchPosition(new Vector3(0f, 3f, 0f), 0.5f);

            // The light only pulses for five or fewer steps, and the lower the count the larger it
            // grows. Example: 2 gives Fill 3 and a scale of 2; 5 gives a scale of 1.
            int Max = 5;
            if (value <= Max) {
                int Fill = Max - value;
                StepLight.transform.DOKill();
                StepLight.color = SetAlpha(StepLight.color, 0.8f);
                StepLight.DOFade(0f, 0.5f);
                StepLight.transform.localScale = Vector2.zero;
                StepLight.transform.DOScale(Fill / 3f + 1f, 0.5f);
            }
            // Running out of steps kills the player, except on a cell whose MachineType is 1,
            // where it grants an achievement instead.
            if (_StepValue <= 0) {
                if (GM.MainCell.MachineType != 1) {
                    GM.Noti("Noti_StepZero", 10f);
                    MoveLock = true;
                    GM.MapingScp.Game_Died();
                } else {
                    GM.AchiAddOnce("ZeroGate");
                }
            }
        }
    }
    private int _StartFace;
    public int StartFace {
        get { return _StartFace; }
        set {
            _StartFace = value;
            // Each unit of StartFace turns the model 60°, one of the six hex directions.
            PlayerObj.transform.rotation = Quaternion.Euler(0, value * 60, 0);
        }
    }
    #region SetIcon
    /// <summary>
    /// C_P is the colour for the value's own sign and C_N the other one. Each body part mixes them
    /// by its LikeMain weight, so LikeMain 1 takes the sign colour fully and 0 takes the opposite
    /// one.
    /// </summary>
    private void SetCharColor(int value) {
        float T = 0.5f;
        Color C_P = GM.Material_PN[value > 0 ? 0 : 1].color;
        Color C_N = GM.Material_PN[value > 0 ? 1 : 0].color;
        foreach (PlayerModel PM in B_Body) {
            Color C_Mix = Color.Lerp(C_N, C_P, PM.LikeMain);
            if (PM.Renderer.material.color != C_Mix) {
                PM.Renderer.material.DOColor(C_Mix, T);
            }
        }
    }
    /// <summary>
    /// Zero shows a red icon and resets the icon's spin, since Update only rotates it while the
    /// value is non-zero. The background takes the opposite sign's colour. The size is 4 +
    /// |value|/3, so -3 scales to 5.
    /// </summary>
    private void SetValueIcon(int Inx) {
        float T = 0.5f;
        SpriteRenderer VIcon_Renderer = VIconRenderer[0];
        SpriteRenderer VLine_Renderer = VIconRenderer[1];
        VIcon_Renderer.color = (Inx == 0 ? Color.red : GM.Material_PN[(Inx > 0 ? 0 : 1)].color);
        VLine_Renderer.color = SetAlpha(GM.Material_PN[(Inx > 0 ? 0 : 1)].color, 0.5f);
        VIconRenderer[2].DOColor(SetAlpha(GM.Material_PN[(Inx < 0 ? 0 : 1)].color, 0.5f), T);
        VIcon_Renderer.sprite = ValueIcon[Mathf.Abs(Inx)];
        VLine_Renderer.sprite = ValueLine[Mathf.Abs(Inx)];
        float Size = 4f + (Mathf.Abs(Inx) / 3f);
        ValueT.transform.DOScale(Vector3.one * Size, T).SetEase(Ease.OutBack);
        if (Inx == 0) { ValueT.transform.localRotation = Quaternion.identity; }
        ValueT.transform.localPosition = Vector3.zero;
        ValueT.transform.DOPunchPosition(Vector3.up * 1.5f, 0.25f, 1, 1f).SetDelay(0.05f);
    }
    private Color SetAlpha(Color C, float A) {
        C.a = A;
        return C;
    }
    private Vector3 SetHeight(Vector3 V, float H) {
        return new Vector3(V.x, H, V.z);
    }
    #endregion
    #endregion
    public CellPos Pos {
        // Reads the current cell; assigning a position teleports there without touching neighbours
        // (TPArriveCellEvent).
        get { return HistoryCell[1].Pos; }
        set { SetMainBallPos(value); }
    }

    public bool IsValueShow = true;
    public bool IsValueShowLock = true;
    private void Start() {
        LookRotate = GM.LookPoint.transform.rotation.eulerAngles.y;
        StepValueTxt = StepValueT.GetComponent<Text>();
        // Renderer order matters: SetValueIcon uses index 0 as the icon, 1 as the line and 2 as
        // the background.
        VIconRenderer = new SpriteRenderer[] { ValueT.GetComponent<SpriteRenderer>(), ValueL.GetComponent<SpriteRenderer>(), ValueBk.GetComponent<SpriteRenderer>()};
        // Loads the saved model, or "Rabbit" when none is stored; SetCharModel adds the
        // "Decoration/" prefix.
        SetCharModel(Preference.Get("ModelPath", "Rabbit"));
        InitializeDelegate();
    }
    /// <summary>
    /// Plain assignment first drops any earlier subscribers, then the handlers are chained in
    /// order. Starting a move sets IsRun, spends a step, then notifies the old neighbours.
    /// Finishing a walk clears IsRun, then runs ArriveCellEvent to notify the new neighbours. A
    /// teleport arrival only clears IsRun.
    /// </summary>
    public void InitializeDelegate() {
        ValueChangeEvent = ValueDiedCheck;
        ArriveCellEvent = NullVoid;
        RunStartEvent = NullVoid;
        RunFinishEvent = NullVoid;
        TPArriveCellEvent = NullVoid;
        ClickSelf = NullVoid;
        IsRotate = null;
        RunStartEvent += RunStartLinker;
        RunStartEvent += StepUsed;
        RunStartEvent += NextCellLeaveTouch;
        RunFinishEvent += RunFinishLinker;
        ArriveCellEvent += NextCellTouch;
        TPArriveCellEvent += SimpleFinish;
        ClickSelf += CharClick;
    }
    public bool IsLookRotate;
    public Quaternion IconFace;
    [Range(-360f, 360f)]
    public float LookRotate;
    private void Update() {
        if (IsLookRotate) {
            // 測試用
            if (LookRotate > 360.0f || LookRotate < 0.0f) { LookRotate %= 360; }
            LookRotateMove(LookRotate);
        }
        if (MainValue != 0) {
            ValueT.transform.Rotate(0f, 0f, 0.5f);
        }
    }
    /// <summary>
    /// Tilts the value icon 45° toward the camera and turns the look point to the same yaw.
    /// IsRotate subscribers receive the icon's rotation.
    /// </summary>
    public void LookRotateMove(float LookR) {
        LookRotate = LookR;
        IconFace = Quaternion.Euler(45f, LookR, 0f);
        ValueObj.transform.rotation = IconFace;
        GM.LookPoint.transform.rotation = Quaternion.Euler(0f, LookR, 0f);
        if (IsRotate != null) IsRotate(IconFace);
    }

    #region Linker

    private void NullVoid() {

    }
    private void RunStartLinker() {
        IsRun = true;
    }
    private void RunFinishLinker() {
        SimpleFinish();
        ArriveCellEvent();
    }
    public List<CellPos> MoveCellList = new List<CellPos>();
    /// <summary>
    /// Sends only the first queued cell to the touch handler and then empties the whole queue. It
    /// does nothing while locked or while the touch check fails.
    /// </summary>
    private void NextStep() {
        if ((MoveLock == true) || (GM.TouchScp.TouchCheck == false)) { return; }
        if (MoveCellList.Count > 0) {
            CellPos NextCell = MoveCellList[0];
            GM.TouchScp.MoveTo(NextCell.CellBehaviour);
            MoveCellList = new List<CellPos>();
        }
    }
    private void SimpleFinish() {
        IsRun = false;
    }
    private void ValueDiedCheck() {
        if (IsDiedValue(MainValue)) {
            MoveLock = true;
            GM.MapingScp.Game_Died();
        }
    }
    #endregion

    #region Tween

    /// <summary>
    /// Shows PairLight growing from 0 to scale 8 over 0.7 s while its alpha fades from 1 to 0, then
    /// hides it again.
    /// </summary>
    public void RightCondition() {
        float T = 0.7f;
        DOTween.Sequence()
            .OnStart(() => {
                GM.MainCharScp.PairLight.SetActive(true);
                GM.MainCharScp.PairLight.transform.localScale = Vector3.one * 0f;
            })
            .Join(GM.MainCharScp.PairLight.transform.DOScale(8f, T).SetEase(Ease.OutQuad))
            .OnComplete(() => {
                GM.MainCharScp.PairLight.SetActive(false);
            }).Play();
        SpriteRenderer R = GM.MainCharScp.PairLight.GetComponent<SpriteRenderer>();
        Color C_old = R.color;
        C_old.a = 1;
        R.color = C_old;
        R.DOFade(0f, T).SetEase(Ease.OutQuad);
    }
    #endregion


    #region Action

    /// <summary>
    /// Stops at zero, so the StepValue setter is not triggered again once steps are used up.
    /// </summary>
    private void StepUsed() {
        if (StepValue > 0)
            StepValue--;
    }
    private void CallRunFinish() {
        RunFinishEvent();
    }
    /// <summary>
    /// The target must be a tagged, active neighbour of GM.MainCell that allows crossing, and its
    /// height difference must be below MoveBarrierHeight. Once those checks pass this returns true,
    /// even when MainBallTP then refuses the move because the value total would die.
    /// </summary>
    public bool MainBallMove(CellBehaviour TargetCB) {
        if (TargetCB.tag != "Cell") { return false; } // 如果目標不是Cell
        if (IsRun || MoveLock || !TargetCB.gameObject.activeInHierarchy) { return false; }
        if (GM.MainCell.IsNeighbor(TargetCB.Pos) && TargetCB.CanAcross) {
            if (Mathf.Abs(TargetCB.Height - GM.MainCell.Height) < GameManager.MoveBarrierHeight) {
                MainBallTP(TargetCB);
                return true;
            }
        }
        return false;
    }
    public void MainBallTP(CellBehaviour TargetCB, bool IsTeleport = false, bool IsTouch = true) {
        // Targeting the current cell does nothing, which keeps HistoryCell's previous and current
        // entries different.
        if (TargetCB.tag != "Cell" || GM.MainCell == TargetCB) {
            return;
        }
        // Example: MainValue 3 onto a cell of 2 gives 5 and is allowed. A cell of 3 gives 6
        // (over), and a cell of -3 gives 0 (zero); both are refused.
        bool isDied = IsDiedValue(MainValue, TargetCB.Value);
        bool IsNotSelf = GM.MainCell != TargetCB;

        // A teleport moves the character even onto a died total, because value checks only apply
        // to walking.
        if (IsTeleport || !isDied) {
            HistoryCell = new CellBehaviour[] { GM.MainCell, TargetCB };
            Target = TargetCB.transform.position;
            GM.MainCell = TargetCB;
        }
        // 如果是傳送
        if (IsTeleport) {
            // A teleport snaps into place with no step cost, no value pickup and no RunStartEvent.
            // IsTouch decides whether neighbours are notified on arrival.
            MoveTime = 0f;
            MainChar.transform.DOKill();
            MainChar.transform.position = TargetCB.transform.position;
            SetOnCell();
            if (IsTouch) {
                ArriveCellEvent();
            } else {
                TPArriveCellEvent();
            }
        } else {
            if (MoveLock) { return; }
            if (isDied) {
                // A refused walk plays a short hop in place and a 4-second notice naming whether
                // the total would be zero or over.
                Char_Jump(false, 0, 0.3f);
                int result = MainValue + TargetCB.Value;
                if (result == 0)
                    GM.Noti("Noti_ValueZero", 4f);
                else
                    GM.Noti("Noti_ValueOver", 4f);
                return;
            }
            ClickSelfLock = true;
            // Positive values hop faster and higher (0.3 s, 5 units) than negative ones (0.35 s, 3
            // units).
            MoveTime = MainValue > 0 ? 0.3f : 0.35f;
            JumpHeight = MainValue > 0 ? 5f : 3f;

            CharParticle.Play();
            // The character stays under GameDiv during the hop; SetOnCell moves it under the new
            // cell when the turn tween completes.
            MainChar.transform.SetParent(GM.GameDiv.transform);
            DOTween.Sequence()
                .Join(MainChar.transform.DOMove(Target, MoveTime - 0.1f, false).SetEase(Ease.InQuad))
                .Join(PlayerObj.transform.DOLocalJump(Vector3.zero, JumpHeight, 1, MoveTime, false).SetEase(Ease.InOutQuad))
                .Join(P.transform.DOPunchRotation(Vector3.right * Random.Range(3f, 10f), MoveTime * 1.5f, 1, 1f))
                .InsertCallback(MoveTime - 0.15f, () => { CellValueAdd(TargetCB); })
                .Insert(MoveTime - 0.15f, P.transform.DOPunchScale(new Vector3(0.9f, 0.9f, 1.1f) * 0.05f, 0.25f, 1, 1f).SetEase(Ease.OutBack))
                .OnStart(() => {
                    P.transform.localRotation = Quaternion.identity;
                    MainChar.transform.localScale = Vector3.one * MainChar.transform.localScale.x;
                    PlayerObj.transform.localScale = Vector3.one * 5f;
                }).Play();
            // 如果不是移動到自己位置
            if (IsNotSelf && ClickSelfLock) {
                Vector3 I = Target - PlayerObj.transform.position;
                Vector3 I_S = Vector3.Scale(I, new Vector3(1.0f, 0f, 1.0f));
                PlayerObj.transform.DORotate(Quaternion.LookRotation(I_S).eulerAngles, MoveTime).OnComplete(() => {
                    SetOnCell();
                });
            }
            // Called by method name, so renaming CallRunFinish silently breaks finishing a move.
            Invoke("CallRunFinish", MoveTime);
            // Fires after the tweens are scheduled, so a step running out can end the game while
            // the hop is still playing.
            RunStartEvent();

        }

    }
    private void SetOnCell() {
        MainChar.transform.SetParent(GM.MainCell.transform);
        // Clearing the lock lets CharClick respond again now that the character rests on a cell.
        ClickSelfLock = false;
    }
    public void SetMainBallPos(CellBehaviour TargetCell) {
        MainBallTP(TargetCell, true, false);
    }
    public void SetMainBallPos(CellPos TargetPos) {
        MainBallTP(TargetPos.CellBehaviour, true, false);
    }
    public void SetMainBallPos(int PosX, int PosY) {
        MainBallTP(Cell.Net[PosX, PosY], true, false);
    }

    /// <summary>
    /// B_A picks HistoryCell 0 (previous cell) or 1 (current cell). The grid uses column offsets:
    /// odd columns take their diagonal neighbours at y+1, even columns at y-1. Example: (3,4) gives
    /// (2,5) and (4,5). Only negative coordinates are filtered out.
    /// </summary>
    private List<CellBehaviour> GetNeighborList(int B_A) {
        List<CellBehaviour> Neighbor = new List<CellBehaviour>();
        CellPos M_Pos = HistoryCell[B_A].Pos;
        int MoveSide = M_Pos.x % 2 != 0 ? 1 : -1;
        CellPos[] CellPosArr = new CellPos[] { new CellPos(0, -1), new CellPos(0, 1), new CellPos(-1, 0), new CellPos(1, 0), new CellPos(-1, MoveSide), new CellPos(1, MoveSide) };
        for (int i = 0; i < CellPosArr.Length; i++) {
            CellPosArr[i] = CellPosArr[i] + M_Pos;
            if (CellPosArr[i].y >= 0 && CellPosArr[i].x >= 0) {
                Neighbor.Add(CellPosArr[i].CellBehaviour);
            }
        }
        return Neighbor;
    }
    private void NextCellTouch() {
        foreach (CellBehaviour C in GetNeighborList(1)) {
            C.NextCellEvent();
        }
    }
    private void NextCellLeaveTouch() {
        foreach (CellBehaviour C in GetNeighborList(0)) {
            C.NextCellLeaveEvent();
        }
    }

    /// <summary>
    /// A zero cell is skipped. The sum is checked again here because the value may have changed
    /// since the move began. Example: 2 with a cell of -1 gives 1; the cell is cleared and the add
    /// view shows 2, -1, 1.
    /// </summary>
    public void CellValueAdd(CellBehaviour CB) {
        if (CB.Value != 0) {
            int Value_Main = MainValue;
            int Value_Cell = CB.Value;
            if (!IsDiedValue(Value_Main, Value_Cell)) {
                MainValue += CB.Value;
                CB.Value = 0;
                int Value_Result = MainValue;
                GM.UIClickScp.ShowAddView(Value_Main, Value_Cell, Value_Result);
            }
        }
    }
    public bool IsDiedValue(int MainV, int CellV) {
        int Result = MainV + CellV;
        return IsDiedValue(Result);
    }
    /// <summary>
    /// A value dies when it is 0 or its absolute value exceeds MaxCharValue.
    /// </summary>
    public bool IsDiedValue(int NowV) {
        if (Mathf.Abs(NowV) > MaxCharValue || NowV == 0) {
            return true;
        } else {
            return false;
        }
    }
    public bool IsOn(GameObject cellObj) {
        return cellObj == HistoryCell[1].gameObject;
    }
    /// <summary>
    /// Forward picks one of six directions, 0 to 5; any other index throws. Even and odd columns
    /// use different offset tables. Example: from column 2, Forward 0 aims at (x+1, y-1).
    /// </summary>
    public bool PolyToGo(int Forward) {
        CellPos Cnt = GM.MainCell.Pos;
        List<int[]> PolyNet;
        if (Cnt.x % 2 == 0) {
            PolyNet = new List<int[]>() {
                new int[]{1,-1}, new int[]{0,-1}, new int[]{-1,-1}, new int[]{-1,0}, new int[]{0,1}, new int[]{1,0}
            };
        } else {
            PolyNet = new List<int[]>() {
                new int[]{1,0}, new int[]{0,-1}, new int[]{-1,0}, new int[]{-1,1}, new int[]{0,1}, new int[]{1,1}
            };
        }
        int[] TargetPos = PolyNet[Forward];
        bool IsMoved = MainBallMove(Cell.Net[Cnt.x + TargetPos[0], Cnt.y + TargetPos[1]]);
        if (!IsMoved) { 
            Debug.LogWarning("KeyCode Move Fail"); 
        }
        return IsMoved;
    }

    #endregion
    #region For DEBUG

    private void ActiveIndexCells(int Index, bool Active) {
        GM.MapIndex[Index].SetActive(Active);
    }
    /// <summary>
    /// Index 0 is rejected. The look point moves to that index's position at height 0, the base
    /// follows in x and z, and only that map index stays active.
    /// </summary>
    public void SetIndexSend(int Index) {
        if (Index == 0) {
            Debug.LogError("你打算進入0次元，這是不被允許的！"); return;
        }
        GM.LookPoint.transform.position = SetHeight(GM.LookIndex[Index].GameObject.transform.position, 0f);
        GM.Base.transform.position = new Vector3(GM.LookPoint.transform.position.x, GM.Base.transform.position.y, GM.LookPoint.transform.position.z);
        for (int i = 0; i < GM.MapIndex.Length; i++) {
            ActiveIndexCells(i, (i == Index));
        }
    }
    public void SetIndexSend(int Index, CellPos Pos) {
        SetIndexSend(Index);
        SetMainBallPos(Cell.Net[Pos]);
    }

    #endregion
    #region ClickAnimation

    /// <summary>
    /// While a jump is playing, further calls return null. MoveLock is read at entry, and the lock
    /// is released after JumpTime + Delay only if it was off beforehand, so a locked caller stays
    /// locked.
    /// </summary>
    public Sequence Char_Jump(bool IsCircle = true, float Delay = 0f, float JumpTime = 0.7f) {
        if (IsJump) { return null; } // 鎖定專用
        bool ML = MoveLock;
        IsJump = true;
        GM.MapingScp.SetMoveLock(true, 0f);
        PlayerObj.transform.localPosition = Vector3.zero;
        Sequence seq = PlayerObj.transform.DOLocalJump(PlayerObj.transform.localPosition, 5f, 1, JumpTime, false).SetDelay(Delay).SetEase(Ease.InOutQuad)
            .OnComplete(UnLockJump);
        if (IsCircle) {
            P.transform.DORotate(Vector3.up * 360, JumpTime, RotateMode.Fast).SetRelative().SetDelay(Delay).SetEase(Ease.OutQuad);
        } else {
            P.transform.DOPunchRotation(Vector3.right * Random.Range(5f, 10f), 0.3f, 1, 1f).SetDelay(JumpTime - 0.1f);
        }
        P.transform.localScale = Vector3.one;
        P.transform.DOPunchScale(Vector3.up * 0.1f, 0.15f, 1, 1f).SetDelay(JumpTime + 0.1f);
        if (!ML) {
            GM.MapingScp.SetMoveLock(false, JumpTime + Delay);
        }
        return seq;
    }
    private void UnLockJump() {
        IsJump = false;
    }
    /// <summary>
    /// Ignored mid-move and on cells whose MachineType is not 0. Random.Range with integers returns
    /// 0 to 4, so one click in five jumps. The others play a sound and a squash, with the lock
    /// released after CharClickAniTime.
    /// </summary>
    public void CharClick() {
        if (ClickSelfLock) { return; }
        if (GM.MainCell.MachineType != 0) { return; }
        int S = Random.Range(0, 5);
        if (S == 1) {
            Char_Jump();
        } else {
            GM.AudioScp.PlaySound("ClickSelf", 1f);
            MoveLock = true;
            P.transform.localScale = Vector3.one * P.transform.localScale.x;
            P.transform.DOPunchScale(Vector3.down * 0.5f, CharClickAniTime, 1, 1f);
            GM.MapingScp.SetMoveLock(false, CharClickAniTime);
        }
    }

    public float CharClickAniTime;
    #endregion

    #region TestingObj

    private DecorationObject Last_CharModel_DecObj;

    public void ReadText_SetCharModel(Text Input) {
        SetCharModel(Input.text);
    }
    /// <summary>
    /// Adds the "Decoration/" prefix when it is missing, so "Rabbit" becomes "Decoration/Rabbit".
    /// It returns early when that model is already shown or none is found. The choice is saved, the
    /// old model shrinks and is destroyed, and the new one grows in under P.
    /// </summary>
    public void SetCharModel(string TargetPath) {
        string Target = "Decoration/";
        if (TargetPath.Length < Target.Length) { TargetPath = Target + TargetPath; }
        else {
            if (TargetPath.Substring(0, Target.Length) != Target) {
                TargetPath = Target + TargetPath;
            }
        }
        DecorationObject CharModel_DecObj = new DecorationObject();
        if (Last_CharModel_DecObj != null && Last_CharModel_DecObj.Path == TargetPath) { return; }
        CharModel_DecObj.Path = TargetPath;
        if (CharModel_DecObj.Model == null) { return; }
        CharModel_DecObj.Model = Instantiate(CharModel_DecObj.Model);
        DecorationBehaviour DecBehav = CharModel_DecObj.Model.GetComponent<DecorationBehaviour>();
        CapsuleCollider Capsule = CharModel_DecObj.Model.GetComponent<CapsuleCollider>();
        if (Capsule != null) {
            Capsule.enabled = false;
        }
        // Raises the value icon by the model's PopPos so it sits above that model's head.
        ValueObj.transform.localPosition = Vector3.up * 5f * DecBehav.PopPos;
        Preference.Set("ModelPath", TargetPath);
        Preference.Save();
        float T = 0.3f;
        Sequence Cons_L = null;
        Sequence Cons_N = null;
        GameObject Last_CharModel = (Last_CharModel_DecObj != null ? Last_CharModel_DecObj.Model : null);
        if (Last_CharModel_DecObj != null) {
            Cons_L = DOTween.Sequence()
                .Append(Last_CharModel.transform.DOScale(Vector3.zero, T).SetEase(Ease.InBack))
                .AppendCallback(() => {
                    if (Last_CharModel != null) {
                        Destroy(Last_CharModel);
                    }
                });
        }
        Cons_N = DOTween.Sequence()
            .OnStart(() => {
                CharModel_DecObj.Model.transform.SetParent(P.transform);
                CharModel_DecObj.Model.transform.localPosition = Vector3.zero;
                CharModel_DecObj.Model.transform.localRotation = Quaternion.identity;
                CharModel_DecObj.Model.transform.localScale = Vector3.zero;
            })
            .Append(CharModel_DecObj.Model.transform.DOScale(Vector3.one, T).SetEase(Ease.OutBack))
            .OnComplete(() => {
                // Only active children with a PlayerModel join B_Body, so only those are
                // recoloured by SetCharColor.
                B_Body = new List<PlayerModel>();
                for (int i = 0; i < CharModel_DecObj.Model.transform.childCount; i++) {
                    if (CharModel_DecObj.Model.transform.GetChild(i).gameObject.activeSelf) {
                        PlayerModel PM = (CharModel_DecObj.Model.transform.GetChild(i).GetComponent<PlayerModel>());
                        if (PM != null) {
                            B_Body.Add(PM);
                        }
                    }
                }
                SetCharColor(MainValue);
                // The new model becomes current only after its grow animation completes.
                Last_CharModel_DecObj = CharModel_DecObj;
            });
        if (Last_CharModel_DecObj != null) {
            Cons_L.Play();
        }
        Cons_N.Play();
    }
    
    #endregion
    private bool IsHeadValueAniPlaying;
    /// <summary>
    /// Showing starts the icon at scale 0 and lets SetValueIcon tween it up. Hiding shrinks it over
    /// 0.3 s before deactivating ValueObj.
    /// </summary>
    public void SetHeadValue(bool Bln) {
        IsValueShow = Bln;
        if (Bln) {
            ValueT.transform.localScale = Vector3.zero;
            ValueObj.SetActive(true);
            SetValueIcon(MainValue);
        } else {
            DOTween.Sequence()
                .Append(ValueT.transform.DOScale(0f, 0.3f).SetEase(Ease.OutBack))
                .AppendCallback(() => {
                    ValueObj.SetActive(false);
                });
        }
    }

    public void Pass() {}

}
