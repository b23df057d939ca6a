using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary> One test for each of the game's jobs, run through the Player's scene and commands. </summary>
public class JobTests : PlayerTest
{
    [Fact]
    public void Start_ShowsTheTitleAndTheMapPool()
    {
        // Counts every live, non-asset object that carries a CellBehaviour, active or not. The
        // count after a map loads counts only the active ones, 99 for map 0-1.
        Assert.Equal(301, Host.Objects.Count(G => G.GetComponent<CellBehaviour>() != null));
        Assert.True(P.UI.PieceList["0-1"].IsAct);
        Assert.False(P.UI.PieceList["0-2"].IsAct);
        string Screen = P.Show();
        Assert.Contains("[0-1/MapName] 第一步", Screen);
        Assert.Contains("buttons: 0-1 Setting", Screen);
    }

    [Fact]
    public void ChooseMap_ShowsItsGateAndLoadsIt()
    {
        // The three seconds let the gate show and the map load before its cells and the character
        // are checked.
        Run("press 0-1", "wait 3");
        Assert.True(P.GM.MapGateScp.IsGateShow);
        Assert.Equal("0-1", P.GM.MapGateScp.MapIndex.text);
        Assert.Equal("第一步", P.GM.MapGateScp.MapTitle.text);
        Assert.Equal(new CellPos(4, 5), At);
        Assert.Equal(1, P.Char.MainValue);
        Assert.Equal(20, P.Char.StepValue);
        // Cell (5, 5) holds 2, which the move tests rely on: walking there raises MainValue from 1
        // to 3.
        Assert.Equal(2, CellAt(5, 5).Value);
        Assert.Equal(10, CellAt(5, 4).Height);
        Assert.Equal(3, ((ConditionalGate)CellAt(9, 5).CellMachine).ConditionalValue);
        Assert.Equal(99, Host.Objects.Count(G => G.activeInHierarchy && G.GetComponent<CellBehaviour>() != null));
        string Dir = Path.Combine(System.AppContext.BaseDirectory, "Resources", "Map");
        // Writes a copy of 0-1.xml with its StepValue element cut out. The regex's dot does not
        // cross a line break, so it cuts only from the opening to the closing tag on one line.
        File.WriteAllText(Path.Combine(Dir, "NoStep.xml"), Regex.Replace(File.ReadAllText(Path.Combine(Dir, "0-1.xml")), "<StepValue>.*</StepValue>", ""));
        MapStruct NoStep = new MapStruct();
        NoStep.GetMap("Map/NoStep", P.GM);
        // The copy is deleted right after GetMap, so no extra map is left in the Resources folder
        // for other tests.
        File.Delete(Path.Combine(Dir, "NoStep.xml"));
        P.Mp.ResetMap();
        NoStep.SetMap(false);
        // A map whose XML has no StepValue gives the character 1 step.
        Assert.Equal(1, P.Char.StepValue);
        Restart();
        // After Restart, the gate is shown by hand with a second argument of 2. The checks expect
        // it still hidden after 1 s and shown by 3 s.
        P.GM.MapGateScp.ShowMapGate("0-1", 2);
        Run("wait 1");
        Assert.False(P.GM.MapGateScp.IsGateShow);
        Run("wait 2");
        Assert.True(P.GM.MapGateScp.IsGateShow);
    }

    [Fact]
    public void Enter_OpensTheMapToTouch()
    {
        Enter();
        Assert.False(P.GM.MapGateScp.MapGateDiv.gameObject.activeSelf);
        Assert.False(P.GM.GyroScp.LockGyro);
        Walk(4, 6);
        Assert.Equal(new CellPos(4, 6), At);
    }

    [Fact]
    public void Move_ToANeighbourAddsItsValue()
    {
        Enter();
        Walk(5, 5);
        Assert.Equal(new CellPos(5, 5), At);
        // Worked through: MainValue 1 plus the cell's 2 gives 3, a plain move costs one step (20
        // to 19), and the cell's value is used up to 0.
        Assert.Equal(3, P.Char.MainValue);
        Assert.Equal(19, P.Char.StepValue);
        Assert.Equal(0, CellAt(5, 5).Value);
        Assert.True(P.UI.AddViewBox.activeSelf);
        Assert.Contains("♪ Move", Out.ToString());
    }

