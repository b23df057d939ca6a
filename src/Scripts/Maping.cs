/*
 * Builds a hexagonal grid of cells once at startup, then shows maps on it through a timed
 * sequence: ShowMap fades a screen overlay in, sets Maps.NowMapMember, and a coroutine calls
 * ResetMap, PrepareMap and StartMap in turn. IsResetDone ties the first two together: ResetMap
 * sets it and returns early while it is set, and PrepareMap clears it. FadeControl keeps its
 * pending raycast coroutine in a stack so the next fade can cancel it. The same file reads the map
 * list, turns localized NPC text into Dialog sentences that NPCUI plays one by one (running
 * bracketed sentences as commands), wraps PlayerPrefs, and pauses the game by showing a
 * screenshot.
 */
using System.Collections.Generic;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class Maping : MonoBehaviour
{
    public List<GameObject> SoundObjectList;

    /// <summary>
    /// Grid spacing unit used by PolyPos.
    /// </summary>
    public const float CellL = 5f;
    /// <summary>
    /// Also used as the main character's scale in ResetMap and as the last wait before StartMap in
    /// ShowMap.
    /// </summary>
    public const float CellH = 0.1f;
    /// <summary>
    /// Grid size passed to CreateMap in Start, so the grid has 20 x 15 = 300 cells.
    /// </summary>
    public const int MapW = 20;
    public const int MapH = 15;

    public GameManager GM;
    public GameObject Cell_GO;
    public GameObject Mothers;
    public Light[] SceneLight;

    public GameObject GameUI;
    public Image Am_Filter;
    public GameObject Plat;
    public GameObject PlatDiv;
    public List<GameObject> DecorationList;
    public List<Machine> MachineList;

    /// <summary>
    /// A machine type number is its position in this list, matching the switch in CatchMachine;
    /// position 0 is the plain cell with no machine.
    /// </summary>
    public static List<string> Machines;
    public Material RefM;

    /// <summary>
    /// Makes the next PrepareMap rebuild the map from its file even if one is cached; PrepareMap
    /// clears it.
    /// </summary>
    public bool ReloadMap;

    public AmplifyColorEffect MainAmplifyColor;

    public GameObject NPCPop;

    public List<string> Themes = new List<string>
    {
        "Basic",
        "Desert",
        "Forest"
    };

    /// <summary>
    /// Set by ResetMap and cleared by PrepareMap, so a second ResetMap before the next PrepareMap
    /// returns without doing anything.
    /// </summary>
    public bool IsResetDone;

    /// <summary>
    /// Holds the raycast coroutine started by the last FadeControl call so the next call can stop
    /// it.
    /// </summary>
    private Stack<IEnumerator> Coroutines = new Stack<IEnumerator>();

    private void RegMachineType()
    {
        // Order matters: each entry's position is the type number used by CatchMachine and
        // AddMachine, and Awake sizes the GameManager arrays from this count (9).
        Machines = new List<string>
        {
            "Cell",
            "ConditionalGate",
            "Piston",
            "PistonSwitch",
            "Bridge",
            "CookieFloor",
            "WormHole",
            "Converter",
            "MagicBook"
        };
    }

    /// <summary>
    /// Removes any machine already on the cell first, then adds the component for the type number;
    /// 0 or any number above 8 adds nothing and returns null.
    /// </summary>
    private Machine CatchMachine(CellBehaviour C, int MachineInx)
    {
        GameObject Target = C.gameObject;
        if (C.CellMachine != null)
        {
            C.CleanMachine();
        }
        switch (MachineInx)
        {
            case 1:
                return Target.AddComponent<ConditionalGate>();
            case 2:
                return Target.AddComponent<Piston>();
            case 3:
                return Target.AddComponent<PistonSwitch>();
            case 4:
                return Target.AddComponent<Bridge>();
            case 5:
                return Target.AddComponent<CookieFloor>();
            case 6:
                return Target.AddComponent<WormHole>();
            case 7:
                return Target.AddComponent<Converter>();
            case 8:
                return Target.AddComponent<MagicBook>();
        }
        return null;
    }

    /// <summary>
    /// Type 0 leaves the cell untouched; otherwise the new machine and the cell point at each
    /// other, the cell records the type, and the machine joins MachineList, which ResetMap
    /// replaces.
    /// </summary>
    public Machine AddMachine(CellBehaviour C, int MachineInx)
    {
        if (MachineInx == 0)
        {
            return null;
        }
        Machine M = CatchMachine(C, MachineInx);
        M.CB = C;
        C.MachineType = MachineInx;
        C.CellMachine = M;
        if (M != null)
        {
            MachineList.Add(M);
        }
        return M;
    }

    private void Awake()
    {
        RegMachineType();
        // Awake runs before any Start, so the machine list and these arrays exist before CreateMap
        // builds cells.
        GM.MachinePrefab = new GameObject[Machines.Count];
        GM.MachineMat = new Material[Machines.Count];
    }

    private void Start()
    {
        // The grid is built once per scene; this ResetMap leaves IsResetDone true, so the next
        // ResetMap is skipped until PrepareMap clears the flag.
        CreateMap(MapW, MapH);
        ResetMap();
    } 

    /// <summary>
    /// With DelayTime 0 the action runs as soon as the coroutine starts, without yielding.
    /// </summary>
    public IEnumerator Delay(UnityEngine.Events.UnityAction Ev, float DelayTime)
    {
        if (DelayTime != 0)
        {
            yield return new WaitForSeconds(DelayTime);
        }
        Ev();
    }

    /// <summary>
    /// Reloads the current map with no delay and a 1 second fade: ResetMap at 0.5 s, PrepareMap at
    /// 1.0 s, StartMap at 1.1 s, then EnterMap at 1.5 s, after the map has started.
    /// </summary>
    public void Game_Restart()
    {
        ShowMap(Maps.NowIndex, 0, 1);
        StartCoroutine(EnterMap_IE(1.5f));
        // Stops any running tween on the restart button and restores its scale, so it is not left
        // partly scaled.
        GM.UIClickScp.RestartBtn.transform.DOKill();
        GM.UIClickScp.RestartBtn.transform.localScale = Vector3.one;
        GM.AchiAdd("RestartTimes", 1);
    }

    public IEnumerator Game_Restart(float Delay)
    {
        yield return new WaitForSeconds(Delay);
        Game_Restart();
    }

    /// <summary>
    /// Same reload and entry timing as Game_Restart, but counts a death instead of a restart.
    /// </summary>
    public void Game_Died()
    {
        ShowMap(Maps.NowIndex, 0, 1);
        StartCoroutine(EnterMap_IE(1.5f));
        GM.AchiAdd("Died", 1);
    }

    /// <summary>
    /// Fades the overlay in and returns the fade length, 1 second with the default arguments.
    /// </summary>
    public float Game_End()
    {
        return FadeControl(true);
    }

    public IEnumerator Game_End(float Delay)
    {
        yield return new WaitForSeconds(Delay);
        Game_End();
    }

    /// <summary>
    /// Only the StartMap step; it does not reset or load a map.
    /// </summary>
    public void Game_Start()
    {
        StartMap();
    }

    public IEnumerator Game_Start(float Delay)
    {
        yield return new WaitForSeconds(Delay);
        Game_Start();
    }

    /// <summary>
    /// Runs once from Start. The template is disabled first so every clone starts inactive. Each
    /// cell is stored in CellNet.MapCell by grid position and in CellNet.MapCellGO by its
    /// GameObject. The x loop runs over width and the z loop over height.
    /// </summary>
    private void CreateMap(int MaxW, int MaxH)
    {
        Cell_GO.GetComponent<MeshRenderer>().sharedMaterial = RefM;
        Cell_GO.SetActive(false);

        for (int j = 0; j < MaxW; j++)
        {
            for (int k = 0; k < MaxH; k++)
            {
                CellPos Pos = new CellPos(j, k);
                GameObject TrCell = CreateCell(Pos);

                CellNet.MapCell[j, k] = TrCell.GetComponent<CellBehaviour>();
                CellNet.MapCellGO[TrCell] = CellNet.MapCell[j, k];
                Pos.CellBehaviour.Pos = Pos;
            }
        }
        // The grid origin (0,0) becomes the starting main cell.
        GM.MainCell = Cell.Net[0, 0];
        // One static GameManager reference shared by all cells.
        CellBehaviour.GM = GM;
        Resources.UnloadUnusedAssets();
        // ShowMap_IE checks this flag before showing a map.
        GM.MapReady = true;
    }

    /// <summary>
    /// Returns early if already done since the last PrepareMap; otherwise destroys decorations,
    /// clears the platform container and re-initializes every cell.
    /// </summary>
    public void ResetMap()
    {
        if (IsResetDone)
        {
            return;
        }
        GM.MainCharScp.InitializeDelegate();
        GM.LookIndex = new CellPos[10];
        // The main character is reparented under Mothers and scaled to CellH (0.1).
        GM.MainChar.transform.SetParent(Mothers.transform);
        GM.MainChar.transform.localScale = Vector3.one * CellH;

        // A 所有物件 B對應列表 C初始化操作
        // A
        foreach (GameObject GO in DecorationList)
        {
            Destroy(GO);
        }
        if (PlatDiv.transform.childCount > 0)
        {
            // Destroy takes effect at the end of the frame, so childCount does not shrink inside
            // this loop and each child is visited.
            for (int i = 0; i < PlatDiv.transform.childCount; i++)
                Destroy(PlatDiv.transform.GetChild(i).gameObject);
        }

        // B
        DecorationList = new List<GameObject>();
        // New lists, and a new NPC dictionary below, are needed because NPC.Initialize uses
        // Dictionary.Add, which throws when the same name is added twice.
        MachineList = new List<Machine>();

        // C
        GM.NPCUIScp.NPCList = new Dictionary<string, NPC>();
        // Every cell in the grid is initialized, whether or not the next map uses it.
        foreach (var CB in CellNet.MapCell)
        {
            CB.Initialize();
        }
        GM.MainCharScp.LastMainValue = 0;
        // Moves GameUI back to its local origin.
        GM.MapingScp.GameUI.transform.localPosition = Vector2.zero;
        IsResetDone = true;
    }

    public void DestroyAllSound()
    {
        foreach (GameObject O in SoundObjectList)
        {
            Destroy(O);
        }
    }

    /// <summary>
    /// With no delay, the overlay fades in, the current map entry changes at once, and the steps
    /// are spaced from the fade length; with FadeTime 1 this gives ResetMap at 0.5 s, PrepareMap at
    /// 1.0 s when the overlay is opaque, and StartMap 0.1 s later. With a delay, ShowMap_IE waits
    /// and then calls ShowMap with the default fade time of 1.
    /// </summary>
    public void ShowMap(string Index, float Delay = 0, float FadeTime = 1)
    {
        if (Delay == 0)
        {
            float FadeEnd = FadeControl(true, 0, FadeTime);
            Maps.NowMapMember = GM.Maps[Index];
            StartCoroutine(ResetMap_PrepareMap_StartMap(FadeEnd / 2, FadeEnd / 2, CellH));
        }
        else
        {
            StartCoroutine(ShowMap_IE(Index, Delay));
        }
    }

    /// <summary>
    /// Shows the map only once CreateMap has set MapReady; otherwise it logs an error.
    /// </summary>
    public IEnumerator ShowMap_IE(string MapPath, float DelayTime)
    {
        yield return new WaitForSeconds(DelayTime);
        if (GM.MapReady)
        {
            ShowMap(MapPath);
        }
        else
        {
            Debug.LogError("載入失敗！");
        }
    }

    /// <summary>
    /// Each wait starts after the previous step, so the three delays add up.
    /// </summary>
    private IEnumerator ResetMap_PrepareMap_StartMap(float Delay, float Delay2, float Delay3)
    {
        yield return new WaitForSeconds(Delay);
        ResetMap();
        yield return new WaitForSeconds(Delay2);
        PrepareMap();
        yield return new WaitForSeconds(Delay3);
        StartMap();
    }

    /// <summary>
    /// Locks movement while loading. A map is parsed from its file only the first time or when
    /// ReloadMap is set; after that the MapStruct cached in the MapMember is applied again.
    /// </summary>
    public void PrepareMap()
    {
        //資源
        GM.MainCharScp.MoveLock = true;

        if (Maps.NowMapMember.HasMap && !ReloadMap)
        {
            Maps.NowMapMember.Map.SetMap(false);
        }
        else
        {
            MapStruct MS = new MapStruct();

            MS.GetMap(Maps.NowMapMember.Path, GM);
            MS.SetMap(false);
            Maps.NowMapMember.Map = MS;
        }

        GM.NPCUIScp.NPCBox.SetActive(false);
        GM.IsGaming = true;
        ReloadMap = false;

        Resources.UnloadUnusedAssets();

        // Clearing the flag lets the ResetMap in the next ShowMap run.
        IsResetDone = false;
    }

    /// <summary>
    /// Unpauses, fades the overlay out and closes open panels, then swings the camera pivot in. The
    /// start angle is offset 10 degrees around Y in a random direction and tweened back over 2.5 s;
    /// with a Y angle of 30 and Flag 1 it starts at 20 and turns to 30. IsStartRotating stays true
    /// until the tween completes.
    /// </summary>
    public void StartMap()
    {
        GM.SavingPowerScp.UnPause();
        GM.LookPoint.transform.DOKill();
        GM.UIClickScp.CloseAddView();
        FadeControl(false);
        if (GM.UIClickScp.IsInfoShow)
        {
            GM.UIClickScp.Info();
        }
        int Flag = Random.Range(0, 2) == 0 ? 1 : -1;
        Vector3 RotateA = Vector3.up * Flag * 10;
        Vector3 RotateB = GM.LookPoint.transform.rotation.eulerAngles;
        GM.LookPoint.transform.rotation = Quaternion.Euler(RotateB - RotateA);

        GM.LookPoint.transform.DOLocalRotate(RotateB, 2.5f).OnComplete(() => { GM.IsStartRotating = false; });
        GM.IsStartRotating = true;
    }

    /// <summary>
    /// Lets the player in after the map has started: the character jumps in and gyro control is
    /// unlocked.
    /// </summary>
    public void EnterMap()
    {
        GM.MainCharScp.Char_Jump(true, 0.5f, 1f);
        GM.GyroScp.LockGyro = false;
    }

    public IEnumerator EnterMap_IE(float Delay)
    {
        yield return new WaitForSeconds(Delay);
        EnterMap();
    }

    // Supporter
    private GameObject CreateCell(CellPos Pos)
    {
        // Each cell is placed at height 0 and named after its grid coordinates.
        GameObject Obj = Instantiate(Cell_GO, PolyPos(Pos.x, Pos.y, 0), Quaternion.identity) as GameObject;
        Obj.name = "Cell (" + Pos.x + " , " + Pos.y + " )";
        return Obj;
    }

    /// <summary>
    /// Lays cells out as a hex grid: columns are 1.5 x CellL apart and odd columns are shifted half
    /// a row. With CellL 5, (1,0) gives (7.5, h, 4.330127) and (2,1) gives (15, h, 8.660254).
    /// </summary>
    public Vector3 PolyPos(float x, float z, float h)
    {
        return new Vector3(x * CellL * 1.5f, h, (z * 2 + x % 2) * CellL * 0.8660254f);
    }

    /// <summary>
    /// With Delay 0 the lock changes at once; otherwise a coroutine changes it later.
    /// </summary>
    public void SetMoveLock(bool Value, float Delay = 0)
    {
        if (Delay == 0)
        {
            GM.MainCharScp.MoveLock = Value;
        }
        else
        {
            StartCoroutine(IE_SetMoveLock(Value, Delay));
        }
    }

    private IEnumerator IE_SetMoveLock(bool Value, float Delay)
    {
        yield return new WaitForSeconds(Delay);
        SetMoveLock(Value);
    }

    /// <summary>
    /// Showing the overlay (alpha 1) turns on raycast blocking and the move lock at once and turns
    /// GameUI off after FadeTime. Hiding it (alpha 0) turns GameUI on at once and releases raycasts
    /// and movement after FadeTime. The camera moves up 2 when showing and back to CameraPosY when
    /// hiding. Delay only delays the alpha tween; the result is FadeTime + Delay.
    /// </summary>
    public float FadeControl(bool FadeShow, float Delay = 0f, float FadeTime = 1f)
    {
        float TargetA = FadeShow ? 1 : 0;
        float SetActTime = FadeShow ? FadeTime : 0;
        float WaitTime = FadeShow ? 0 : FadeTime;

        // Stops the raycast change still pending from an earlier call, so a late toggle cannot
        // undo this call's state.
        foreach (IEnumerator I in Coroutines)
        {
            StopCoroutine(I);
        }
        Coroutines = new Stack<IEnumerator>();
        var Display = Set_RaycastTarget(GM.CamFade, FadeShow, WaitTime);
        Coroutines.Push(Display);
        StartCoroutine(Display);

        // OutQuint when fading in and InQuint when fading out.
        GM.CamFade.DOFade(TargetA, FadeTime).SetDelay(Delay).SetEase(FadeShow ? Ease.OutQuint : Ease.InQuint);

        GM.Set_Act(GameUI, !FadeShow, SetActTime);

        float EndY = GameManager.CameraPosY + 2 * (FadeShow ? 1 : 0);
        GM.MainCam.transform.DOLocalMoveY(EndY, FadeTime);

        SetMoveLock(FadeShow, WaitTime);
        return FadeTime + Delay;
    }

    /// <summary>
    /// Sets the overlay at once with no tween; its raycast coroutine is not put in the Coroutines
    /// stack, so FadeControl does not stop it.
    /// </summary>
    public void FadeSetAct(bool FadeShow)
    {
        StartCoroutine(Set_RaycastTarget(GM.CamFade, FadeShow, 0));
        Color C = GM.CamFade.color;
        C.a = FadeShow ? 1 : 0;
        GM.CamFade.color = C;
    }

    private IEnumerator Set_RaycastTarget(Graphic Obj, bool IsEnable, float Delay)
    {
        yield return new WaitForSeconds(Delay);
        Obj.raycastTarget = IsEnable;
    }
}
/// <summary>
/// Reads the map list when constructed and stores itself in the static Map. The map being played is
/// kept in the static NowMapMember, which NowIndex reads.
/// </summary>
public class Maps
{
    public Dictionary<string, MapMember> MapMemberList;
    public MapMember NowMap;

