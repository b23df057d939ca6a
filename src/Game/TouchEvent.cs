/*
 * Turns screen input into gameplay while GM reports a running game. A press on the collider named
 * "PlatSide" starts a drag that turns the main character's LookRotate around the screen centre. A
 * one-finger tap on a cell moves the character there or plays its self-click. A two-finger pinch
 * moves a 0–1 view value that goes to the gyro script. Nothing is handled while TouchCheck is
 * false or the UI click script reports a message. TapDown marks an active drag, and TouchClean
 * keeps a new drag from starting until the touch count has dropped to zero.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

public class TouchEvent : MonoBehaviour
{
    public const bool UseTwiStep = false;
    public GameManager GM;
    private Camera Cam;
    public Text PrintTxt;
    public bool TouchCheck = true;
    private bool TapDown;
    public GameObject PlatSide;
    private Vector2 PlatCenter;
    /// <summary>
    /// Pinch pixels per full unit of ViewValue: fingers spreading 60 px lowers ViewValue by 0.1.
    /// </summary>
    private float ZoomCorrection = 600;
    private bool TouchClean = true;
    /// <summary>
    /// LookRotate captured at press; each frame's drag angle is applied to this base rather than
    /// accumulated.
    /// </summary>
    private float ReAngle;
    private Vector2 RotatePosA, RotatePosB;
    private Vector3 TopVec;
    /// <summary>
    /// Pinch zoom level, clamped to [0,1] and starting at 1.
    /// </summary>
    private float ViewValue = 1.0f;
    private Touch oldTouch1, oldTouch2;
    /// <summary>
    /// Written as a side effect of IsMotherCell; OnClick reads it only when that call returns true.
    /// </summary>
    private GameObject MotherCell;
    private CellPos LastTwiCell;
    /// <summary>
    /// Set while the character-click animation plays so repeated taps don't restart it; cleared by
    /// SetIsCharClick via Invoke.
    /// </summary>
    private bool IsCharClick;

    void Start()
    {
        Cam = GM.MainCam;
        // Screen centre is computed once here; integer halves, e.g. 1080x1920 gives (540,960).
        PlatCenter = new Vector2(Screen.width / 2, Screen.height / 2);
    }

    void Update()
    {
        if(GM.IsGaming)
        {
          if(Input.touchCount == 0)
          { TouchClean = true; }

          if(TouchCheck && !GM.UIClickScp.IsMsg)
          {
             if(Input.touchCount == 1)
             {
                // A lifting single finger with no drag active counts as a tap, located through
                // Input.mousePosition.
                if(Input.GetTouch(0).phase == TouchPhase.Ended && !TapDown)
                { OnClick(Input.mousePosition); }
             }

             // A drag may start only on the frame the button goes down, with no drag active and
             // after all fingers had lifted.
             if(Input.GetMouseButtonDown(0) && !TapDown && TouchClean)
             {//按下時
                Ray ray = Cam.ScreenPointToRay(Input.mousePosition); RaycastHit hit;
                if(Physics.Raycast(ray, out hit))
                {//點到了
                    if(hit.collider.name == "PlatSide")
                    {//點到角色周圍
                        TapDown = true;

                        // Press position and base angle are stored relative to the centre, so
                        // later frames measure rotation around it.
                        RotatePosA = new Vector2(Input.mousePosition.x, Input.mousePosition.y) - PlatCenter;
                        ReAngle = GM.MainCharScp.LookRotate;
                        GM.MainCharScp.IsLookRotate = true;
                        TopVec = new Vector3(0, 0, GM.CamAngle);
                        TouchClean = false;
                    }
                }
             }

             if(TapDown)
             {
                    SavingPower.WaitingTime = 0;
                    
                    if(CheckTouchMove())
                    {//按下同時移動
                        // The first drag movement kills any look-point tween still running so the
                        // finger takes over.
                        if(GM.IsStartRotating)
                        {
                            GM.LookPoint.transform.DOKill();
                            GM.IsStartRotating = false;
                        }

                       RotatePosB = new Vector2(Input.mousePosition.x, Input.mousePosition.y) - PlatCenter;
                       // Vector2.Angle is unsigned (0–180) and AngleSigned supplies the direction:
                       // press (100,0), now (0,100) gives 90, so with sign +1 LookRotate becomes
                       // ReAngle − 90.
                       float angle = Vector2.Angle(RotatePosA, RotatePosB);
                       float sign = AngleSigned(RotatePosA, RotatePosB, TopVec * -1);
                       GM.MainCharScp.LookRotate = ReAngle - angle * sign;
                    }

                    // Releasing, or adding a second finger, ends the drag; the pinch below can
                    // then run in the same frame.
                    if(Input.GetMouseButtonUp(0) || Input.touchCount > 1)
                    { UnLockTapDown(); }
             }

             if (Input.touchCount > 1)
             { ZoomCheck(); }
          }
        }
    }

    public void UnLockTapDown()
    {
        TapDown = false;
        GM.MainCharScp.IsLookRotate = false;
    }

    public float AngleSigned(Vector3 v1, Vector3 v2, Vector3 n)
    {
        // Only the direction survives: Mathf.Sign turns the signed angle into −1 or 1, and returns
        // 1 for zero, so collinear vectors count as positive.
        return Mathf.Sign(Mathf.Atan2(Vector3.Dot(n, Vector3.Cross(v1, v2)), Vector3.Dot(v1, v2)) * Mathf.Rad2Deg);
    }

    private bool CheckTouchMove()
    {
        return (Input.touchCount <= 1) && (Input.GetTouch(0).phase == TouchPhase.Moved);
    }

    public void ZoomCheck()
    {
        if (GM.MapGateScp.IsEnterZoom)
        { return; }

        Touch newTouch1 = Input.GetTouch(0);
        Touch newTouch2 = Input.GetTouch(1);

        //第二点刚开始接触屏幕, 只记录，不做处理   
        if (newTouch2.phase == TouchPhase.Began)
        {
            oldTouch2 = newTouch2;
            oldTouch1 = newTouch1;
            return;
        }

        if (newTouch1.phase != TouchPhase.Moved && newTouch2.phase != TouchPhase.Moved)
        { return; }

        //计算老的两点距离和新的两点间距离，变大要放大模型，否则反正  
        float oldDistance = Vector2.Distance(oldTouch1.position, oldTouch2.position);
        float newDistance = Vector2.Distance(newTouch1.position, newTouch2.position);

        //两个距离之差，为正表示放大手势， 为负表示缩小手势  
        float offset = newDistance - oldDistance;

        //计算缩放比例  
        float scaleFactor = offset / ZoomCorrection;

        // Old distance 200 and new 320 give offset 120 and factor 0.2, so ViewValue goes from 1 to
        // 0.8; spreading fingers lowers it.
        ViewValue = Mathf.Clamp(ViewValue - scaleFactor, 0, 1);

        GM.GyroScp.GyroAct(ViewValue);

        //修正上一次的坐标点  
        oldTouch1 = newTouch1;
        oldTouch2 = newTouch2;
    }

    public void OnClick(Vector3 Pos)
    {
        Ray ray = Cam.ScreenPointToRay(Pos); RaycastHit hit;
        if (!Physics.Raycast(ray, out hit))
        {//點不到東西
            return;
        }
        GameObject touchObj = hit.collider.gameObject;

        // A hit on a child object is replaced by its nearest ancestor tagged "Cell".
        if (IsMotherCell(touchObj.transform))
        { touchObj = MotherCell; }

        if(touchObj.tag != "Cell")
        {//點到的東西不是格子
            return;
        }

        // The character check runs first, so a tap on the character's own cell plays the click
        // animation instead of moving.
        bool ClickedChar = ClickChar(touchObj);

        if (!GM.MainCharScp.IsRun && !GM.MainCharScp.ClickSelfLock && !ClickedChar)
        {//沒點到角色、角色非跑動中
                MoveTo(Cell.Net[touchObj]);
        }
    }

    /// <summary>
    /// Walks up the parent chain until it meets a "Cell" tag (true), a "Player" tag, or the root
    /// (false), updating MotherCell on the way.
    /// </summary>
    private bool IsMotherCell(Transform Trans)
    {
        if (Trans == null)
        { return false; }

        if (Trans.tag == "Player")
        { return false; }

        if (Trans.tag == "Cell")
        {
            MotherCell = Trans.gameObject;
            return Trans;
        }
        else
        {
            if(Trans.transform.parent != null)
            {
                MotherCell = Trans.parent.gameObject;
                return IsMotherCell(MotherCell.transform);
        }
        }

        return false;
    }

    public void MoveTo(CellBehaviour CB)
    {
        // The move list is reset before MainBallMove fills it. A false result means no path, and
        // the cell gets Click; otherwise a move sound with pitch 0.8–1.2 plays and the cell gets
        // Enter.
        GM.MainCharScp.MoveCellList = new List<CellPos>();
        bool Ans = GM.MainCharScp.MainBallMove(CB);

        if (!Ans)
        {//沒路徑
            CB.Click();
        }
        else
        {//有路徑
            GM.AudioScp.PlaySound("Move", Random.Range(0.8f, 1.2f));
            CB.Enter();
        }
    }

    private List<CellPos> IsTwiStep(GameObject A,GameObject B)
    {
        if (A.tag=="Cell" && B.tag=="Cell")
        {
            List<CellPos> Temp1, Ans;
            CellBehaviour TheCell;
            Temp1 = new List<CellPos>(Cell.Net[A].GetNeighborList());
            Ans = new List<CellPos>();

            foreach (CellPos A0 in Cell.Net[B].GetNeighborList())
            {
                foreach (CellPos B0 in Temp1)
                {
                    if (B0 == A0)
                    {
                        TheCell = Cell.Net[A0];
                        if (TheCell.gameObject.activeInHierarchy && TheCell.CanAcross)
                        { Ans.Add(A0); }
                    }
                }
            }
            return Ans;
        }
        else
            return new List<CellPos>();
    }

    private bool ClickChar(GameObject hit)
    {
        // Returns true whenever the cell is one the character is on, even if the animation was
        // skipped, so fast repeat taps still don't move.
        if (hit.tag == "Cell" && !GM.MainCharScp.ClickSelfLock && GM.MainCharScp.IsOn(hit))
        {
            if (!IsCharClick && !GM.MainCharScp.ClickSelfLock)
            {
                float AniTime = 0.3f;
                GM.MainCharScp.CharClickAniTime = AniTime;
                GM.MainCharScp.ClickSelf();
                IsCharClick = true;
                // Invoke finds the reset by its method name string, so renaming SetIsCharClick
                // stops the reset.
                Invoke("SetIsCharClick", AniTime);
            }
            return true;
        }
        return false;
    }

    private void SetIsCharClick()
    { IsCharClick = false; }

    public void SetTouchCheck(bool Bln, float Delay = 0)
    { StartCoroutine(IE_SetTouchCheck(Bln, Delay)); }

    /// <summary>
    /// Calls made close together each apply their value once their own delay runs out.
    /// </summary>
    IEnumerator IE_SetTouchCheck(bool Bln, float Delay)
    {
        yield return new WaitForSeconds(Delay);
        TouchCheck = Bln;
    }
}