    [Fact]
    public void Fail_WhenTheStepsRunOut_AndRestart()
    {
        Enter();
        // With one step left, the single move to (4, 6) spends it. That triggers the fail notice
        // and raises the Died counter to 1.
        P.Char.StepValue = 1;
        Walk(4, 6);
        Assert.Equal("步數用完了。\n按下重新開始再試一次。", P.UI.NotiTxt.text);
        Assert.Equal(1, Achi("Died"));
        // After three seconds the character is back on the start cell (4, 5) with the map's 20
        // steps.
        Run("wait 3");
        Assert.Equal(new CellPos(4, 5), At);
        Assert.Equal(20, P.Char.StepValue);
        Run("press Restart", "wait 3");
        Assert.Equal(1, Achi("RestartTimes"));
        Assert.Equal(new CellPos(4, 5), At);
    }

    [Fact]
    public void ConditionalGate_PassesTheLevelToTheNextMap()
    {
        Enter();
        // A straight path along row 5 ends on the conditional gate at (9, 5), whose
        // ConditionalValue is 3.
        Walk(5, 5, 6, 5, 7, 5, 8, 5, 9, 5);
        Run("wait 3");
        Assert.Equal("0-2", Maps.NowIndex);
        Assert.True(P.GM.MapGateScp.IsGateShow);
        Assert.Equal("Open", P.UI.MapPass["0-2"]);
        Assert.Equal(1, Achi("PassLevel"));
    }

    [Fact]
    public void Piston_IsLoweredByItsSwitch()
    {
        Enter();
        // The piston at (3, 6) still stands, so the second move is refused and the character stays
        // on (4, 6).
        Walk(4, 6, 3, 6);
        Assert.Equal(new CellPos(4, 6), At);
        Assert.Equal("活塞還豎著，先找到它的開關。", Noti);
        Walk(4, 7);
        Run("wait 3");
        Piston Lowered = (Piston)CellAt(3, 6).CellMachine;
        Assert.False(Lowered.IsStand);
        Walk(3, 6);
        Assert.Equal(new CellPos(3, 6), At);
        // SetStandPos(false) puts the model at height 0 at once. StandToggle(1) leaves IsStand
        // false at first, and the piston stands again within two seconds.
        Lowered.SetStandPos(false);
        Assert.Equal(0f, Lowered.Model.transform.localPosition.y);
        Lowered.StandToggle(1);
        Assert.False(Lowered.IsStand);
        Run("wait 2");
        Assert.True(Lowered.IsStand);
    }

    [Fact]
    public void Bridge_SendsTheCharacterToAnotherCellGroup()
    {
        Enter("0-2");
        Walk(5, 5);
        Run("wait 2");
        Assert.True(P.GM.MapIndex[2].activeSelf);
        Assert.False(P.GM.MapIndex[1].activeSelf);
        Assert.Equal(new CellPos(12, 5), At);
    }

    [Fact]
    public void CookieFloor_BreaksOnceLeft()
    {
        Enter();
        Walk(4, 6, 5, 6, 5, 7);
        Assert.True(CellAt(5, 7).CanAcross);
        // Leaving (5, 7) for (5, 6) breaks the cookie floor, so the walk back to (5, 7) is refused
        // and the character stays on (5, 6).
        Walk(5, 6);
        Assert.False(CellAt(5, 7).CanAcross);
        Walk(5, 7);
        Assert.Equal(new CellPos(5, 6), At);
    }

    [Fact]
    public void WormHole_SendsTheCharacterToItsLink()
    {
        Enter("0-2");
        Walk(4, 6);
        // One move in 0-2 lands the character on the hole's link at (7, 7), and StepValue reads 14
        // afterwards.
        Assert.Equal(new CellPos(7, 7), At);
        Assert.Equal(14, P.Char.StepValue);
    }