    public Maps()
    {
        ReadMapList();
        Map = this;
    }

    public static Maps Map;

    /// <summary>
    /// Reads NowMapMember, so a map must have been set, as ShowMap does, before this is used.
    /// </summary>
    public static string NowIndex => NowMapMember.Index;

    public static MapMember NowMapMember;

    public MapMember this[string MapInx] => MapMemberList[MapInx];

    /// <summary>
    /// Loads the Resources text "Map/MapList", and for each Map node stores maker, path, index and
    /// title keyed by index. A path without the "Map/" prefix gets it, so "Level1" becomes
    /// "Map/Level1". A later entry with the same index replaces an earlier one.
    /// </summary>
    private void ReadMapList()
    {
        string MapListString = (Resources.Load("Map/MapList") as TextAsset).text;
        TreeReader TR = new TreeReader(MapListString);

        MapMemberList = new Dictionary<string, MapMember>();

        foreach (ITree T in TR.Root.GetItem("MapList").GetItems("Map"))
        {
            if (T.Name != "Map")
            {
                continue;
            }
            MapMember MM = new MapMember();
            MM.Maker = T.Attribute["maker"];
            MM.Path = T.Attribute["name"];
            MM.Index = T.Attribute["index"];
            MM.Title = T.Attribute["title"];

            if (MM.Path.Substring(0, 4) != "Map/")
            {
                MM.Path = "Map/" + MM.Path;
            }
            MapMemberList[MM.Index] = MM;
        }
    }

