/*
 * One hex cell of the map. It tracks its grid position, map slot, height, walkability and
 * visibility, plus an optional value ball, machine, NPC and decorations, and it passes player
 * input on to them. Initialize resets a cell for reuse. Click and Enter pass events on to active
 * decorations and the machine. GetNeighborList works out the six adjacent positions from an offset
 * table chosen by column parity. The static GM must be assigned before Index, Value, Click or
 * AddMachine are used, because they read the map slots, ball prefabs, shared cursor and main
 * character from it.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
public class CellBehaviour : MonoBehaviour
{
    public static GameManager GM;
    [HideInInspector]
    public CellPos Pos;
    bool _Active;
    /// <summary>
    /// Starts at -1, so the first assignment of any real slot reparents the cell.
    /// </summary>
    int _Index = -1;
    int _Height;
    public bool CanAcross;
    public bool Active
    {
        get { return _Active; }
        set
        {
            // Only a real change calls SetActive, so repeated assignments of the same value do
            // nothing.
            if (_Active != value)
            {
                gameObject.SetActive(value);
                _Active = value;
            }
        }
    }
    public int Index
    {
        get { return _Index; }
        set
        {
            if (_Index != value)
            {
                // Reparents the cell under GM.MapIndex[value], so the map slot decides which
                // container holds it.
                transform.SetParent(GM.MapIndex[value].transform);
                _Index = value;
            }
        }
    }
    public int Height
    {
        get { return _Height; }
        set
        {
            // The check compares the actual local y with value*0.1 rather than _Height, so a
            // height of 3 puts the cell at y 0.3. _Height is updated only when the position really
            // moves.
            if (transform.localPosition.y != value * 0.1f)
            {
                _Height = value;
                transform.localPosition = new Vector3(transform.localPosition.x, value * 0.1f, transform.localPosition.z);
            }
        }
    }
    /// <summary>
    /// Initialize gives each cell a random period from 10 to 20. The ball animator plays at
    /// 1/SelfFloat, which gives a speed between 0.05 and 0.1.
    /// </summary>
    float SelfFloat;
    [HideInInspector]
    public int MachineType = 0;
    public Machine CellMachine;
    [HideInInspector]
    public NPC CellNPC;
    [HideInInspector]
    public List<DecorationBehaviour> CellDecorationEvent;
    MeshRenderer CellRenderer;
    bool _YouCantSeeMe;
    public bool YouCantSeeMe
    {
        get { return _YouCantSeeMe; }
        set
        {
            // The renderer is looked up on first use and cached; only the renderer is switched
            // off, and the object stays active.
            if (CellRenderer == null)
            {
                CellRenderer = GetComponent<MeshRenderer>();
            }
            CellRenderer.enabled = (!value);
            _YouCantSeeMe = value;
        }
    }
    [HideInInspector]
    public GameObject MyVB;
    [HideInInspector]
    public Animator VBAnimator;
    int _Value;
    public int Value
    {
        get { return _Value; }
        set
        {
            // Only the magnitude picks a ball, so -3 and 3 both use ValueBallPrefab[3]. A
            // magnitude above 6 counts as 0 and shows no ball, yet the signed value is still
            // stored and passed to SetValueBallMat.
            int CellValue = Mathf.Abs(value);
            if (CellValue > 6)
            {
                CellValue = 0;
            }
            if (CellValue == 0)
            {
                if (MyVB != null)
                {
                    // An old ball shrinks to nothing over 0.1 s and is destroyed when that time is
                    // up.
                    MyVB.transform.DOScale(Vector3.zero, 0.1f);
                    Destroy(MyVB, 0.1f);
                }
                SetVBAnimator(false);
            }
            else
            {
                if (MyVB != null)
                {
                    // Replacing a ball destroys the old one at once instead of shrinking it.
                    Destroy(MyVB);
                }
                // Must run before the parenting below, because this call is what looks up
                // VBAnimator.
                SetVBAnimator(true);
                // The ball spawns at the cell with a random yaw in 60-degree steps. Random.Range
                // with ints excludes the upper bound, so it picks 0 to CellSideCount-1 steps.
                MyVB = Instantiate(GM.ValueBallPrefab[CellValue], transform.position, Quaternion.Euler(0, 60 * Random.Range(0, GameManager.CellSideCount), 0)) as GameObject;
                // Sized to 70% of the cell's world scale and lifted one unit above the ValueBall
                // child it is parented to.
                MyVB.transform.localScale = transform.lossyScale * 0.7f;
                MyVB.transform.SetParent(VBAnimator.transform);
                MyVB.transform.localPosition = Vector3.up * 1f;
                GM.SetValueBallMat(MyVB, value);
            }
            _Value = value;
        }
    }
    void SetVBAnimator(bool Act)
    {
        if (VBAnimator == null)
        {
            // Finds the child named ValueBall once and caches its Animator.
            VBAnimator = transform.FindChild("ValueBall").GetComponent<Animator>();
        }
        if (Act)
        {
            VBAnimator.speed = 1f / SelfFloat;
            VBAnimator.enabled = true;
        }
        else
        {
            VBAnimator.enabled = false;
        }
    }
    /// <summary>
    /// Index 0 only has its ball, machine and decorations cleared. Every other cell also rerolls
    /// SelfFloat and is made walkable, visible, machine-free and NPC-free again.
    /// </summary>
    public void Initialize()
    {
        if (Index == 0)
        {
            if (Value != 0)
            {
                Value = 0;
            }
            CleanMachine();
            CleanDecoration();
        }
        else
        {
            SelfFloat = Random.Range(10f, 20f);
            CanAcross = true;
            if (Value != 0)
            {
                Value = 0;
            }
            MachineType = 0;
            YouCantSeeMe = false;
            CellNPC = null;
            CleanMachine();
            CleanDecoration();
        }
    }
    public void Click()
    {
        // The NPC speaks only when the main character stands on one of the six adjacent cells.
        if (CellNPC != null && IsNeighbor(GM.MainCharScp.Pos))
        {
            CellNPC.Speak();
        }
        if (CanAcross)
        {
            float CD = 0.6f;
            //產生游標腳下的光圈範圍
            SpriteRenderer CurSor = GM.CellDot;
            // GM.CellDot is one shared sprite. Each click kills its running transform tweens and
            // moves it under this cell, then grows it from 0 to 1.5 while it fades from opaque to
            // clear over 0.6 s.
            CurSor.transform.DOKill();
            CurSor.transform.SetParent(transform);
            CurSor.transform.localPosition = Vector3.up * 0.001f;
            CurSor.transform.localScale = Vector3.zero;
            CurSor.transform.DOScale(1.5f, CD);
            CurSor.color = new Color(CurSor.color.r, CurSor.color.g, CurSor.color.b, 1);
            CurSor.DOFade(0, CD).SetEase(Ease.InOutQuad);
        }
        foreach (DecorationBehaviour Inder in CellDecorationEvent)
        {
            if (CheckDecorationEvent(Inder))
            {
                Inder.Click();
            }
        }
        if (CellMachine != null)
        {
            CellMachine.Click();
        }
    }
    public void Enter()
    {
        foreach (DecorationBehaviour Inder in CellDecorationEvent)
        {
            if (CheckDecorationEvent(Inder))
            {
                Inder.Enter();
            }
        }
    }
    public void NextCellEvent()
    {
        // A cell whose object is inactive in the hierarchy raises no decoration events.
        if (this.gameObject.activeInHierarchy)
        {
            foreach (DecorationBehaviour Inder in CellDecorationEvent)
            {
                if (CheckDecorationEvent(Inder))
                {
                    Inder.AroundEnter();
                }
            }
        }
    }
    public void NextCellLeaveEvent()
    {
        if (this.gameObject.activeInHierarchy)
        {
            foreach (DecorationBehaviour Inder in CellDecorationEvent)
            {
                if (CheckDecorationEvent(Inder))
                {
                    Inder.AroundLeave();
                }
            }
        }
    }
    /// <summary>
    /// Every event loop skips null and inactive decorations.
    /// </summary>
    bool CheckDecorationEvent(DecorationBehaviour Inder)
    {
        if (Inder != null)
        {
            return Inder.gameObject.activeInHierarchy;
        }
        else
        {
            return false;
        }
    }
    public bool IsNeighbor(CellPos otherCellPos)
    {
        foreach (CellPos Inder in GetNeighborList())
        {
            if (Inder == otherCellPos)
            { return true; }
        }
        return false;
    }
    /// <summary>
    /// Two offset tables for a column-offset hex grid, chosen by the parity of Pos.x. Even columns
    /// reach diagonally to row -1 and odd columns to row +1.
    /// </summary>
    static List<CellPos>[] _NextCellList = null;
    static List<CellPos>[] NextCellList
    {
        get
        {
            if (_NextCellList == null)
            {
                _NextCellList = new List<CellPos>[]{
                    new List<CellPos>()
                    {
                        new CellPos(0,-1),
                        new CellPos(0,1),
                        new CellPos(-1,0),
                        new CellPos(1,0),
                        new CellPos(-1,-1),
                        new CellPos(1,-1)
                    },
                    new List<CellPos>()
                    {
                        new CellPos(0,-1),
                        new CellPos(0,1),
                        new CellPos(-1,0),
                        new CellPos(1,0),
                        new CellPos(-1,1),
                        new CellPos(1,1)
                    }
                };
            }
            return _NextCellList;
        }
    }
    public CellPos[] GetNeighborList()
    {
        // ToArray copies the chosen list, so writing the shifted positions into the array leaves
        // the shared static table untouched.
        CellPos[] Ary = NextCellList[Pos.x % 2].ToArray();
        for (int i = 0; i < Ary.Length; i++)
        {
            Ary[i] += Pos;
        }
        return Ary;
    }
    public void CleanMachine()
    {
        if (CellMachine != null)
        {
            CellMachine.Kill();
            CellMachine = null;
        }
    }
    public void CleanDecoration()
    {
        if (CellDecorationEvent != null && CellDecorationEvent.Count > 0)
        {
            // Works on a copy, so the loop is unaffected if RemoveDecoration changes
            // CellDecorationEvent.
            DecorationBehaviour[] Ary = new DecorationBehaviour[CellDecorationEvent.Count];
            CellDecorationEvent.CopyTo(Ary);
            foreach (DecorationBehaviour Inder in Ary)
            {
                Inder.DecObj.RemoveDecoration();
            }
        }
        // Always ends with a fresh empty list, which also creates the list when it was null.
        CellDecorationEvent = new List<DecorationBehaviour>();
    }
    public Machine AddMachine(int MachineInx)
    {
        return GM.MapingScp.AddMachine(this, MachineInx);
    }
    /// <summary>
    /// Once it has been looked up, the ball animator is switched on and off along with the cell
    /// object.
    /// </summary>
    void OnEnable()
    {
        if (VBAnimator != null)
        {
            VBAnimator.enabled = true;
        }
    }
    void OnDisable()
    {
        if (VBAnimator != null)
        {
            VBAnimator.enabled = false;
        }
    }
}
