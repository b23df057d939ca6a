/*
 * Base class for xUnit tests that drive a freshly started Player through text commands. It points
 * the HEXGAME_PREFS environment variable at a new temp file and routes Host output into a
 * StringWriter. The helpers turn entering a map and walking into command lines, and they read the
 * player's position, a cell, the shown notification and achievement counts.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary> Each test starts the Player's scene afresh, with its own PlayerPrefs file, and sends the Player's commands. </summary>
public abstract class PlayerTest : IDisposable
{
    /// <summary>
    /// Each test instance gets its own file name from a new Guid, and Dispose deletes that file.
    /// </summary>
    protected readonly string Prefs = Path.Combine(Path.GetTempPath(), "hexgame-" + Guid.NewGuid() + ".txt");
    protected readonly StringWriter Out = new StringWriter();
    protected Player P;

    protected PlayerTest()
    {
        // The variable and Host.Out are set before the first Restart, so the Player the
        // constructor starts already sees both.
        Environment.SetEnvironmentVariable("HEXGAME_PREFS", Prefs);
        Host.Out = Out;
        Restart();
    }

    protected void Restart()
    {
        P = Player.Start(Path.Combine(AppContext.BaseDirectory, "Resources"));
    }

    protected void Run(params string[] Lines)
    {
        foreach (string L in Lines) P.Run(L);
    }

    protected void Enter(string Map = "0-1")
    {
        // Any map other than 0-1 is reached only after OpenAllMap is pressed inside the Setting
        // panel.
        if (Map != "0-1") Run("press Setting", "press OpenAllMap", "press Setting");
        Run("press " + Map, "wait 4", "press Enter", "wait 2");
    }

    protected void Walk(params int[] XY)
    {
        // XY is read as X,Y pairs, so Walk(5, 5, 6, 5) sends "tap 5 5", "wait 1", "tap 6 5", "wait
        // 1"; an odd count indexes past the end.
        for (int i = 0; i < XY.Length; i += 2) Run("tap " + XY[i] + " " + XY[i + 1], "wait 1");
    }

    protected CellPos At => P.GM.MainCell.Pos;

    protected static CellBehaviour CellAt(int X, int Y) => Cell.Net[X, Y];

    /// <summary>
    /// Gives an empty string while the notification box is inactive.
    /// </summary>
    protected string Noti => P.UI.NotiBox.gameObject.activeSelf ? P.UI.NotiTxt.text : "";

    protected int Achi(string Key) => P.Achi.Get(Key);

    public void Dispose()
    {
        File.Delete(Prefs);
    }
}