    public bool HasMap(string Index)
    {
        return MapMemberList.ContainsKey(Index);
    }

    /// <summary>
    /// Returns the entry at that position in the dictionary's enumeration order, or null if the
    /// number is negative or not less than the count.
    /// </summary>
    public MapMember ByInt(int IntIndex)
    {
        int Counter = 0;
        foreach (MapMember MP in MapMemberList.Values)
        {
            if (Counter == IntIndex)
            {
                return MP;
            }
            Counter++;
        }
        return null;
    }
}
/// <summary>
/// HasMap becomes true once PrepareMap has cached a parsed MapStruct here.
/// </summary>
public class MapMember
{
    public string Index;
    public string Title;
    public string Path;
    public string Maker;
    public MapStruct Map;

    public bool HasMap => Map != null;
}
/// <summary>
/// Unlocks every map by storing "Open" under each map index in preferences and in the UI's pass
/// table, unlocks every achievement entry, or wipes all stored preferences and resets achievements.
/// </summary>
public class MasterControl : MonoBehaviour
{
    [SerializeField]
    private GameManager GM;
    [SerializeField]
    private UI_Click UIClickScp;

	
	public void OpenAllMap()
	{
		foreach(MapMember MMb in GM.Maps.MapMemberList.Values)
		{
			Preference.Set(MMb.Index,"Open");
			UIClickScp.MapPass[MMb.Index] = "Open";
		}
		Preference.Save();
		UIClickScp.RefreshMapPoolPoint();
		UIClickScp.LoadMapPass();
	}
	