    [Fact]
    public void Converter_TurnsTheValueOver()
    {
        Enter();
        Walk(4, 6, 5, 6);
        Assert.Equal(-1, P.Char.MainValue);
        // A second Walk to the converter cell turns MainValue back from -1 to 1. After
        // CleanMachine the cell leaves it unchanged.
        Walk(5, 6);
        Assert.Equal(1, P.Char.MainValue);
        Assert.Contains("♪ Convert", Out.ToString());
        CellAt(5, 6).CleanMachine();
        Walk(5, 6);
        Assert.Equal(1, P.Char.MainValue);
    }

    [Fact]
    public void MagicBook_ChangesTheCharactersModel()
    {
        Enter("0-2");
        Assert.False(CellAt(3, 5).CanAcross);
        Walk(3, 5);
        Run("wait 5");
        string Model = Preference.Get("ModelPath");
        Assert.Contains(Model, new[] { "Decoration/Cat", "Decoration/Ghost" });
        // Substring(11) drops "Decoration/", which is 11 characters. For example "Decoration/Cat"
        // gives "Cat", so the counter checked is "MagicBook_Cat".
        Assert.Equal(1, Achi("MagicBook_" + Model.Substring(11)));
        // The values are shown only when the book picked the cat model.
        Assert.Equal(Model == "Decoration/Cat", P.Char.IsValueShow);
        Assert.True(CellAt(3, 5).CanAcross);
        Assert.Equal(new CellPos(4, 5), At);
    }

    [Fact]
    public void Decorations_AreTappedSteppedOnAndPassed()
    {
        Enter();
        Assert.False(CellAt(3, 4).CanAcross);
        // The decoration cell at (3, 4) cannot be crossed, so the character stays on the start
        // cell.
        Walk(3, 4);
        Assert.Equal(new CellPos(4, 5), At);
        Walk(5, 5, 6, 6);
        Assert.Equal("走到數字相同的閘門吧。", Noti);
        // The decoration on (6, 6) hides its CellDot child once the character has been there.
        Assert.False(CellAt(6, 6).CellDecorationEvent[0].transform.Find("CellDot(Clone)").gameObject.activeSelf);
        Walk(7, 5, 8, 6);
        Assert.Equal(1, Achi("FindStar"));
        Assert.Equal("Windmill", CellAt(10, 8).CellDecorationEvent[0].name);
    }

    [Fact]
    public void NPC_TalksAndRunsItsScript()
    {
        Enter();
        Walk(5, 5, 6, 5, 7, 4);
        Assert.True(P.GM.NPCUIScp.NPCBox.activeSelf);
        Assert.Equal("兔兔", P.GM.NPCUIScp.ShowNPCName.text);
        Assert.Equal("你好，旅人！", P.GM.NPCUIScp.ShowText.text);
        // Three Next presses run the bunny's dialogue to its end. Its script then leaves the step
        // count at 21, the bunny's next line at "Again", the TalkBunny counter at 1 and a picture
        // popped up.
        Run("press Next", "press Next", "press Next", "wait 1");
        Assert.Equal("Again", P.GM.NPCUIScp.NPCList["Bunny"].SpeakIndex);
        Assert.Equal(21, P.Char.StepValue);
        Assert.Equal(1, Achi("TalkBunny"));
        Assert.True(P.UI.IsPopPic);
    }

    [Fact]
    public void View_TurnsAndZooms()
    {
        Enter();
        // The drag turns LookRotate away from 50, and the pinch zooms in below an orthographic
        // size of 60.
        Run("wait 4", "drag 100", "pinch 200");
        Assert.NotEqual(50f, P.Char.LookRotate);
        Assert.True(P.GM.MainCam.orthographicSize < 60);
        Run("pinch -200");
        // Pinching back by the same amount returns the size to 60, compared to two decimal places.
        Assert.Equal(60, P.GM.MainCam.orthographicSize, 2);
    }

