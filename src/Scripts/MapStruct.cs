/*
 * Reads a map definition from an XML-like tree resource and applies it to the running scene in two
 * phases. GetMap parses the cell grid, per-cell heights, sound paths, colour swatches and LUT
 * filters, start settings, step count, cell values and the raw machine and decoration nodes into
 * fields. SetMap later pushes that state onto GameManager, Maping, the static Cell.Net grid,
 * lighting, audio and UI, then builds decorations and machines. GetMap must run before SetMap,
 * because SetMap reads only what GetMap stored. Small helpers turn attribute strings into numbers,
 * colours, random ranges and resource paths, with defaults for absent attributes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using DG.Tweening;

/// <summary>
/// Holds one parsed map between GetMap and SetMap; only HeightComparison is static and shared by
/// every instance.
/// </summary>
public class MapStruct
{
    /// <summary> 遊戲管理器 </summary>
    GameManager GM;
    /// <summary> 地圖管理器 </summary>
    Maping Mp;
    /// <summary> 地圖xml檔 </summary>
    TreeReader xmlDoc;
    /// <summary> 地圖色票 </summary>
    Dictionary<string, List<Color>> SwatchesList;
    /// <summary> 地圖使用的音效 </summary>
    List<string> SoundList;
    /// <summary> 著色器濾鏡 A </summary>
    Texture AmplifyColorFilter_A;
    /// <summary> 著色器濾鏡 B </summary>
    Texture AmplifyColorFilter_B;
    /// <summary>
    /// Blend weight between the two LUT textures, read from the AmplifyLUT Amount attribute
    /// (default 0) and clamped to 0–1 only when SetMap applies it.
    /// </summary>
    float AmplifyColorFilter_Amount;

    /// <summary> 地圖名稱 </summary>
    public string LoadMapName;
    /// <summary> 地圖主題 </summary>
    int Theme;
    /// <summary> 地圖步數 </summary>
    int StepValue;
    /// <summary> 細胞地圖 </summary>
    int[,] CellMap;
    /// <summary> 細胞高度地圖 </summary>
    int[,] CellHeight;
    /// <summary> 起始發送貌 </summary>
    Cell Start_SendCell;
    /// <summary> 起始視野點 </summary>
    Cell Start_LookCell;
    /// <summary> 日光角度 </summary>
    float LightAngle;
    /// <summary> 視角夾角 </summary>
    float CameraRotation;
    /// <summary> 地板預設 </summary>
    GameObject Plat;    // 地板設置
    /// <summary> 添加視角時間 </summary>
    float AddViewTime;
    /// <summary> 細胞值 </summary>
    List<Cell> CellValue;
    /// <summary> 機關列表 </summary>
    List<List<ITree>> MachineList = new List<List<ITree>>();
    /// <summary> 裝飾列表 </summary>
    List<ITree> DecorationList = new List<ITree>();
    
    /// <summary> 高度數字轉換功能 </summary>
    static Dictionary<string, int> HeightComparison;
    /// <summary> 主題背景音樂 </summary>
    AudioClip LoadThemeClip;

    /// <summary>
    /// 建構子
    /// </summary>
    public MapStruct()
    {
        // Runs on every construction; the static height table below is built only by the first
        // instance.
        Initialize();
    }
    
    /// <summary>
    /// 初始化設定
    /// </summary>
    public void Initialize()
    {
        // One empty node list per entry of Maping.Machines, so MachineList[i] lines up with the
        // machine name at the same index; GetMap fills these by index.
        for (int i = 0; i < Maping.Machines.Count; i++)
            MachineList.Add(new List<ITree>());

        // The table is shared static state, so later instances reuse it instead of adding the same
        // keys again, which Dictionary.Add would reject.
        if (HeightComparison != null)
            return;
        HeightComparison = new Dictionary<string, int>();
        // Base-36 digit table for CellHeight: "0"–"9" map to 0–9 and "A"–"Z" to 10–35, e.g. i = 12
        // gives (char)(65 + 12 − 10) = 'C' → 12.
        for (int i = 0; i < 36; i++)
        {
            if (i < 10)
                HeightComparison.Add(i.ToString(), i);
            else
                HeightComparison.Add(((char)(65 + i - 10)).ToString(), i);
        }

    }
    
    /// <summary>
    /// 取得地圖
    /// </summary>
    /// <param name="Path">地圖檔名</param>
    /// <param name="SendGM">遊戲管理器</param>
    public void GetMap(string Path, GameManager SendGM)
    {
        // Path is a Resources path without extension; the asset's text goes to TreeReader, and the
        // path is kept in LoadMapName before the parsing overload runs.
        TextAsset textAsset = Resources.Load(Path) as TextAsset;
        TreeReader SendMapDoc = new TreeReader(textAsset.text);
        LoadMapName = Path;
        GetMap(SendMapDoc, SendGM);
    }
    
    /// <summary>
    /// 取得地圖
    /// </summary>
    /// <param name="SendxmlDoc">地圖檔</param>
    /// <param name="SendGM">遊戲管理器</param>
    void GetMap(TreeReader SendxmlDoc, GameManager SendGM)
    {
        // Keeps the GameManager and its Maping script; Theme2Int, Int2Theme and SetMap all read
        // Mp.
        GM = SendGM;
        Mp = GM.MapingScp;
        xmlDoc = SendxmlDoc;

        // 載入色票、路徑
        ITree node = xmlDoc["Map.Theme"];
        // An unknown theme name yields -1 from Theme2Int; a missing node leaves Theme unchanged
        // and only logs.
        if (node != null)
            Theme = Theme2Int(node.Content);
        else
            Debug.LogError("主題載入失敗！");

        //===== CellMap ======
        #region Cell細胞地圖 讀取
        string[] sp = xmlDoc["Map.CellMap"].Content.Replace("\t", string.Empty).Replace(" ", string.Empty).Split('\n');
        // With tabs and spaces removed and the text split on newlines, rows of five or fewer
        // characters are dropped, so blank lines disappear; each kept row becomes one x column of
        // the grid.
        List<string> MapList = new List<string>();
        for (int i = 0; i < sp.Length; i++)
        {
            if (sp[i].Length > 5)
            {
                MapList.Add(sp[i]);
            }
        }
        // Row i of the text becomes x = i and character j becomes y = j, so the text needs at
        // least MapW kept rows of at least MapH characters. Each character is one decimal digit,
        // e.g. a row "0120…" gives CellMap[i,1] = 1 and CellMap[i,2] = 2.
        CellMap = new int[Maping.MapW, Maping.MapH];
        for (int i = 0; i < Maping.MapW; i++)
        {
            for (int j = 0; j < Maping.MapH; j++)
            {
                CellMap[i, j] = int.Parse(MapList[i][j].ToString());
            }
        }
        #endregion
        
        //===== CellHeight ======
        #region Cell細胞高度地圖 讀取
        CellHeight = new int[Maping.MapW, Maping.MapH];
        // CellHeight is optional. When present it uses the same row layout as CellMap, but each
        // character is a base-36 digit looked up in HeightComparison, e.g. 'C' → 12; lowercase or
        // other characters are not keys and throw KeyNotFoundException.
        if (xmlDoc["Map.CellHeight"] != null)
        {
            string[] sp2 = xmlDoc["Map.CellHeight"].Content.Replace("\t", string.Empty).Replace(" ", string.Empty).Split('\n');

            List<string> MapList2 = new List<string>();
            for (int i = 0; i < sp2.Length; i++)
            {
                if (sp2[i].Length > 5)
                    MapList2.Add(sp2[i]);
            }
            for (int i = 0; i < Maping.MapW; i++)
            {
                if (MapList2[i] == null)
                    continue;
                for (int j = 0; j < Maping.MapH; j++)
                {
                    CellHeight[i, j] = HeightComparison[MapList2[i][j].ToString()];
                }
            }
        }else{
            // Without a CellHeight node every cell is flat at height 0.
            for (int i = 0; i < Maping.MapW; i++)
            {
                for (int j = 0; j < Maping.MapH; j++)
                {
                    CellHeight[i, j] = 0;
                }
            }
        }
        #endregion
        
        // 釋放地圖音效
        Mp.DestroyAllSound();
        
        //===== Sound Path ======
        #region 音效路徑讀取
        ITree soundNode = xmlDoc["Map.Sound"];
        // Each Clip path gets "Sound/" in front, and GetDecPath then adds "Decoration/", so
        // path="Rain" is loaded as "Decoration/Sound/Rain" in SetMap. Without a Sound node neither
        // list is replaced here.
        if (soundNode != null)
        {
            Mp.SoundObjectList = new List<GameObject>();
            SoundList = new List<string>();

            foreach (ITree node2 in soundNode.GetItems("Clip"))
            {
                SoundList.Add(GetDecPath("Sound/" + node2["path"]));
            }
        }
        #endregion
        
        //===== Map Color ======
        #region 著色LUT濾鏡 全局色票
        // 連結外部色票
        SwatchesList = new Dictionary<string, List<Color>>();
        // var i 0=>Top 1=>Mid 2=>Bottom
        string[] VarList = { "A", "B", "C" };
        // LUT texture names are loaded from this Resources folder. Swatch attributes A, B and C
        // above become list indices 0, 1 and 2.
        string LUT = "AmplifyColor/LUT/";
        // Colours come in two layers: an optional linked colour file named by the Color node's
        // path attribute is read first, then the map's own Color node, whose LUT settings and
        // swatch ids overwrite the linked ones.
        if (xmlDoc["Map.Color"] != null)
        {
            // 地圖本身色票 加上 外部色票
            // LinkColor
            if (xmlDoc["Map.Color"]["path"] != null)
            {
                string path = xmlDoc["Map.Color"]["path"];

                // The prefix "Map/Color/" is exactly ten characters; the length test keeps
                // Substring from throwing on shorter paths, and a path that already carries the
                // prefix is left alone.
                if (path.Length < 10 || path.Substring(0, 10) != "Map/Color/")
                    path = "Map/Color/" + path;

                TreeReader LinkXmlDoc = new TreeReader(Resources.Load<TextAsset>(path).text);
                // The linked file's Color element under its root is read the same way as the map's
                // own node below.
                node = LinkXmlDoc.Root.GetItem("Color");// 色票讀取

                if (node != null)
                {
                    // 著色器濾鏡
                    ITree LutNode = node.GetItem("AmplifyLUT");
                    if (LutNode != null)
                    {
                        // An empty A or B attribute means no texture, and a name that does not
                        // resolve in Resources also ends as null.
                        AmplifyColorFilter_A = LutNode["A"] != string.Empty ? Resources.Load(LUT + LutNode["A"]) as Texture : null;
                        AmplifyColorFilter_B = LutNode["B"] != string.Empty ? Resources.Load(LUT + LutNode["B"]) as Texture : null;
                        AmplifyColorFilter_Amount = NullCheck(LutNode["Amount"], 0f);
                    }

                    // 以Swatch里內顏色色碼解析顏色值
                    if (node.Items != null)
                    {
                        foreach (ITree n in node.GetItems("Swatch"))
                        {
                            if (n["id"] != null)
                            {
                                List<Color> clrs = new List<Color>();
                                foreach (string var in VarList)
                                {
                                    // Colours are taken in A, B, C order and stop at the first
                                    // missing attribute, so a swatch with A and C but no B keeps
                                    // only A.
                                    if (n[var] != null)
                                        clrs.Add(HexColor(n[var]));
                                    else
                                        break;
                                }
                                // Add throws ArgumentException if the linked file repeats an id;
                                // the map's own pass below replaces instead of adding.
                                SwatchesList.Add(n["id"], clrs);
                            }
                            else
                            {
                                Debug.LogError("無法讀取連結色票，或色票為空。");
                            }
                        }
                    }
                }
            }
            
            // 自身預設
            node = xmlDoc["Map.Color"];
            // 色票讀取
            if (node != null)
            {
                // 著色器濾鏡
                ITree LutNode = node.GetItem("AmplifyLUT");
                if (LutNode != null)
                {
                    AmplifyColorFilter_A = LutNode["A"] != string.Empty ? Resources.Load(LUT + LutNode["A"]) as Texture : null;
                    AmplifyColorFilter_B = LutNode["B"] != string.Empty ? Resources.Load(LUT + LutNode["B"]) as Texture : null;
                    AmplifyColorFilter_Amount = NullCheck(LutNode["Amount"], 0f);
                }
                
                // 以Swatch里內顏色色碼解析顏色值
                if (node.Items != null)
                {
                    foreach (ITree n in node.GetItems("Swatch"))
                    {
                        if (n["id"] != null)
                        {
                            List<Color> clrs = new List<Color>();
                            foreach (string var in VarList)
                            {
                                if (n[var] != null)
                                    clrs.Add(HexColor(n[var]));
                                else
                                    break;
                            }

                            // 當色碼ID存在，視為取代舊值（不一定為正確用法）
                            string SwatchesID = n["id"];
                            // A swatch id from the map itself overrides the linked file's list for
                            // that id, so a map can use a shared palette and change single
                            // entries.
                            if (SwatchesList.ContainsKey(SwatchesID))
                                SwatchesList[SwatchesID] = clrs;
                            else
                                SwatchesList.Add(SwatchesID, clrs);
                        }
                        else
                        {
                            Debug.LogError("無法讀取色票，或色票為空。");
                        }
                    }
                }
            }

        }

        // Reached both when there is no Color node and when every swatch lacked an id; SetMap then
        // skips each colour step through DicCheck.
        if (SwatchesList.Count == 0)
        {
            Debug.LogError("色票讀不到");
        }
        #endregion

        //===== Map Start ======
        #region 起始初始設置讀取
        ITree Start = xmlDoc["Map.Start"];
        if (Start != null)
        {
            // 初始位置
            ITree SendCell = Start.GetItem("SendCell");
            // value, index and face are required, because int.Parse throws on a missing attribute;
            // index becomes GM.NowIndex in SetMap.
            Start_SendCell = new Cell
            {
                Pos = GetXMLCellPos(SendCell),
                Value = int.Parse(SendCell["value"]),
                Index = int.Parse(SendCell["index"]),
                Face = int.Parse(SendCell["face"])
            };

            // 初始看向
            ITree LookCell = Start.GetItem("LookCell");
            Start_LookCell = new Cell
            {
                Pos = GetXMLCellPos(LookCell),
                Value = int.Parse(SendCell["value"])
            };

            // 日光角度
            ITree LightNode = Start.GetItem("Light");
            // Defaults apply both when the child node is missing and when its attribute is
            // missing: a 45° sun pitch and a 50° camera yaw.
            LightAngle = LightNode == null ? 45f : NullCheck(LightNode["angle"], 45f);

            // 視角設置
            ITree CameraNode = Start.GetItem("Camera");
            CameraRotation = CameraNode == null ? 50f : NullCheck(CameraNode["rotation"], 50f);

            // 地板預設
            ITree PlatNode = Start.GetItem("Plat");
            // A Plat path gets "Decoration/Plat/" in front unless it is already there; with no
            // path, Plat is not assigned and SetMap shows Maping's default floor.
            string NewPath = PlatNode == null ? string.Empty : NullCheck(PlatNode["path"], string.Empty);
            if (NewPath != string.Empty)
                Plat = Resources.Load<GameObject>(HeadPath(NewPath, "Decoration/Plat/"));
        }
        else
        {
            Debug.LogError("初始載入失敗！/n可能是xml未有初始設置。");
        }

        ITree Step = xmlDoc["Map.StepValue"];
        if (Step != null)
            StepValue = int.Parse(Step.Content);
        else
        {
            // A missing step count falls back to 1 and logs an error.
            StepValue = 1;
            Debug.LogError("步數載入失敗！");
        }
        #endregion
        //===== Map AddViewTime ======
        #region 視野添加時間
        ITree ND = xmlDoc["Map.AddViewTime"];
        // AddViewTime is optional and defaults to 0; float.Parse reads it with the current
        // culture's number format.
        if (ND != null)
            AddViewTime = float.Parse(ND.Content);
        else
            AddViewTime = 0f;
        #endregion
        //===== Map CellValue ======
        #region Cell值讀取
        CellValue = new List<Cell>();// 首先初始化 cellvaluelist
        // Each Cell child pairs a grid position with a value; SetMap writes each value onto the
        // matching CellBehaviour after the grid is set up.
        ITree[] Nodes = xmlDoc["Map.CellValue"].GetItems("Cell");
        if (Nodes != null)
        {
            foreach (ITree n in Nodes)
            {
                Cell C = new Cell
                {
                    Pos = GetXMLCellPos(n),
                    Value = int.Parse(n["value"])
                };
                CellValue.Add(C);
            }
        }
        #endregion

        //===== Machine ======
        #region 機關讀取
        if (xmlDoc["Map.Machine"] != null)
        {
            ITree MachineNodes = xmlDoc["Map.Machine"];
            
            // Starts at 1, so the machine name at index 0 is never read from the file; for every
            // other name, the Map.Machine child with that exact element name contributes its Cell
            // nodes to the list at the same index.
            for (int i = 1; i < MachineList.Count; i++)
            {
                if (MachineNodes.GetItem(Maping.Machines[i]) != null)
                {
                    foreach (ITree TreeNodes in MachineNodes.GetItem(Maping.Machines[i]).GetItems("Cell"))
                    {
                        MachineList[i].Add(TreeNodes);
                    }
                }
            }
        }
        #endregion
        
        //===== Decoration ======
        #region 裝飾讀取
        if (xmlDoc["Map.Decoration"] != null)
        {
            ITree DecoNodes = xmlDoc["Map.Decoration"];
            // All children are kept here; SetDecoration later ignores any whose name is not Item
            // or NPC.
            foreach (ITree Node in DecoNodes.Items)
            {
                DecorationList.Add(Node);
            }
        }
        #endregion
    }

    /// <summary>
    /// Callback for the fade-out started in SetMap: it swaps in the new theme clip, fades the same
    /// source in over five seconds, starts it, then drops the clip reference.
    /// </summary>
    void LoadThemeBGM()
    {
        GM.AudioScp.BGMSource.clip = LoadThemeClip;

        float AudioTime = 5f;
        AudioManager.AudioFadeIn(GM.AudioScp.BGMSource, AudioTime, 0f);
        GM.AudioScp.BGMSource.Play();

        LoadThemeClip = null;
    }

    /// <summary>
    /// 建立地圖
    /// </summary>
    /// <param name="IsRestart">是否為重新開始</param>
    public void SetMap(bool IsRestart = false)
    {
        // 主題更換
        bool IsSameTheme = GM.MapTheme == Theme;
        // The comparison happens before the assignment, so any load whose theme differs from the
        // last stored GM.MapTheme takes the reload branch.
        GM.MapTheme = Theme;

        // 機關材質、音樂更換
        if (!IsSameTheme) // 地圖更換時才需改變材質、音樂
        {
            // Theme assets live under ThemeMachine/<theme>/ with one prefab and one material per
            // machine name; index 0 is skipped here as in GetMap.
            string ThemePath = Int2Theme(GM.MapTheme);
            // 更換為該地圖之機關材質
            for (int i = 1; i < Maping.Machines.Count; i++)
            {
                GM.MachinePrefab[i] = Resources.Load<GameObject>("ThemeMachine/" + ThemePath + "/" + Maping.Machines[i]);
                GM.MachineMat[i] = Resources.Load<Material>("ThemeMachine/" + ThemePath + "/Materials/" + Maping.Machines[i]);
            }

            // 讀取該地圖背景音樂
            LoadThemeClip = Resources.Load<AudioClip>("Audio/ThemeBGM/" + ThemePath);
            float AudioTime = 3f;
            // The BGM fades out over three seconds, and LoadThemeBGM runs from the fade's
            // callback, so the new clip starts only after the old one has faded.
            AudioManager.AudioFadeOut(GM.AudioScp.BGMSource, AudioTime, 0f, new AudioManager.Event(LoadThemeBGM));
        }
        else
        {
            // With the same theme the current music continues and is only restarted if it had
            // stopped.
            if(!GM.AudioScp.BGMSource.isPlaying)
                GM.AudioScp.BGMSource.Play();
        }

        // 細胞設置
        if (!IsRestart)
        {
            // Skipped on restart: grid layout, heights and all colour settings persist from the
            // first SetMap, while start position, view, floor, machines and decorations below are
            // applied every time.
            for (int j = 0; j < Maping.MapW; j++)
            {
                for (int i = 0; i < Maping.MapH; i++)
                {
                    int cell = CellMap[j, i];
                    CellBehaviour TargetCell = Cell.Net[j, i];
                    TargetCell.Index = cell;
                    TargetCell.Active = true;

                    // Cells with index 0 are still activated, but their Height is not written, so
                    // they keep whatever height the CellBehaviour had.
                    if (cell == 0) continue;

                    TargetCell.Height = CellHeight[j, i];
                }
            }
        }
        
        // 色彩修磷設定
        if (!IsRestart)
        {
            // 著色器濾鏡
            if (Mp.MainAmplifyColor != null && AmplifyColorFilter_A != null)
            {
                // The LUT is applied only when both the camera effect and texture A exist; B is
                // optional, and the blend weight is clamped, e.g. Amount 1.5 becomes 1.
                Mp.MainAmplifyColor.LutTexture = AmplifyColorFilter_A;
                if (AmplifyColorFilter_B != null)
                {
                    Mp.MainAmplifyColor.LutBlendTexture = AmplifyColorFilter_B;
                }
                Mp.MainAmplifyColor.BlendAmount = Mathf.Clamp01(AmplifyColorFilter_Amount);
            }
            
            // 環境光
            if (DicCheck("Ambient"))
            {
                // = 平行光
                RenderSettings.ambientSkyColor = SwatchesList["Ambient"][0];
                // Ambient must have all three entries A, B and C, since indices 1 and 2 are read
                // for equator and ground.
                RenderSettings.ambientEquatorColor = SwatchesList["Ambient"][1];
                RenderSettings.ambientGroundColor = SwatchesList["Ambient"][2];
            }
            // 日光
            if (DicCheck("Light"))
            {
                Mp.SceneLight[0].color = SwatchesList["Light"][0];
            }
            // Cell色
            if (DicCheck("Cell"))
            {
                Mp.RefM.color = SwatchesList["Cell"][0];
            }

            // 値的顏色
            if (DicCheck("Value"))
            {
                // Value uses two entries, one per Material_PN material.
                GM.Material_PN[0].color = SwatchesList["Value"][0];
                GM.Material_PN[1].color = SwatchesList["Value"][1];
            }

            // 背景色
            if (DicCheck("Back"))
            {
                GM.BackPic.GetComponent<MeshRenderer>().material.color = SwatchesList["Back"][0];
            }

            // 地板色
            if (DicCheck("Plat"))
            {
                Mp.Plat.GetComponent<MeshRenderer>().material.color = SwatchesList["Plat"][0];
            }

            // 濾鏡
            if (DicCheck("Filter"))
            {
                Color FilterColor = SwatchesList["Filter"][0];
                // A fully opaque filter colour is treated as alpha 0.1, then scaled by
                // GM.Am_Filter_Alpha; e.g. "#FF0000" with Am_Filter_Alpha 0.5 gives alpha 0.05,
                // tweened in over one second by DOTween.
                if (FilterColor.a == 1f)
                    FilterColor.a = 0.1f;
                FilterColor.a *= GM.Am_Filter_Alpha;
                Mp.Am_Filter.DOColor(FilterColor, 1f);
            }

            // 上拉UI色
            if (DicCheck("TopUIColor"))
            {
                Color TopUIColor = SwatchesList["TopUIColor"][0];
                foreach (Graphic g in GM.UIClickScp.TopUIs)// g == TopUI
                {
                    g.color = TopUIColor;
                }
            }
        }
        
        // 自定音效
        if (SoundList != null)
        {
            // Each sound path from GetMap is loaded as a prefab, instantiated under SoundDiv and
            // recorded in Mp.SoundObjectList; paths that do not load are skipped silently.
            foreach (string n in SoundList)
            {
                GameObject SoundEffectOBJ = Resources.Load(n) as GameObject;
                if (SoundEffectOBJ != null)
                {
                    GameObject add = GameObject.Instantiate (SoundEffectOBJ);
                    Mp.SoundObjectList.Add(add);
                    add.transform.SetParent(GM.SoundDiv.transform);
                }
            }
        }
        
        // 其他
        #region 位置判定
        // 測試狀態
        {
            // Places the main character on the start cell with the start face and value; the start
            // index becomes the current view slot, and that slot's look target is the LookCell
            // position.
            GM.MainCharScp.SetMainBallPos(Start_SendCell.CellBehaviour);//MainController 根
            GM.MainCharScp.StartFace = Start_SendCell.Face;
            GM.MainCharScp.MainValue = Start_SendCell.Value;
            GM.NowIndex = Start_SendCell.Index;
            GM.LookIndex[GM.NowIndex] = Start_LookCell.Pos;
        }
        #endregion
        
        // 日光角度
        Mp.SceneLight[0].transform.localRotation = Quaternion.Euler(LightAngle, 0, 0);
        // Shadow strength grows with sun angle: the angle is clamped to 20–80 and mapped to 0–1,
        // e.g. 45° → (45 − 20) / 60 ≈ 0.42, 10° → 0, 90° → 1.
        Mp.SceneLight[0].shadowStrength = (Mathf.Clamp(LightAngle, 20, 80) - 20) / 60;
        // 視角設置
        GM.LookPoint.transform.rotation = Quaternion.Euler(0, CameraRotation, 0);
        // The camera pivot is yawed first, then the character script gets the same rotation and
        // the current index, which must already hold the start index set above.
        GM.MainCharScp.LookRotateMove(CameraRotation);
        GM.MainCharScp.SetIndexSend(GM.NowIndex);
        // 地板
        if (Plat != null)
        {
            // A custom floor is spawned at the PlatDiv origin with the parent's local scale copied
            // onto it, and the default Mp.Plat is then hidden; with no custom floor the default
            // one is shown.
            GameObject Plat_OBJ = GameObject.Instantiate(Plat);
            Plat_OBJ.transform.SetParent(Mp.PlatDiv.transform);
            Plat_OBJ.transform.localPosition = Vector3.zero;
            Plat_OBJ.transform.localScale = Plat_OBJ.transform.parent.transform.localScale;
        }
        Mp.Plat.SetActive(Plat == null);

        // 步數
        GM.MainCharScp.StepValue = StepValue;

        // 視野添加時間
        GM.UIClickScp.AddViewTime = AddViewTime;

        // 數機關值
        foreach (Cell cv in CellValue)
        {
            // Cell values are written after the grid loop but before decorations and machines are
            // built.
            cv.CellBehaviour.Value = cv.Value;
        }
        
        #region 裝飾np
        SetDecoration();
        #endregion

        #region 機關 機關機關
        // Machines are built after decorations, and the main camera is switched on only once
        // everything is placed.
        SetMachine();
        #endregion
        
        GM.MainCam.gameObject.SetActive(true);
    }

    /// <summary>
    /// Builds each machine type from its stored Cell nodes. The number passed to GetAddMachine must
    /// match the class it is cast to, since an explicit cast to the wrong type throws. Pistons are
    /// built before switches because PistonSwitch inspects the MachineType of its linked cells.
    /// </summary>
    void SetMachine()
    {
        // 餅乾地板===================================================
        #region CookieFloor
        foreach (ITree ChildNode in GetMachineList("CookieFloor"))
        {
            CookieFloor Machine_MK = (CookieFloor)GetAddMachine(ChildNode, 5);

            // useTimes defaults to 1 use.
            Machine_MK.useTimes = NullCheck(ChildNode["useTimes"], 1);

            Machine_MK.Initialize();
        }
        #endregion

        // 推素磨 =====================================================
        #region Piston
        foreach (ITree ChildNode in GetMachineList("Piston"))
        {
            Piston Machine_MK = (Piston)GetAddMachine(ChildNode, 2);

            // isStand must read true or false if present; bool.Parse rejects any other text.
            Machine_MK.IsStand = NullCheck(ChildNode["isStand"], false);

            Machine_MK.Initialize();
        }
        #endregion

        // 推素磨跬饴 ========================================================
        #region PistonSwitch
        foreach (ITree ChildNode in GetMachineList("PistonSwitch"))
        {
            PistonSwitch Machine_MK = (PistonSwitch)GetAddMachine(ChildNode, 3);

            List<CellPos> TheList = new List<CellPos>();

            // Only child cells that already host a machine of type 2 become links, which works
            // because the Piston loop above has already run; other children are ignored.
            foreach (ITree ChildNode2 in ChildNode.Items)
            {
                if(GetCB(ChildNode2).MachineType == 2)
                {
                    //如果有1個cell為Piston 2則視為一個Switch
                    TheList.Add(GetXMLCellPos(ChildNode2));
                }
            }

            Machine_MK.LinkList = TheList;

            Machine_MK.Initialize();
        }
        #endregion

        // 蟲洞 ========================================================
        #region WormHole
        foreach (ITree ChildNode in GetMachineList("WormHole"))
        {
            WormHole Machine_MK = (WormHole)GetAddMachine(ChildNode, 6);

            // LinkCell is a required child giving the wormhole's destination position.
            Machine_MK.LinkPos = GetXMLCellPos(ChildNode.GetItem("LinkCell"));

            Machine_MK.Initialize();
        }
        #endregion
        
        // 條件閘門===============================================
        #region ConditionalGate
        // 召喚機關
        foreach (ITree ChildNode in GetMachineList("ConditionalGate"))
        {
            ConditionalGate Machine_MK = (ConditionalGate)GetAddMachine(ChildNode, 1);

            Machine_MK.nextMap = NullCheck(ChildNode["goto"], string.Empty);

            Machine_MK.Initialize();

            // conditionalValue (default 1) is assigned after Initialize has run, while goto, the
            // next map name, is set before it.
            Machine_MK.ConditionalValue = NullCheck(ChildNode["conditionalValue"], 1);
        }
        #endregion

        // 橋樑===================================================
        #region Bridge
        // 召喚機關
        foreach (ITree ChildNode in GetMachineList("Bridge"))
        {
            Bridge Machine_MK = (Bridge)GetAddMachine(ChildNode, 4);

            // index is required; it names the view slot whose look target comes from LookCell, and
            // SendCell gives the bridge's send position.
            Machine_MK.LinkIndex = int.Parse(ChildNode["index"]);
            Machine_MK.SendPos = GetXMLCellPos(ChildNode.GetItem("SendCell"));
            GM.LookIndex[Machine_MK.LinkIndex] = GetXMLCellPos(ChildNode.GetItem("LookCell"));

            Machine_MK.Initialize();
        }
        #endregion

        // 轉換器===============================================
        #region Converter
        // 召喚機關
        foreach (ITree ChildNode in GetMachineList("Converter"))
        {
            Converter Machine_MK = (Converter)GetAddMachine(ChildNode, 7);

            Machine_MK.Initialize();
        }
        #endregion
        
        // 咒語書織===============================================
        #region MagicBook
        // 召喚機關
        foreach (ITree ChildNode in GetMachineList("MagicBook"))
        {
            // 0 =>= 出現機率設置
            float Display = NullCheck(ChildNode["display"], 0f);
            // display is a probability: Random.value lies in 0–1, so display 0.3 builds the book
            // on roughly 30% of loads, 1 always, and the default 0 almost never.
            if(Random.value <= Display)
            {
                MagicBook Machine_MK = (MagicBook)GetAddMachine(ChildNode, 8);

                // Each Model child adds one model path, with "Decoration/" prefixed, and whether
                // it shows the head value (default true).
                foreach (ITree ModelNode in ChildNode.GetItems("Model"))//model節點=>sawp
                {
                    MagicBook.MagicBookObj MK = new MagicBook.MagicBookObj();
                    MK.Path = HeadPath(ModelNode["path"], "Decoration/");
                    MK.IsShowHeadValue = NullCheck(ModelNode["showHeadValue"], true);
                    Machine_MK.ModelList.Add(MK);
                }

                Machine_MK.Initialize();
            }
        }
        #endregion
    }
    
    #region 機關的建立
    /// <summary>
    /// Finds the CellBehaviour through the cell's GameObject in Cell.Net, adds machine type Inx
    /// there and applies the shared attributes: face defaults to 0 and hide to true, unlike
    /// decorations, where hide defaults to false.
    /// </summary>
    Machine GetAddMachine (ITree CellNode, int Inx)
    {
        Machine add = Cell.Net[GetXMLCell(CellNode)].AddMachine(Inx);
        add.FaceTo = NullCheck(CellNode["face"], 0);
        add.CantSeeCell = NullCheck(CellNode["hide"], true);
        
        return add;
    }

    List<ITree> GetMachineList(string S)
    {
        // The machine name must be in Maping.Machines; GetMachineInt logs an error otherwise.
        return MachineList[GetMachineInt(S)];
    }
    #endregion
    
    #region 裝飾的建立
    /// <summary>
    /// Attributes on an Item or NPC node act as defaults, and each Cell child may override them.
    /// Numeric overrides go through AttrRange, so a cell can give a random range: scale "2~4" on
    /// one cell while the group says 1 yields a random scale between 2 and 4 for that cell only.
    /// </summary>
    void SetDecoration()
    {
        // for 裝飾
        if (DecorationList.Count > 0) //has
        {
            foreach (ITree ND in DecorationList)
            {
                if (ND.Name != "Item" && ND.Name != "NPC")
                    continue;

                bool isNPC = ND.Name == "NPC";
                string path = NullCheck(ND["path"], string.Empty);
                
                // An empty path becomes "Decoration/Nothing", or "Decoration/NPC/Nothing" for
                // NPCs, through GetDecPath.
                path = GetDecPath(path, isNPC);

                int face = NullCheck(ND["face"], 0);
                bool across = NullCheck(ND["across"], false);
                bool hide = NullCheck(ND["hide"], false);
                float fly = NullCheck(ND["fly"], 0f);
                float forward = NullCheck(ND["forward"], 0f);
                float scale = NullCheck(ND["scale"], 1f);
                float display = NullCheck(ND["display"], 1f);

                foreach (ITree node in ND.GetItems("Cell"))// 複數模型 A1 B2 C3導出單一模型
                {
                    GameObject CellOBJ = GetXMLCell (node);
                    CellBehaviour CellBeh = Cell.Net[CellOBJ];

                    // CreateDecoration may return null; NPCs are initialised only when an object
                    // came back, and the cast relies on NPC decorations producing an NPC
                    // behaviour.
                    DecorationBehaviour DecB = new DecorationObject()
                    {
                        Type = isNPC ? DecorationObject.DecType.NPC : DecorationObject.DecType.Item,
                        Path = path,
                        Pos = CellBeh.Pos,
                        FaceTo = AttrRange(node["face"], face),
                        CanAcross = NullCheck(node["across"], across),
                        Fly = AttrRange(node["fly"], fly),
                        Forward = AttrRange(node["forward"], forward),
                        Scale = AttrRange(node["scale"], scale),
                        Display = AttrRange(node["display"], display),
                        Hide = NullCheck(node["hide"], hide)
                    }.CreateDecoration();

                    if (DecB != null && isNPC)
                    {
                        ((NPC)DecB).Initialize();
                    }
                }
            }
        }// decoration
    }

    /// <summary>
    /// Used for decoration, NPC and sound paths: empty input becomes "Nothing", and "Decoration/"
    /// or "Decoration/NPC/" is prepended unless already present, e.g. ("Tree", true) →
    /// "Decoration/NPC/Tree".
    /// </summary>
    public static string GetDecPath(string Path, bool IsNPC = false)
    {
        if (Path == string.Empty)
            Path = "Nothing";

        // NPC路徑為 Decoration/NPC/ + 路徑
        string head = "Decoration/" + (IsNPC ? "NPC/" : string.Empty);

        return HeadPath(Path, head);
    }
    
    static string HeadPath(string Path, string Head)
    {
        // Prefixes Head unless Path already starts with it and is longer than it; a Path equal to
        // Head is therefore prefixed again, e.g. "Decoration/" → "Decoration/Decoration/".
        if (!(Path.Length > Head.Length && Path.Substring(0, Head.Length) == Head))
            Path = Head + Path;

        return Path;
    }

    // xml cell => cellRef
    CellPos GetXMLCellPos(ITree CellNode)
    {
        // x and y are required integer attributes.
        return new CellPos(int.Parse(CellNode["x"]), int.Parse(CellNode["y"]));
    }

    float AttrRange(string Attr, float Default)
    {
        if (Attr == null)
            return Default;

        // The pattern is not anchored, so it finds "a~b" anywhere in the text; the text is then
        // split on '~' and both parts parsed. Unity's float Range includes both ends, so "2~4"
        // returns any value from 2 to 4, and text with no digits returns Default.
        if (new Regex(@"\d+~\d+").IsMatch(Attr))
        {
            string[] MinMax = Attr.Split('~');
            float min = float.Parse(MinMax[0]);
            float max = float.Parse(MinMax[1]);
            return Random.Range(min, max);
        }
        else if (new Regex(@"\d+").IsMatch(Attr))
        {
            return float.Parse(Attr);
        }
        else
            return Default;// 什麼都不是
    }

    /// <summary>
    /// Integer variant of the same parsing; Unity's int Random.Range excludes the upper bound, so
    /// "1~3" yields 1 or 2, never 3.
    /// </summary>
    int AttrRange(string Attr, int Default)
    {
        if (Attr == null)
            return Default;

        if (new Regex(@"\d{1,}~\d{1,}").IsMatch(Attr))
        {
            string[] MinMax = Attr.Split('~');
            int min = int.Parse(MinMax[0]);
            int max = int.Parse(MinMax[1]);
            return Random.Range(min, max);
        }
        else if (new Regex(@"\d{1,}").IsMatch(Attr))
        {
            return int.Parse(Attr);
        }
        else
            return Default;// 什麼都不是
    }
    #endregion

    // xml cell => cell OBJ
    GameObject GetXMLCell(ITree CellNode)
    {
        // Resolves the x and y attributes to the GameObject of that cell in the static Cell.Net
        // grid.
        CellPos P = GetXMLCellPos(CellNode);
        return Cell.Net[P.x, P.y].gameObject;
    }

    // xml cell => cell Beh
    CellBehaviour GetCB(ITree CellNode)
    {
        CellPos P = GetXMLCellPos(CellNode);
        return Cell.Net[P.x, P.y];
    }

    /// <summary>
    /// The NullCheck overloads return Default only for an absent attribute; present but malformed
    /// text makes the Parse call throw, e.g. hide="yes".
    /// </summary>
    bool NullCheck(string Attr, bool Default)
    {
        return Attr != null ? bool.Parse(Attr) : Default;
    }

    int NullCheck(string Attr, int Default)
    {
        return Attr != null ? int.Parse(Attr) : Default;
    }

    string NullCheck(string Attr, string Default)
    {
        return Attr != null ? Attr : Default;
    }

    float NullCheck(string Attr, float Default)
    {
        return Attr != null ? float.Parse(Attr) : Default;
    }

    /// <summary>
    /// The result of TryParseHtmlString is not checked, so invalid text gives whatever colour the
    /// call wrote out, with no error logged.
    /// </summary>
    Color HexColor(string hex)
    {
        Color Clr = Color.black;
        ColorUtility.TryParseHtmlString(hex, out Clr);
        return Clr;
    }

    string ColorHex(Color Clr)
    {
        // Builds #RRGGBBAA; Clr_Unit truncates each channel, e.g. 0.5 → (int)127.5 = 127 → "7F"
        // and 1 → "FF".
        return "#" + Clr_Unit(Clr.r) + Clr_Unit(Clr.g) + Clr_Unit(Clr.b) + Clr_Unit(Clr.a);
    }

    string Clr_Unit(float C)
    {
        int i = (int)(C * 255);
        return i.ToString("X2"); 
    }

    bool DicCheck(string key)
    {
        // A missing key only warns, so SetMap skips that colour step.
        bool B = SwatchesList.ContainsKey(key);
        if (!B)
            Debug.LogWarning("Couldn't get key : " + key);
        return B;
    }

    string Int2Theme (int I)
    {
        // Out-of-range indices, including -1 from an unknown theme name, give an empty string.
        return I >= 0 && I < Mp.Themes.Count ? Mp.Themes[I] : string.Empty;
    }

    int Theme2Int (string T)
    {
        return Mp.Themes.IndexOf(T);
    }

    public static int GetMachineInt(string S)
    {
        // IndexOf gives -1 for an unknown name; the error is logged, and -1 is still returned to
        // the caller.
        int n = Maping.Machines.IndexOf(S);
        if (n == -1)
            Debug.LogError("取得機關編號錯誤： " + S);
        return n;
    }
}
