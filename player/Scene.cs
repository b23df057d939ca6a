// The start of the game, doing the engine's part: what the Unity scene would hold (its game objects,
// their components and the values set on them in the inspector) and the prefabs under Resources, built in code.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public partial class Player
{
    /// <summary>
    /// Build sets this and each instance field below it, GM through ModelPath; the static tables
    /// that follow are fixed.
    /// </summary>
    public GameManager GM;
    public Maping Mp;
    public UI_Click UI;
    public MainCharScript Char;
    public AudioManager Audio;
    public AchievementManager Achi;
    /// <summary>
    /// List is the character-model item list. ModelPath is the text that the SetModel button hands
    /// to ReadText_SetCharModel. Build creates both in its settings section.
    /// </summary>
    ItemList List;
    Text ModelPath;

    /// <summary>
    /// BuildPrefabs registers one prefab per name under each of three themes, so 8 x 3 = 24 machine
    /// prefabs in all.
    /// </summary>
    static readonly string[] Machines = { "ConditionalGate", "Piston", "PistonSwitch", "Bridge", "CookieFloor", "WormHole", "Converter", "MagicBook" };
    /// <summary>
    /// Each name is used twice: as a Decoration prefab with Body and Ear meshes, and as a button in
    /// the item list.
    /// </summary>
    static readonly string[] Models = { "Rabbit", "Cat", "Ghost" };
    /// <summary>
    /// Each row holds an achievement key and a done key. Column 0 becomes AchievementTarget.Key and
    /// column 1 its DoneKey and the name of its UI element. Every target gets a Count of 1.
    /// </summary>
    static readonly string[,] Targets =
    {
        { "PassLevel", "FirstPass" }, { "Died", "FirstDeath" }, { "RestartTimes", "FirstRestart" }, { "ZeroGate", "ZeroGate" },
        { "MagicBook_Cat", "MagicBook_Cat" }, { "MagicBook_Ghost", "MagicBook_Ghost" }, { "FindStar", "FindStar" }, { "TalkBunny", "TalkBunny" }
    };

    // The inspector sets private [SerializeField] fields too.
    static void Set(object Target, string Field, object Value)
    {
        // GetField returns null for a name that no instance field carries. A misspelt field name
        // therefore fails here with a NullReferenceException. A value of the wrong type makes
        // SetValue throw.
        Target.GetType().GetField(Field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(Target, Value);
    }

    /// <summary>
    /// Rect true adds a RectTransform at creation, as the UI objects need. Active false gives an
    /// inactive object, as used for hidden panels and the map slots. A null Parent leaves the
    /// object at the root.
    /// </summary>
    static GameObject Go(string Name, Transform Parent, bool Active = true, bool Rect = false)
    {
        GameObject G = Rect ? new GameObject(Name, typeof(RectTransform)) : new GameObject(Name);
        if (Parent != null) G.transform.SetParent(Parent);
        G.SetActive(Active);
        return G;
    }

    /// <summary>
    /// Each UI component gets its own RectTransform object, and the new component is what is
    /// returned, not the object.
    /// </summary>
    static T Ui<T>(string Name, Transform Parent, bool Active = true) where T : Component
    {
        return Go(Name, Parent, Active, true).AddComponent<T>();
    }

    /// <summary>
    /// A non-empty Key attaches a LocalLanguage whose SetterKey is Key. With the default empty Key
    /// no LocalLanguage is added. Txt is only the starting text.
    /// </summary>
    static Text Label(string Name, Transform Parent, string Key = "", string Txt = "")
    {
        Text T = Ui<Text>(Name, Parent);
        T.text = Txt;
        if (Key != "") Set(T.gameObject.AddComponent<LocalLanguage>(), "SetterKey", Key);
        return T;
    }

    /// <summary>
    /// The Button sits on an Image object. A null Action leaves onClick without listeners, as the
    /// item-list entries use. A non-empty Key adds a child Label named Label that carries that key.
    /// </summary>
    static Button Btn(string Name, Transform Parent, UnityAction Action, string Key = "")
    {
        Button B = Ui<Image>(Name, Parent).gameObject.AddComponent<Button>();
        if (Action != null) B.onClick.AddListener(Action);
        if (Key != "") Label("Label", B.transform, Key);
        return B;
    }

    /// <summary>
    /// A panel is a CanvasGroup on its own RectTransform object, and Active chooses whether it
    /// starts shown.
    /// </summary>
    static CanvasGroup Panel(string Name, Transform Parent, bool Active)
    {
        return Ui<CanvasGroup>(Name, Parent, Active);
    }

    /// <summary>
    /// The object is named after the last segment of Path: "ThemeMachine/Basic/Piston" gives
    /// "Piston". With no slash, LastIndexOf returns -1 and the whole Path is kept. The object is
    /// handed to Host.RegisterPrefab under the full path.
    /// </summary>
    static GameObject Prefab(string Path)
    {
        GameObject G = new GameObject(Path.Substring(Path.LastIndexOf('/') + 1));
        Host.RegisterPrefab(Path, G);
        return G;
    }

    /// <summary>
    /// A null M falls back to the material loaded from Materials/Default.
    /// </summary>
    static MeshRenderer Mesh(string Name, Transform Parent, Material M = null)
    {
        MeshRenderer R = Go(Name, Parent).AddComponent<MeshRenderer>();
        R.sharedMaterial = M ?? Resources.Load<Material>("Materials/Default");
        return R;
    }

    /// <summary>
    /// Always six slots, loaded from Folder plus 0 through 5; for example, slot 3 of
    /// "Art/ValueIcon/" comes from "Art/ValueIcon/3".
    /// </summary>
    static Sprite[] Sprites(string Folder)
    {
        Sprite[] S = new Sprite[6];
        for (int i = 0; i < 6; i++) S[i] = Resources.Load<Sprite>(Folder + i);
        return S;
    }

    /// <summary>
    /// Builds the whole object graph in sections: prefabs, managers, audio, world, character,
    /// camera, then UI. Later sections read fields that earlier ones set. For example, the add view
    /// reuses Char.ValueIcon and the bar's pause button binds Saving.Pause. Moving a section above
    /// the one that fills what it reads would bind or copy null.
    /// </summary>
    void Build()
    {
        // Runs first so the ValueBall, NPCPop and Decoration paths are registered before the
        // Resources.Load calls below ask for them.
        BuildPrefabs();

        // Managers
        GameObject Managers = Go("GameManager", null);
        // All managers share one object. The assignments below link them to each other by hand.
        GM = Managers.AddComponent<GameManager>();
        Mp = Managers.AddComponent<Maping>();
        UI = Managers.AddComponent<UI_Click>();
        MapGateScript Gate = Managers.AddComponent<MapGateScript>();
        TouchEvent Touch = Managers.AddComponent<TouchEvent>();
        Gyro Gy = Managers.AddComponent<Gyro>();
        NPCUI Npcui = Managers.AddComponent<NPCUI>();
        Achi = Managers.AddComponent<AchievementManager>();
        SavingPower Saving = Managers.AddComponent<SavingPower>();
        MasterControl Master = Managers.AddComponent<MasterControl>();
        GM.MapingScp = Mp; GM.UIClickScp = UI; GM.MapGateScp = Gate; GM.TouchScp = Touch; GM.GyroScp = Gy;
        GM.NPCUIScp = Npcui; GM.AchiManagerScp = Achi; GM.SavingPowerScp = Saving;
        // A chained assignment: every listed manager receives the same GameManager.
        Mp.GM = UI.GM = Gate.GM = Touch.GM = Gy.GM = Npcui.GM = GM;
        // MasterControl's references go through Set, as later fields of GameManager, NPCUI,
        // SavingPower and SetParent do.
        Set(Master, "GM", GM);
        Set(Master, "UIClickScp", UI);

        // Audio
        Audio = Go("Audio", null).AddComponent<AudioManager>();
        // Music, effects and a separate map-pool music source; only the map-pool source gets a
        // clip here.
        Audio.BGMSource = Go("BGM", Audio.transform).AddComponent<AudioSource>();
        Audio.SoundSource = Go("Sound", Audio.transform).AddComponent<AudioSource>();
        Audio.MapPoolBGM = Go("MapPoolBGM", Audio.transform).AddComponent<AudioSource>();
        Audio.MapPoolBGM.clip = Resources.Load<AudioClip>("Audio/MapPool");
        GM.AudioScp = Audio;

        // World
        Light Sun = Go("Light", null).AddComponent<Light>();
        // The single light is handed to Maping as a one-element array.
        Mp.SceneLight = new Light[] { Sun };
        GM.SoundDiv = Go("SoundDiv", null);
        GameObject World = Go("Game", null);
        GM.GameDiv = World;
        Mp.Mothers = Go("Mothers", World.transform);
        // Ten map slots under Mothers, all created inactive, named MapIndex0 to MapIndex9.
        GM.MapIndex = new GameObject[10];
        for (int i = 0; i < 10; i++) GM.MapIndex[i] = Go("MapIndex" + i, Mp.Mothers.transform, false);
        Mp.RefM = Resources.Load<Material>("Materials/Cell");
        // The cell object Maping keeps as Cell_GO. It is tagged Cell and has a radius-4.3 collider
        // and a ValueBall child with an Animator. CellBehaviour is added after its renderer,
        // collider and child exist.
        GameObject CellGO = Go("Cell", Mp.Mothers.transform);
        CellGO.tag = "Cell";
        CellGO.AddComponent<MeshRenderer>();
        CellGO.AddComponent<CapsuleCollider>().radius = 4.3f;
        Go("ValueBall", CellGO.transform).AddComponent<Animator>();
        CellGO.AddComponent<CellBehaviour>();
        Mp.Cell_GO = CellGO;
        // A radius-500 collider placed at (70, -1, 65) and given to TouchEvent as PlatSide.
        GameObject PlatSide = Go("PlatSide", World.transform);
        PlatSide.transform.position = new Vector3(70, -1, 65);
        PlatSide.AddComponent<CapsuleCollider>().radius = 500;
        Touch.PlatSide = PlatSide;
        Mp.Plat = Mesh("Plat", World.transform).gameObject;
        Mp.PlatDiv = Go("PlatDiv", World.transform);
        GM.Base = Go("Base", World.transform);
        GM.BackPic = Mesh("BackPic", World.transform).gameObject;
        GM.CellDot = Go("CellDot", World.transform).AddComponent<SpriteRenderer>();
        // Seven slots, loaded from ValueBall/0 to ValueBall/6, the paths BuildPrefabs registered.
        GM.ValueBallPrefab = new GameObject[7];
        for (int i = 0; i < 7; i++) GM.ValueBallPrefab[i] = Resources.Load<GameObject>("ValueBall/" + i);
        // Index 0 is the Positive material and index 1 the Negative.
        GM.Material_PN = new Material[] { Resources.Load<Material>("Materials/Positive"), Resources.Load<Material>("Materials/Negative") };
        Mp.NPCPop = Resources.Load<GameObject>("NPCPop");

        // Character
        GameObject CharGO = Go("MainChar", World.transform);
        CharGO.tag = "Player";
        Char = CharGO.AddComponent<MainCharScript>();
        Char.GM = GM;
        Char.MainChar = CharGO;
        Char.PlayerObj = Go("PlayerObj", CharGO.transform);
        Char.P = Go("P", Char.PlayerObj.transform);
        Char.ValueObj = Go("ValueObj", CharGO.transform);
        Char.ValueT = Go("ValueT", Char.ValueObj.transform);
        Char.ValueL = Go("ValueL", Char.ValueObj.transform);
        Char.ValueBk = Go("ValueBk", Char.ValueObj.transform);
        foreach (GameObject G in new[] { Char.ValueT, Char.ValueL, Char.ValueBk }) G.AddComponent<SpriteRenderer>();
        Char.PairLight = Go("PairLight", CharGO.transform, false);
        Char.PairLight.AddComponent<SpriteRenderer>();
        Char.CharParticle = Go("Particle", CharGO.transform).AddComponent<ParticleSystem>();
        // ValueIcon is shared below with UI_Click's add view, so both show the same six sprites.
        Char.ValueIcon = Sprites("Art/ValueIcon/");
        Char.ValueLine = Sprites("Art/ValueLine/");
        GM.MainChar = CharGO;
        GM.MainCharScp = Char;

        // Camera
        GM.LookPoint = Go("LookPoint", null);
        GameObject CamPoint = Go("CamPoint", GM.LookPoint.transform);
        GM.MainCam = Go("MainCamera", CamPoint.transform).AddComponent<Camera>();
        Mp.MainAmplifyColor = GM.MainCam.gameObject.AddComponent<AmplifyColorEffect>();
        UI.UICamera = Go("UICamera", null).AddComponent<Camera>();

        // UI
        Transform Canvases = Go("UI", null).transform;
        UI.CanvasScalerMother = Canvases;
        Transform GameCanvas = Ui<CanvasScaler>("GameCanvas", World.transform).transform;
        Transform MenuCanvas = Ui<CanvasScaler>("MenuCanvas", Canvases).transform;
        Transform PoolCanvas = Ui<CanvasScaler>("PoolCanvas", Canvases).transform;
        // PhysicTxt lives under an inactive Debug object, so it starts hidden.
        Set(GM, "PhysicTxt", Label("PhysicTxt", Go("Debug", GameCanvas, false).transform));
        GM.BatteryScp = Label("Battery", GameCanvas, "UI_Battery").gameObject.AddComponent<BatteryAndTime>();
        GM.CamFade = Ui<Image>("CamFade", GameCanvas);
        GM.CamFade.color = Color.black;
        Mp.Am_Filter = Ui<Image>("Am_Filter", GameCanvas);

        // In game bar
        Mp.GameUI = Go("GameUI", GameCanvas, true, true);
        Transform Bar = Mp.GameUI.transform;
        Image TopBar = Ui<Image>("TopBar", Bar);
        UI.TopUIs = new Graphic[] { TopBar };
        Btn("Info", Bar, UI.Info, "UI_Info");
        UI.RestartBtn = Btn("Restart", Bar, Mp.Game_Restart, "UI_Restart").GetComponent<Image>();
        Btn("Pause", Bar, Saving.Pause);
        Char.StepValueT = Label("Steps", Bar).gameObject;
        Char.StepLight = Ui<Image>("StepLight", Bar);
        // Hole stays at the root. Its SetParent gets the in-game bar as TargetGameObject and 0 as
        // index.
        UI.Hole = Go("Hole", null);
        SetParent Mover = UI.Hole.AddComponent<SetParent>();
        Set(Mover, "TargetGameObject", Bar);
        Set(Mover, "index", 0);

        // Add view
        CanvasGroup AddView = Panel("AddView", GameCanvas, false);
        UI.AddViewBox = AddView.gameObject;
        UI.BallViewer = new Image[3];
        UI.BackViewer = new Image[3];
        for (int i = 0; i < 3; i++)
        {
            UI.BackViewer[i] = Ui<Image>("Back" + i, AddView.transform);
            UI.BallViewer[i] = Ui<Image>("Ball" + i, AddView.transform);
        }
        UI.ValueIcon = Char.ValueIcon;
        // The only label here with fixed text and no language key.
        UI.T = Label("AddSign", AddView.transform, "", "+ =");

        // NPC box
        CanvasGroup NPCBox = Panel("NPCBox", GameCanvas, false);
        Npcui.NPCBox = NPCBox.gameObject;
        Npcui.ShowNPCName = Label("NPCName", NPCBox.transform);
        Npcui.ShowText = Label("NPCText", NPCBox.transform);
        // PopIcon is a plain RectTransform object, with no component added.
        Set(Npcui, "PopIcon", Go("PopIcon", NPCBox.transform, true, true));
        Btn("Next", NPCBox.transform, Npcui.NextSentence, "UI_Next");

        // Map gate
        CanvasGroup GateDiv = Panel("MapGate", GameCanvas, false);
        Gate.MapGateDiv = GateDiv.GetComponent<RectTransform>();
        Gate.MapIndex = Label("MapIndex", GateDiv.transform);
        // Label adds a LocalLanguage only for a non-empty Key. MapTitle, Maker and MenuMapTitle
        // pass none, so each gets a keyless LocalLanguage added by hand.
        Gate.MapTitle = Label("MapTitle", GateDiv.transform, "", "");
        Gate.MapTitle.gameObject.AddComponent<LocalLanguage>();
        Gate.MapContent = Label("MapContent", GateDiv.transform);
        Gate.Maker = Label("Maker", GateDiv.transform);
        Gate.Maker.gameObject.AddComponent<LocalLanguage>();
        Btn("Enter", GateDiv.transform, Gate.EnterThisMap, "UI_Enter");

        // Menus
        UI.InfoBox = Panel("InfoBox", GameCanvas, false);
        Label("InfoTitle", UI.InfoBox.transform, "UI_Info");
        Gate.MenuMapIndex = Label("MenuMapIndex", UI.InfoBox.transform);
        Gate.MenuMapTitle = Label("MenuMapTitle", UI.InfoBox.transform);
        Gate.MenuMapTitle.gameObject.AddComponent<LocalLanguage>();
        UI.ModelTxt = Label("DeviceModel", UI.InfoBox.transform);
        UI.SelectBox = Panel("SelectBox", GameCanvas, false);
        Btn("Back", UI.SelectBox.transform, UI.FadeMapPoolFade, "UI_Back");

        UI.SettingBox = Panel("SettingBox", MenuCanvas, false);
        Transform S = UI.SettingBox.transform;
        Label("SettingTitle", S, "UI_Setting");
        Btn("BGM", S, UI.BGMToggle, "UI_BGM");
        Btn("Sound", S, UI.SoundToggle, "UI_Sound");
        UI.AudioVolumeSlider = Ui<Slider>("Volume", S);
        UI.AudioVolumeSlider.value = 1;
        // The slider starts at 1. Any change calls SetVolume, and the lambda drops the new value
        // V.
        UI.AudioVolumeSlider.onValueChanged.AddListener(V => UI.SetVolume());
        Btn("Shadow", S, UI.EnableShadow, "UI_Shadow");
        Btn("Filter", S, UI.EnableAmplifyColor, "UI_Filter");
        // The language buttons pass fixed codes. These buttons and the three Master buttons carry
        // no label.
        Btn("zh-tw", S, () => UI.SetLanguage("zh-tw"));
        Btn("en", S, () => UI.SetLanguage("en"));
        Btn("OpenAllMap", S, Master.OpenAllMap);
        Btn("OpenAllAchi", S, Master.OpenAllAchi);
        Btn("CleanHistory", S, Master.CleanHistory);
        // ModelPath starts as "Rabbit", one of Models. When clicked, the SetModel lambda reads the
        // ModelPath field and passes the Text object, not a copied string.
        ModelPath = Label("ModelPath", S, "", "Rabbit");
        Btn("SetModel", S, () => Char.ReadText_SetCharModel(ModelPath));
        // The item list starts active, unlike most menu panels. It has one button per model, and
        // each button's LocalLanguage targets a label showing the model name.
        CanvasGroup ListCG = Panel("ItemList", MenuCanvas, true);
        List = ListCG.gameObject.AddComponent<ItemList>();
        Transform Items = Go("Items", ListCG.transform, true, true).transform;
        foreach (string M in Models)
        {
            Button Item = Btn(M, Items, null);
            Item.gameObject.AddComponent<LocalLanguage>().TargetText = Label("Label", Item.transform, "", M);
        }
        // Added only after List exists, because binding List.Toggle needs a non-null instance.
        Btn("List", S, List.Toggle, "UI_List");

        UI.AchievementBox = Panel("AchievementBox", MenuCanvas, false);
        Label("AchievementTitle", UI.AchievementBox.transform, "UI_Achievement");
        Achi.AchiUIMother = Go("Elements", UI.AchievementBox.transform, true, true).transform;
        Achi.Targets = new List<AchievementTarget>();
        // One AchievementTarget and one AchievementElement per row, eight in all. For example, row
        // {"Died", "FirstDeath"} gives Key Died, DoneKey FirstDeath and an element object named
        // FirstDeath.
        for (int i = 0; i < Targets.GetLength(0); i++)
        {
            Achi.Targets.Add(new AchievementTarget { Key = Targets[i, 0], Count = 1, DoneKey = Targets[i, 1] });
            AchievementElement AE = Go(Targets[i, 1], Achi.AchiUIMother, true, true).AddComponent<AchievementElement>();
            AE.DoneKey = Targets[i, 1];
            AE.Title = Label("Title", AE.transform).gameObject.AddComponent<LocalLanguage>();
        }

        CanvasGroup Noti = Panel("Noti", MenuCanvas, false);
        // The whole Noti panel is a Button whose click calls CloseNoti.
        Noti.gameObject.AddComponent<Button>().onClick.AddListener(UI.CloseNoti);
        UI.NotiBox = Noti;
        UI.NotiTxt = Label("NotiTxt", Noti.transform);
        UI.NotiTxt.gameObject.AddComponent<LocalLanguage>();

        UI.PopPicBox = Panel("PopPicBox", MenuCanvas, false).GetComponent<RectTransform>();
        UI.PopPicImg = Ui<Image>("PopPicImg", UI.PopPicBox);
        UI.PopPicTxt = Label("PopPicTxt", UI.PopPicBox);
        UI.PopPicBtn = Btn("PopPic", UI.PopPicBox, UI.ClosePopPic).GetComponent<Image>();

        // The achievement popup is an Animation object that starts inactive, with a name label and
        // a close button.
        UI.AchiAni = Ui<Animation>("AchiPop", MenuCanvas, false);
        UI.AchiKey = Label("AchiName", UI.AchiAni.transform).gameObject.AddComponent<LocalLanguage>();
        Btn("AchiClose", UI.AchiAni.transform, UI.CloseAchievement);

        // PauseDiv starts active. SavingPower's PauseDiv and FakeGaming are set through Set.
        CanvasGroup PauseDiv = Panel("PauseDiv", MenuCanvas, true);
        Set(Saving, "PauseDiv", PauseDiv);
        Set(Saving, "FakeGaming", Ui<Image>("FakeGaming", PauseDiv.transform));
        Label("Paused", PauseDiv.transform, "UI_Paused");
        Btn("UnPause", PauseDiv.transform, Saving.UnPause, "UI_Continue");

        GM.AppContinueDiv = Panel("AppContinue", MenuCanvas, false);
        Btn("Continue", GM.AppContinueDiv.transform, UI.AppContinue, "UI_Continue");

        // Map pool
        CanvasGroup Pool = Panel("MapPool", PoolCanvas, true);
        UI.MapPool = Pool.gameObject;
        UI.MapPoolCG = Pool;
        UI.MapScroll = Go("MapScroll", Pool.transform, true, true);
        UI.MapScroll.AddComponent<Mask>().enabled = false;
        UI.Theme = Go("Theme", UI.MapScroll.transform, true, true).GetComponent<RectTransform>();
        ThemeMapNameSetter Setter = Go("Chapter0", UI.Theme, true, true).AddComponent<ThemeMapNameSetter>();
        Setter.GM = GM;
        Setter.TextModel = Label("TextModel", Setter.transform).gameObject;
        Setter.TextModel.AddComponent<LocalLanguage>();
        Setter.TextModel.SetActive(false);
        Setter.LineModel = Ui<Image>("LineModel", Setter.transform, false);
        Transform PieceDiv = Go("Map", Setter.transform, true, true).transform;
        Go("Line", Setter.transform, true, true);
        PieceScp Last = null;
        // Each Map entry becomes a piece named by its index attribute. childCount is read after
        // the piece is added, so the first piece lands at x 100 and the second at 200. Each piece
        // links back to the one before it; the first links to none.
        foreach (ITree T in new TreeReader(Resources.Load<TextAsset>("Map/MapList").text).Root.GetItem("MapList").GetItems("Map"))
        {
            PieceScp Piece = Ui<Image>(T["index"], PieceDiv).gameObject.AddComponent<PieceScp>();
            Piece.gameObject.AddComponent<Button>();
            Piece.GetComponent<RectTransform>().anchoredPosition = new Vector2(PieceDiv.childCount * 100, 0);
            Piece.LineLinker = Last == null ? new GameObject[0] : new[] { Last.gameObject };
            Last = Piece;
        }
        UI.MapPoolShine = Ui<Image>("MapPoolShine", Pool.transform).gameObject;
        UI.MapTool = Panel("MapTool", PoolCanvas, true);
        Btn("Setting", UI.MapTool.transform, UI.SettingToggle, "UI_Setting");
        Btn("Achievement", UI.MapTool.transform, UI.AchievementBoxToggle, "UI_Achievement");
        UI.ContentDiv = Panel("ContentDiv", PoolCanvas, false).gameObject;
        // The Url button opens a fixed address through UI.OpenUrl.
        Btn("Url", UI.ContentDiv.transform, () => UI.OpenUrl("https://example.com/hexgame"));
        Label("Credits", UI.ContentDiv.transform, "UI_Content");
        Btn("Content", UI.MapTool.transform, UI.ContentToggle, "UI_Content");
        UI.Percent = Panel("Percent", Pool.transform, false);
        Label("Loading", UI.Percent.transform, "UI_Loading");
        // MapPoolFade starts inactive, while LogoDiv and its LogoGroup start shown; the Logo
        // button calls FadeLOGO.
        UI.MapPoolFade = Ui<Image>("MapPoolFade", PoolCanvas, false);
        UI.LogoDiv = Ui<Animation>("LogoDiv", PoolCanvas);
        UI.Logo = Panel("LogoGroup", UI.LogoDiv.transform, true);
        Btn("Logo", UI.Logo.transform, UI.FadeLOGO);
        UI.Hider = Go("Hider", UI.LogoDiv.transform);
    }

    /// <summary>
    /// Registers the prefabs by Resources path: value balls, NPCPop, machines per theme, model
    /// decorations, scenery, the bunny NPC, wind sound and sand plat.
    /// </summary>
    void BuildPrefabs()
    {
        // Registers ValueBall/0 to ValueBall/6, each with Ball and Ring meshes; Build loads these
        // same seven paths.
        for (int i = 0; i < 7; i++)
        {
            GameObject VB = Prefab("ValueBall/" + i);
            Mesh("Ball", VB.transform);
            Mesh("Ring", VB.transform);
        }
        Prefab("NPCPop");
        // Paths look like ThemeMachine/Desert/Bridge. Each has an Animator on the root, a mesh
        // named after the machine and an empty ValueBall child.
        foreach (string Theme in new[] { "Basic", "Desert", "Forest" })
        {
            foreach (string M in Machines)
            {
                GameObject G = Prefab("ThemeMachine/" + Theme + "/" + M);
                G.AddComponent<Animator>();
                Mesh(M, G.transform);
                Go("ValueBall", G.transform);
            }
        }
        foreach (string M in Models)
        {
            GameObject G = Prefab("Decoration/" + M);
            // Body and Ear are separate PlayerModel meshes whose _LikeMain is 1 and 0.3.
            G.AddComponent<DecorationBehaviour>().PopPos = 1.2f;
            G.AddComponent<CapsuleCollider>().radius = 2;
            Set(Mesh("Body", G.transform).gameObject.AddComponent<PlayerModel>(), "_LikeMain", 1f);
            Set(Mesh("Ear", G.transform).gameObject.AddComponent<PlayerModel>(), "_LikeMain", 0.3f);
        }

        // GetChild(0) is the mesh that Decoration adds, the only child at this point. Its Animator
        // gets a TreeSway_Ani behaviour.
        Tree_Scp Tree = Decoration<Tree_Scp>("Tree", "Tree");
        Tree.CanPunch = true;
        Tree.transform.GetChild(0).GetComponent<Animator>().AddBehaviour(new TreeSway_Ani());
        Decoration<Tree_Scp>("Cactus", "Cactus").CanPunch = true;
        Decoration<DecorationBehaviour>("Grass", "Grass").CanFlat = true;
        // The sign uses text key Noti_Sign with event AroundEnter and delay 5, and its Board mesh
        // gets FaceMe.
        Noti_Scp Sign = Decoration<Noti_Scp>("Sign", "Board");
        Sign.Txt = "Noti_Sign";
        Sign.Evs = Noti_Scp.E.AroundEnter;
        Sign.DelayTime = 5;
        Sign.transform.GetChild(0).gameObject.AddComponent<FaceMe>();
        PopPic_Scp Picture = Decoration<PopPic_Scp>("Picture", "Frame");
        Picture.Img = Resources.Load<Sprite>("PopPic/Sunset");
        Picture.Txt = "Pic_Sunset";
        Picture.Evs = PopPic_Scp.E.Click;
        ClickMe_Scp Flower = Decoration<ClickMe_Scp>("Flower", "Petal");
        Flower.DotClr = new Color(1f, 0.9f, 0.3f);
        // FindStar matches a row of Targets, so this key has an AchievementTarget.
        Set(Decoration<AddAchi_Scp>("Star", "Star"), "AchiKey", "FindStar");
        Windmill_Scp Mill = Decoration<Windmill_Scp>("Windmill", "Windmill");
        // The windmill's mesh gets a Y child with a second Animator beside the mesh's own.
        Go("Y", Mill.transform.GetChild(0)).AddComponent<Animator>();

        // SpeakIndex Hello matches the first Dialog's Index, whose NextIndex names the second
        // Dialog, Again. NPCModel loads the Decoration/Rabbit prefab registered above. The
        // [Achi=TalkBunny] sentence names a key that Targets also holds.
        NPC Bunny = Decoration<NPC>("NPC/Bunny", "Body");
        Bunny.SpeakIndex = "Hello";
        Bunny.NPCModel = Resources.Load<GameObject>("Decoration/Rabbit");
        Dialog Hello = Bunny.gameObject.AddComponent<Dialog>();
        Hello.Index = "Hello";
        Hello.NextIndex = "Again";
        Hello.ScriptSentence = new[] { "[NPC=Bunny]", "[Achi=TalkBunny]", "[AddStep=3]", "[PopPic=Bunny]" };
        Bunny.gameObject.AddComponent<Dialog>().Index = "Again";

        // A sound-only prefab with no mesh: the wind clip, with TimeMin 4 and TimeMax 8.
        AmbientSoundBehaviour Wind = Prefab("Decoration/Sound/Wind").AddComponent<AmbientSoundBehaviour>();
        Wind.Clip = Resources.Load<AudioClip>("Audio/Ambient/Wind");
        Wind.TimeMin = 4;
        Wind.TimeMax = 8;
        Mesh("Sand", Prefab("Decoration/Plat/Sand").transform);
    }

    /// <summary>
    /// Registers "Decoration/" + Path with one child mesh named Child that carries an Animator. It
    /// then adds T to the root and returns it, so callers reach the mesh as GetChild(0). For
    /// "NPC/Bunny" the root is named Bunny.
    /// </summary>
    static T Decoration<T>(string Path, string Child) where T : DecorationBehaviour
    {
        GameObject G = Prefab("Decoration/" + Path);
        Mesh(Child, G.transform).gameObject.AddComponent<Animator>();
        return G.AddComponent<T>();
    }
}