	public void OpenAllAchi()
	{
		AchievementManager AchiM = GameManager.GM.AchiManagerScp;
		foreach(AchievementElement AE in AchiM.AchiUIList.Values)
		{
			AE.Active = true;
		}
	}
	
	public void CleanHistory()
	{
		Preference.DeleteAll();
		Preference.Save();
		UIClickScp.LoadMapPass();
		UIClickScp.RefreshMapPoolPoint();
		GM.AchiManagerScp.ResetAchievement();
	}
}

/// <summary>
/// Start fills Sentences from the inspector lines only when Sentences is still null, then drops the
/// inspector array either way.
/// </summary>
[RequireComponent(typeof(NPC))]
public class Dialog : MonoBehaviour
{
    public string Index;
    public string NextIndex;
    public string[] ScriptSentence;
    public List<Sentence> Sentences;

    public string[] EditorSentence;

    private void Start()
    {
        if (Sentences == null)
        {
            ClearDialog();
            SetDialog(EditorSentence);
        }
        EditorSentence = null;
    }

    public void SetDialog(string Sen)
    {
        DialogAdd(Sen);
    }

    public void SetDialog(string[] Sen)
    {
        foreach (string i in Sen)
        {
            DialogAdd(i);
        }
    }

    public void SetDialog(List<string> Sen)
    {
        foreach (string i in Sen)
        {
            DialogAdd(i);
        }
    }

