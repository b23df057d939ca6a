/*
 * Checks the rules the game rests on. These are reading map and key=value files, hex-grid
 * neighbours, refused moves, deaths from the value, value-matched gates and achievement counting.
 * The first three tests use the parsers and grid directly. The rest enter map 0-1 or call
 * GameManager and achievement methods, then assert on the player's state, the cells, the
 * notification text and the achievement counters.
 */
using UnityEngine;
using Xunit;

/// <summary> The rules the jobs rest on: reading the game's files, the hex grid, moves, deaths, gates and achievements. </summary>
public class RuleTests : PlayerTest
{
    [Fact]
    public void TreeReader_WalksAMapFile()
    {
        TreeReader Map = new TreeReader(Resources.Load<TextAsset>("Map/0-2").text);
        Assert.Equal("Desert", Map["Map.Theme"].Content);
        Assert.Null(Map["Map.Nothing.Theme"]);
        ITree Bridge = Map["Map.Machine.Bridge"].GetItem("Cell");
        Assert.Equal("2", Bridge["index"]);
        Assert.Null(Bridge["face"]);
        // The child items keep file order, and asking for an absent item kind gives an empty array
        // rather than null.
        Assert.Equal(new[] { "SendCell", "LookCell" }, System.Array.ConvertAll(Bridge.Items, T => T.Name));
        Assert.Empty(Bridge.GetItems("Model"));
        Assert.Equal(2, Map["Map.Decoration"].GetItems("Item").Length);
    }

    [Fact]
    public void Inf_RoundTripsAndBreaksLines()
    {
        // "no pair" has no '=', so it yields no key. "B=x=y[br]z" splits at its first '=' only,
        // and false keeps [br] literal.
        Inf I = new Inf("A=1\r\nno pair\nB=x=y[br]z\n", false);
        Assert.Equal("x=y[br]z", I["B"]);
        Assert.False(I.HasKey("no pair"));
        // The empty value C must survive ToString and parsing back, so both dictionaries stay
        // equal.
        I["C"] = "";
        Inf Back = new Inf(I.ToString(), false);
        Assert.Equal(I.SourceDic, Back.SourceDic);
        // With true, [br] becomes a newline on reading.
        Assert.Equal("x=y\nz", new Inf(I.ToString(), true)["B"]);
    }

    [Fact]
    public void CellPos_NeighboursFollowTheColumn()
    {
        // Neighbours depend on column parity. Even column 4 reaches (5,4) but not (5,6), while odd
        // column 5 reaches (4,6) but not (4,4), and a cell is not its own neighbour.
        Assert.True(CellAt(4, 5).IsNeighbor(new CellPos(5, 4)));
        Assert.False(CellAt(4, 5).IsNeighbor(new CellPos(5, 6)));
        Assert.True(CellAt(5, 5).IsNeighbor(new CellPos(4, 6)));
        Assert.False(CellAt(5, 5).IsNeighbor(new CellPos(4, 4)));
        Assert.False(CellAt(5, 5).IsNeighbor(new CellPos(5, 5)));
        // Addition is per component: (5,5) + (1,-1) = (6,4).
        Assert.Equal(new CellPos(6, 4), new CellPos(5, 5) + new CellPos(1, -1));
    }

    [Fact]
    public void Move_IsRefusedFarTooHighBlockedOrKilling()
    {
        Enter();
        // The taps go to (10,8), (5,4), (3,4) and (3,5). The player ends on (4,5), with a refusal
        // notification showing.
        Walk(10, 8, 5, 4, 3, 4, 3, 5);
        Assert.Equal(new CellPos(4, 5), At);
        Assert.Equal("數值不能變成 0。", Noti);
        Walk(4, 4);
        Assert.Equal("數值不能超過 5。", Noti);
        Assert.Equal(new CellPos(4, 5), At);
        Assert.Equal(1, P.Char.MainValue);
        Assert.Equal(20, P.Char.StepValue);
        // Cell (3,5) holds -1, which added to MainValue 1 would give 0.
        Assert.Equal(-1, CellAt(3, 5).Value);
    }

    [Fact]
    public void Death_ByValueZeroOrOverFive()
    {
        Enter();
        // Setting the value to 0 locks movement and counts a death. After "wait 3" the value is
        // back to 1.
        P.Char.MainValue = 0;
        Assert.True(P.Char.MoveLock);
        Assert.Equal(1, Achi("Died"));
        Run("wait 3");
        Assert.Equal(1, P.Char.MainValue);
        // A value of -6 reads back as 0 and counts a second death.
        P.Char.MainValue = -6;
        Assert.Equal(0, P.Char.MainValue);
        Assert.Equal("數值不能超過 5。", Noti);
        Assert.Equal(2, Achi("Died"));
    }

    [Fact]
    public void Gate_OpensOnlyForItsValue()
    {
        Enter();
        Walk(5, 5, 6, 5, 7, 5, 8, 5);
        // The gate at (9,5) stays open only while MainValue matches it. Setting 2 closes it, so
        // the tap is refused and the map stays 0-1.
        Animator Gate = CellAt(9, 5).CellMachine.Model.GetComponent<Animator>();
        Assert.True(CellAt(9, 5).CanAcross && Gate.GetBool("Open"));
        P.Char.MainValue = 2;
        Assert.False(CellAt(9, 5).CanAcross || Gate.GetBool("Open"));
        Walk(9, 5);
        Assert.Equal(new CellPos(8, 5), At);
        Assert.Equal("閘門只為相同的數字開啟。", Noti);
        Assert.Equal("0-1", Maps.NowIndex);
    }

    [Fact]
    public void Achievement_TargetsAreMetOnceAtTheirCount()
    {
        // With the first target's count at 2, the second PassLevel shows the popup. A third add
        // after closing it does not show it again.
        P.Achi.Targets[0].Count = 2;
        P.GM.AchiAdd("PassLevel");
        Assert.False(P.Achi.AchiUIList["FirstPass"].Active);
        Assert.False(P.UI.IsAchievementShow);
        P.GM.AchiAdd("PassLevel");
        Assert.True(P.UI.IsAchievementShow);
        Run("press AchiClose");
        P.GM.AchiAdd("PassLevel");
        Assert.False(P.UI.IsAchievementShow);
        Assert.True(P.Achi.AchiUIList["FirstPass"].Active);
        // AchiAddOnce counts a key once however often it is called.
        P.GM.AchiAddOnce("ZeroGate");
        P.GM.AchiAddOnce("ZeroGate");
        Assert.Equal(1, Achi("ZeroGate"));
        P.Achi.ResetAchievement();
        Assert.Equal(0, Achi("PassLevel"));
        Assert.False(P.Achi.AchiUIList["FirstPass"].Active);
    }
}