    [Fact]
    public void Menus_OpenCloseAndSet()
    {
        Run("press Logo", "wait 3", "press Setting", "press BGM", "press Sound", "slide Volume 0.3", "press Shadow", "press Filter");
        Assert.False(P.UI.LogoDiv.gameObject.activeSelf);
        Assert.True(P.UI.SettingBox.gameObject.activeSelf);
        // BGM and Sound mute every source: the map BGM, the pool BGM and the sound source.
        Assert.True(P.Audio.BGMSource.mute && P.Audio.MapPoolBGM.mute && P.Audio.SoundSource.mute);
        Assert.Equal(0.3f, AudioManager.BGMVolume);
        Assert.Equal(LightShadows.Hard, P.Mp.SceneLight[0].shadows);
        Assert.False(P.Mp.MainAmplifyColor.enabled);
        Run("press Setting", "press Achievement", "wait 1");
        Assert.True(P.UI.AchievementBox.gameObject.activeSelf);
        Run("press Achievement", "press Content", "press Url");
        Assert.Contains("open https://", Out.ToString());
        Enter();
        Run("press Info", "wait 1");
        Assert.True(P.UI.IsInfoShow);
        Run("key Escape", "wait 1", "press Info", "press Back", "wait 3");
        Assert.True(P.UI.MapPool.activeSelf);
        Assert.False(P.GM.IsGaming);
    }

    [Fact]
    public void Language_SwitchesEveryText()
    {
        Enter();
        UnityEngine.UI.Text Gone = new GameObject("Gone").AddComponent<UnityEngine.UI.Text>();
        Gone.gameObject.AddComponent<LocalLanguage>().SetKey("UI_Info");
        Object.Destroy(Gone.gameObject);
        Run("wait 1", "press Info", "press Setting", "press en");
        // The text destroyed before the switch to English keeps the string it had, while live
        // texts such as the battery label change.
        Assert.Equal("資訊", Gone.text);
        Assert.Equal("Battery saving", P.GM.BatteryScp.GetComponent<UnityEngine.UI.Text>().text);
        Assert.Equal("Bunny", P.GM.NPCUIScp.NPCList["Bunny"].NPCName);
        Run("press zh-tw");
        Assert.Equal("兔兔", P.GM.NPCUIScp.NPCList["Bunny"].NPCName);
    }

    [Fact]
    public void Notices_PunchWhenRepeated_AndPicturesPopUp()
    {
        Enter();
        Walk(4, 6, 3, 6, 3, 6);
        // The notice for the standing piston comes twice, and NotiTimes counts the repeat as 1.
        Assert.Equal(1, P.UI.NotiTimes);
        Walk(8, 4);
        Assert.True(P.UI.IsPopPic);
        Assert.Equal("山丘上的夕陽。", P.UI.NotiTxt.text);
        Run("wait 1", "press PopPic", "wait 1");
        Assert.False(P.UI.PopPicBox.gameObject.activeSelf);
        Assert.False(P.UI.NotiBox.gameObject.activeSelf);
    }

    [Fact]
    public void Achievement_IsShownOnceAndUnlocked()
    {
        Enter();
        P.Char.StepValue = 5;
        // Five steps and five plain moves reach the gate with 0 steps left, which unlocks
        // ZeroGate.
        Walk(5, 5, 6, 5, 7, 5, 8, 5, 9, 5);
        Assert.Equal(1, Achi("ZeroGate"));
        Run("wait 3");
        Assert.True(P.UI.IsAchievementShow);
        Assert.Equal("Achievement_Open", P.UI.AchiAni.Playing);
        Assert.Equal("步數歸零時抵達閘門", P.UI.AchiKey.TargetText.text);
        Assert.True(P.Achi.AchiUIList["ZeroGate"].Active);
        Assert.True(P.Achi.AchiUIList["FirstPass"].Active);
        // Each AchiClose press moves to the next unlocked achievement, ZeroGate and then
        // FirstPass. After the last one the box and its animator object are closed.
        Run("press AchiClose", "wait 1");
        Assert.Equal("通過第一個關卡", P.UI.AchiKey.TargetText.text);
        Run("press AchiClose", "wait 1");
        Assert.False(P.UI.IsAchievementShow);
        Assert.False(P.UI.AchiAni.gameObject.activeSelf);
    }