    /// <summary>
    /// "[br]" in the text becomes a line break; the Sentence then decides whether the line is a
    /// command.
    /// </summary>
    public void DialogAdd(string Sen)
    {
        Sentences.Add(new Sentence(Sen.Replace("[br]","\n")));
    }

    public void ClearDialog()
    {
        Sentences = new List<Sentence>();
    }
}

/// <summary>
/// A line wrapped in square brackets is a command: IsSyntax becomes true and the brackets are
/// removed, so "[Next=B]" becomes "Next=B" and "[]" becomes empty. Null or empty input gives empty
/// content and leaves IsSyntax as it was.
/// </summary>
public class Sentence
{
    public bool IsSyntax;

    private string _Content;

    public Sentence(string S)
    {
        this.Content = S;
    }

    public string Content
    {
        get => _Content;
        set
        {
            if(value != string.Empty && value != null)
            {
                IsSyntax = value.Substring(0, 1) == "[" && value.Substring(value.Length-1, 1) == "]";
                if (IsSyntax)
                {
                    _Content = value.Substring(1, value.Length - 2);
                }
                else
                {
                    _Content = value;
                }
            }
            else
            {
                _Content = string.Empty;
            }
        }
    }
}

/// <summary>
/// Initialize registers each attached Dialog with a non-empty Index (a repeated Index makes Add
/// throw), links the NPC to its parent cell if that parent is tagged "Cell", and adds it to NPCUI
/// under its GameObject name. It then makes a scaled copy of the model, places a pop marker at the
/// scaled pop height, loads localized text and keeps it updated on language change until OnDestroy.
/// </summary>
[DisallowMultipleComponent]
public class NPC : DecorationBehaviour
{

    private CellBehaviour MotherCell;
    private GameObject Pop;

    public string NPCName;
    public GameObject NPCModel;
    public DecorationBehaviour ModelDB;

    public Dictionary<string, Dialog> NPCDialogs = new Dictionary<string, Dialog>();

    public string SpeakIndex;

    public float ModelScale = 1f;

    public void Initialize()
    {
        GM = GameManager.GM;

        foreach(Dialog D in GetComponents<Dialog>())
        {
            if (D.Index != string.Empty)
            {
                NPCDialogs.Add(D.Index, D);
            }
        }

        if(transform.parent.tag == "Cell")
        {
            MotherCell = Cell.Net[transform.parent.gameObject];
            MotherCell.CellNPC = this;
        }

        GM.NPCUIScp.NPCList.Add(name,this);
        //Model
        if(NPCModel != null)
        {
            // The prefab reference is replaced by the new instance, so this runs once per NPC.
            NPCModel = Instantiate(NPCModel);
            NPCModel.transform.SetParent(transform);
            NPCModel.transform.localPosition = Vector3.zero;
            NPCModel.transform.localRotation = Quaternion.identity;
            NPCModel.transform.localScale = Vector3.one * ModelScale;
            ModelDB = NPCModel.GetComponent<DecorationBehaviour>();

            PopPos = ModelDB.PopPos * ModelScale;
        }

        Pop = Instantiate(GM.MapingScp.NPCPop);
        Pop.transform.SetParent(transform);
        Pop.transform.localScale = Vector3.one;
        FreshText();
        GM.LocalLanguageSetterScp.LocalFunc += FreshText;
        SetPopPos();
    }

    private void SetPopPos()
    {
        if (Pop != null)
        {
            Pop.transform.localPosition = new Vector3(0, PopPos, 0);
        }
    }

    /// <summary>
    /// Plays the dialog selected by SpeakIndex: the model bobs up a third of a unit after 0.3 s and
    /// NPCUI takes over. An unknown index only logs an error.
    /// </summary>
    public void Speak()
    {
        if (NPCDialogs.ContainsKey(SpeakIndex))
        {
            if (NPCModel != null)
            {
                NPCModel.transform.DOPunchPosition(Vector3.up / 3f, 0.3f,1).SetDelay(0.3f);
            }
            //Dialog
            GM.NPCUIScp.SetSentence(this,NPCDialogs[SpeakIndex]);
        }
        else
        {
            Debug.LogError("在Dialogs裡找不到此索引，NPC沒有這個對話");
        }
    }

    public void ChangeSpeakIndex(string Index)
    {
        SpeakIndex = Index;
    }

    public void OnDestroy()
    {
        GM.LocalLanguageSetterScp.LocalFunc -= FreshText;
    }

    /// <summary>
    /// Reads "LocalLanguage/NPC/&lt;language&gt;/&lt;name&gt;" as lines of key=text; lines without
    /// "=" are skipped, and a line with an empty key adds to the last key. With "Hello = Hi" then "
    /// = again", Hello holds ["Hi", "again"]. Values lose a leading space but keep trailing ones.
    /// </summary>
    public void FreshText()
    {
        TextAsset TA = Resources.Load <TextAsset>("LocalLanguage/NPC/" + GM.LocalLanguageSetterScp.GetLanguage() + "/" + name);
        if (TA != null)
        {
            string[] Sen = TA.text.Split('\n');
            string NowIndex = string.Empty;
            string TmpStr;
            var TmpDic = new Dictionary<string, List<string>>();
            foreach (string Line in Sen)
            {
                int Inx = Line.IndexOf("=");
                if (Inx == -1) continue;

                //Catch
                string Left = Line.Substring(0, Inx);

                //Clean
                Left = Left.Replace("\r","");
                Left = Left.Replace("\t","");
                Left = Left.Trim();

                TmpStr = Line.Substring(Inx + 1);

                TmpStr = TmpStr.Replace("\r", "");
                TmpStr = TmpStr.Replace("\t", "");
                TmpStr = TmpStr.TrimStart();

                TmpStr = TmpStr.Replace("[br]","\n");

                if(!TmpDic.ContainsKey(Left))
                {
                    TmpDic[Left] = new List<string>();
                }
                if(Left != string.Empty)
                {
                    NowIndex = Left;
                    TmpDic[NowIndex].Add(TmpStr);
                }
                else
                {
                    if (NowIndex != string.Empty)
                    {
                        TmpDic[NowIndex].Add(TmpStr);
                    }
                }
            }
            //NPC Name
            if (TmpDic.ContainsKey("Name"))
            {
                NPCName = TmpDic["Name"][0];
            }
            //DialogText
            if (TmpDic.Count > 0)
            {
                // Each dialog is rebuilt in this order: localized lines, then a "[Next=...]"
                // command if NextIndex is set, then its script sentences, so the commands run
                // after the text is shown.
                foreach (string Key in NPCDialogs.Keys)
                {
                    NPCDialogs[Key].ClearDialog();
                    NPCDialogs[Key].SetDialog(TmpDic[Key]);
                    if (NPCDialogs[Key].NextIndex != string.Empty)
                    {
                        NPCDialogs[Key].SetDialog("[Next=" + NPCDialogs[Key].NextIndex + "]");
                    }
                    NPCDialogs[Key].SetDialog(NPCDialogs[Key].ScriptSentence);
                }
            }
        }
    }
}