    [Fact]
    public void Progress_IsSavedAcrossStarts()
    {
        Enter();
        P.Char.SetCharModel("Cat");
        Walk(5, 5, 6, 5, 7, 5, 8, 5, 9, 5);
        Run("wait 3", "quit");
        Restart();
        // After the restart, the character's first child is the cat model chosen before quitting.
        Assert.Equal("Cat(Clone)", P.Char.P.transform.GetChild(0).name);
        Assert.True(P.UI.PieceList["0-2"].IsAct);
        Assert.Equal(1, Achi("PassLevel"));
        Assert.True(P.Achi.AchiUIList["FirstPass"].Active);
    }

    [Fact]
    public void MasterControl_OpensAndCleans()
    {
        Run("press Setting", "press OpenAllMap", "press OpenAllAchi");
        Assert.True(P.UI.PieceList["0-2"].IsAct);
        Assert.All(P.Achi.AchiUIList.Values, E => Assert.True(E.Active));
        // CleanHistory locks 0-2 again and turns every achievement entry inactive.
        Run("press CleanHistory");
        Assert.False(P.UI.PieceList["0-2"].IsAct);
        Assert.All(P.Achi.AchiUIList.Values, E => Assert.False(E.Active));
        GameObject Model = P.Char.P.transform.GetChild(0).gameObject;
        Run("press SetModel", "wait 1");
        // SetModel with nothing new picked keeps the very same model object.
        Assert.Same(Model, P.Char.P.transform.GetChild(0).gameObject);
    }

    [Fact]
    public void Pause_AndContinue()
    {
        Enter();
        Run("press Pause", "wait 1");
        Assert.False(P.GM.GameDiv.activeSelf);
        Assert.Contains("[PauseDiv/Paused]", P.Show());
        Sprite Shot = Host.Objects.First(G => G.name == "FakeGaming").GetComponent<UnityEngine.UI.Image>().sprite;
        Run("press UnPause");
        // Shot is still a C# reference, so reading its texture does not throw. Both compare equal
        // to null because Unity objects do once destroyed.
        Assert.True(Shot == null && Shot.texture == null);
        Assert.True(P.GM.GameDiv.activeSelf);
        Run("pause");
        // The pause command shows the continue panel and turns touch checking off until Continue
        // is pressed.
        Assert.True(P.GM.AppContinueDiv.gameObject.activeSelf);
        Assert.False(P.GM.TouchScp.TouchCheck);
        Run("press Continue", "wait 1");
        Assert.True(P.GM.GameDiv.activeSelf);
        Assert.True(P.GM.TouchScp.TouchCheck);
    }

    [Fact]
    public void ItemList_PicksAModel()
    {
        Run("press Setting", "press List", "wait 1", "press Ghost", "wait 1");
        // Once Ghost is picked, its Label is no longer part of the shown screen.
        Assert.DoesNotContain("[Ghost/Label]", P.Show());
        Run("press SetModel", "wait 1");
        Assert.Equal("Decoration/Ghost", Preference.Get("ModelPath"));
    }

    [Fact]
    public void Music_FollowsTheThemeAndThePool()
    {
        Assert.True(P.Audio.MapPoolBGM.isPlaying);
        Enter();
        Run("wait 3");
        Assert.Equal("Basic", P.Audio.BGMSource.clip.name);
        Assert.True(P.Audio.BGMSource.isPlaying);
        Assert.False(P.Audio.MapPoolBGM.isPlaying);
        Assert.Contains("♪ EnterMap", Out.ToString());
        // Leaving the map through Info and Back switches the music back to the pool's source and
        // stops the map BGM.
        Run("press Info", "press Back", "wait 4");
        Assert.True(P.Audio.MapPoolBGM.isPlaying);
        Assert.False(P.Audio.BGMSource.isPlaying);
    }
}