/// <summary>
/// Plays one Dialog at a time: SetSentence starts at sentence 0, StartDialog slides GameUI up,
/// shows the box, lowers the camera and turns off touch, NextSentence advances, and going past the
/// last sentence calls CloseDialog.
/// </summary>
public class NPCUI : MonoBehaviour
{
    public GameManager GM;

    public GameObject NPCBox;
    public Text ShowText;
    public Text ShowNPCName;

    [SerializeField]
    private GameObject PopIcon;
    private Tweener PopJump;

    private NPC CallNPC;
    private NPC TargetNPC;
    private Dialog NPCSpeakDialog;

    private int NowSentence;

    public Dictionary<string, NPC> NPCList = new Dictionary<string, NPC>();

    private void Start()
    {
        // One paused tween that is not auto-killed, restarted on every shown sentence.
        PopJump = PopIcon.transform.DOPunchPosition(Vector2.up * 5f, 0.3f, 1).SetAutoKill(false).Pause();
    }

    public void SetSentence(NPC SendNPC, Dialog SpeakDialog)
    {
        NowSentence = 0;
        CallNPC = SendNPC;
        // CallNPC supplies the name shown; TargetNPC is the one "Next" commands change, and an
        // "[NPC=key]" command can retarget it.
        TargetNPC = SendNPC;
        NPCSpeakDialog = SpeakDialog;
        // A dialog with no sentences is ignored and no box opens.
        if (SpeakDialog.Sentences.Count > 0)
        {
            StartDialog();
        }
    }

    private void ShowDialog(int SentenceInx)
    {
        Sentence ThisDia = NPCSpeakDialog.Sentences[SentenceInx];
        if (!ThisDia.IsSyntax)
        {
            ShowText.text = ThisDia.Content;
            ShowNPCName.text = CallNPC.NPCName;
            PopJump.Restart();
        }
        else
        {
            //LocalSyntax
            SyntaxParse(ThisDia);
            // Commands are run and skipped at once, so commands in a row run in one call. For
            // ["Hi", "[Next=B]"], the next tap sets the target's SpeakIndex to "B" and closes the
            // box.
            NextSentence();
        }
    }

    public void NextSentence()
    {
        NowSentence++;
        if (NowSentence > NPCSpeakDialog.Sentences.Count - 1)
        {
            CloseDialog();
        }
        else
        {
            ShowDialog(NowSentence);
        }
    }

    private void StartDialog()
    {
        float time = 0.4f;
        GM.MapingScp.GameUI.GetComponent<RectTransform>().DOAnchorPosY(150, time).SetEase(Ease.OutQuad);
        GM.UIClickScp.CloseAddView();
        var C = NPCBox.GetComponent<CanvasGroup>();
        C.alpha = 0;
        NPCBox.SetActive(true);
        C.DOFade(1, time);

        GM.MainCam.transform.DOLocalMoveY(-3, time).SetEase(Ease.OutQuad);
        GM.TouchScp.TouchCheck = false;
        ShowDialog(0);
    }

    private void CloseDialog()
    {

        float time = 0.4f;
        GM.MapingScp.GameUI.GetComponent<RectTransform>().DOAnchorPosY(0, time).SetEase(Ease.OutQuad);
        var C = NPCBox.GetComponent<CanvasGroup>();
        C.DOFade(0, time);
        GM.Set_Act(NPCBox,false,time);
        GM.MainCam.transform.DOLocalMoveY(7, time).SetEase(Ease.OutQuad);
        GM.TouchScp.SetTouchCheck(true,1);
    }

    /// <summary>
    /// Commands are NPC, Next, PopPic, AddStep and Achi; any other name does nothing.
    /// </summary>
    private void SyntaxParse(Sentence ThisSen)
    {
        switch (GetLeft(ThisSen.Content))
        {
            case "NPC":
                SetNPC(RightStr);
                break;
            case "Next":
                TargetNPC.ChangeSpeakIndex(RightStr);
                break;
            case "PopPic":
                Sprite InSp = Resources.Load<Sprite>("PopPic/" + RightStr);
                GM.UIClickScp.PopPic(InSp, string.Empty);
                break;
            case "AddStep":
                GM.MainCharScp.StepValue += int.Parse(RightStr);
                break;
            case "Achi":
                GM.AchiAddOnce(RightStr);
                break;
        }
    }

    /// <summary>
    /// Set by GetLeft as a side effect and read straight after it in SyntaxParse.
    /// </summary>
    private string RightStr;

    /// <summary>
    /// Removes all spaces, then splits at the first "=": "AddStep = 3" returns "AddStep" and leaves
    /// "3" in RightStr.
    /// </summary>
    private string GetLeft(string Str,string SplitStr = "=")
    {
        Str = Str.Replace(" ","");
        int Inx = Str.IndexOf(SplitStr);
        RightStr = Str.Substring(Inx + 1, Str.Length - (Inx + 1));
        return Str.Substring(0, Inx);
    }

    private void SetNPC(string NPCKey)
    {
        if (NPCList.ContainsKey(NPCKey))
        {
            TargetNPC = NPCList[NPCKey];
        }
        else
        {
            Debug.LogError("在清單中找不到該NPC");
        }
    }
}

/// <summary>
/// Copies the inspector value (0 to 1) to the public field on Awake and caches the MeshRenderer.
/// </summary>
public class PlayerModel : MonoBehaviour
{
    [SerializeField]
    [Range(0f,1f)]
    private float _LikeMain;
    [HideInInspector]
    public float LikeMain;
    [HideInInspector]
    public MeshRenderer Renderer;
    private void Awake()
    {
        LikeMain = _LikeMain;
        Renderer = GetComponent<MeshRenderer>();
    }
}

/// <summary>
/// Static string-only wrapper over PlayerPrefs; nothing is written to disk until Save is called.
/// </summary>
public class Preference
{
    public static string Get(string Key)
    {
        return PlayerPrefs.GetString(Key);
    }

    public static string Get(string Key,string Default)
    {
        return PlayerPrefs.GetString(Key,Default);
    }

    public static void Set(string Key,string Value)
    {
        PlayerPrefs.SetString(Key,Value);
    }

    public static void Save()
    {
        PlayerPrefs.Save();
    }

    public static void Delete(string Key)
    {
        PlayerPrefs.DeleteKey(Key);
    }

    public static void DeleteAll()
    {
        PlayerPrefs.DeleteAll();
    }

    public static bool Has(string Key)
    {
        return PlayerPrefs.HasKey(Key);
    }
}

/// <summary>
/// Pause shows a screenshot in place of the live game; UnPause, which StartMap calls, brings the
/// game back and resets WaitingTime.
/// </summary>
public class SavingPower : MonoBehaviour
{
    public static float WaitingTime;
    private Camera MainCam;
    GameManager GM;

    [SerializeField]
    private Image FakeGaming;
    [SerializeField]
    private CanvasGroup PauseDiv;

    private static float TargetWaitingTime = 10f;

    private void Start()
    {
        GM = GameManager.GM;
        MainCam = GM.MainCam;
        PauseDiv.gameObject.SetActive(false);
    }

    public void Pause()
    {
        StartCoroutine(Screenshot());
    }

    private IEnumerator Screenshot()
    {
        // ReadPixels needs the frame fully rendered, so the capture waits for the end of the
        // frame.
        yield return new WaitForEndOfFrame();
        Texture2D texture = new Texture2D(MainCam.pixelWidth, MainCam.pixelHeight);
        texture.ReadPixels(new Rect(0, 0, MainCam.pixelWidth, MainCam.pixelHeight), 0, 0, false);
        texture.Apply();

        Sprite Sp = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
        FakeGaming.sprite = Sp;
        GM.GameDiv.SetActive(false);
        PauseDiv.gameObject.SetActive(true);
    }

    public void UnPause()
    {
        GM.GameDiv.SetActive(true);
        if (FakeGaming.sprite != null)
        {
            // Textures and sprites made at runtime are not freed by garbage collection, and each
            // Pause creates new ones, so both are destroyed here.
            Destroy(FakeGaming.sprite.texture);
            Destroy(FakeGaming.sprite);
        }
        FakeGaming.sprite = null;
        PauseDiv.gameObject.SetActive(false);
        WaitingTime = 0f;
    }
}
