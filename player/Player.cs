// The engine's part at run time: starts the scene, runs frames and turns typed commands into touches, keys and presses.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public partial class Player
{
    /// <summary>
    /// Screen point where every drag starts, inside the 480 by 800 screen that Start sets.
    /// </summary>
    static readonly Vector3 Beside = new Vector3(200, 65, 0);

    /// <summary>
    /// Clears the host and fixes the screen at 480 by 800 at 160 dpi before the player is built, so
    /// that Beside and the pinch centre fall where expected. It then loads the scene through Build
    /// with the listed script types, starts the map pool music and fills the model list. Finally it
    /// runs 0.5 seconds so startup frames have run before the first command arrives.
    /// </summary>
    public static Player Start(string ResourcesFolder)
    {
        Host.Clear();
        Host.ResourcesFolder = ResourcesFolder;
        Screen.width = 480;
        Screen.height = 800;
        Screen.dpi = 160;
        Player P = new Player();
        Host.Load(P.Build, typeof(GameManager), typeof(AudioManager), typeof(Maping), typeof(MainCharScript), typeof(UI_Click), typeof(ThemeMapNameSetter));
        P.Audio.MapPoolBGM.Play();
        // Each model name gets its own action, which writes that name into ModelPath and toggles
        // the list.
        P.List.CreateItemList(Models, Array.ConvertAll<string, UnityAction>(Models, M => () => { P.ModelPath.text = M; P.List.Toggle(); }), P.ModelPath);
        Host.Run(0.5f);
        return P;
    }

    /// <summary> Runs one command; false once it is "quit". </summary>
    public bool Run(string Line)
    {
        // Runs of spaces are dropped, so "tap  3   4" reads the same as "tap 3 4". Blank lines and
        // lines starting with # do nothing and keep the loop going. A missing or non-numeric
        // argument throws out of Run, because nothing here catches it.
        string[] W = Line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (W.Length == 0 || W[0].StartsWith("#")) return true;
        switch (W[0])
        {
            case "tap":
                // The cell's world x and z become screen x and y. A cell at world (1.5, 0, 2) is
                // tapped at (1.5, 2, 0).
                Vector3 C = Cell.Net[int.Parse(W[1]), int.Parse(W[2])].transform.position;
                Tap(new Vector3(C.x, C.z, 0));
                break;
            case "drag":
                Drag(Num(W[1]));
                break;
            case "pinch":
                Pinch(Num(W[1]));
                break;
            case "press":
                // The button must be on an active object with that exact name and must be enabled.
                // The 0.5 second run happens whether or not it was pressed.
                Button B = Active<Button>(W[1]);
                if (B == null || !B.enabled) Host.Out.WriteLine("no button " + W[1]);
                else B.onClick.Invoke();
                Host.Run(0.5f);
                break;
            case "slide":
                Slider S = Active<Slider>(W[1]);
                if (S == null) Host.Out.WriteLine("no slider " + W[1]);
                else S.value = Num(W[2]);
                Host.Run(0.5f);
                break;
            case "key":
                // A key name that is not a KeyCode member makes Enum.Parse throw.
                Input.SetKeyUp(Enum.Parse<KeyCode>(W[1]));
                Host.Run(0.5f);
                break;
            case "wait":
                Host.Run(Num(W[1]));
                break;
            case "pause":
            case "resume":
                // "pause" sends OnApplicationPause(true) and OnApplicationFocus(false), and
                // "resume" sends the reverse.
                bool Away = W[0] == "pause";
                Host.Send("OnApplicationPause", Away);
                Host.Send("OnApplicationFocus", !Away);
                Host.Run(0.1f);
                break;
            case "show":
                Host.Out.Write(Show());
                break;
            case "quit":
                return false;
            default:
                Host.Out.WriteLine("unknown command " + W[0]);
                break;
        }
        return true;
    }

    /// <summary>
    /// Parses with the invariant culture, so "0.5" reads the same in every locale.
    /// </summary>
    static float Num(string S) => float.Parse(S, CultureInfo.InvariantCulture);

    /// <summary>
    /// Returns the first object in Host.Objects order that has this name, is active in the
    /// hierarchy and carries a T, or null if there is none.
    /// </summary>
    static T Active<T>(string Name) where T : Component
    {
        return Host.Objects.Where(G => G.name == Name && G.activeInHierarchy).Select(G => G.GetComponent<T>()).FirstOrDefault(C => C != null);
    }

    /// <summary>
    /// Sets the mouse position, the down and up flags and one touch with the given phase, then
    /// advances exactly one frame.
    /// </summary>
    static void Touching(Vector3 Pos, bool Down, bool Up, TouchPhase Phase)
    {
        Input.Set(Pos, Down, Up, new Touch { position = Pos, phase = Phase });
        Host.Frame();
    }

    /// <summary>
    /// Clears both flags at the last position and lets 0.2 seconds pass, so the release is seen
    /// before the next command.
    /// </summary>
    static void Lift()
    {
        Input.Set(Input.mousePosition, false, false);
        Host.Run(0.2f);
    }

    /// <summary>
    /// The press and the release fall on two separate frames at the same point.
    /// </summary>
    static void Tap(Vector3 Pos)
    {
        Touching(Pos, true, false, TouchPhase.Began);
        Touching(Pos, false, true, TouchPhase.Ended);
        Lift();
    }

    /// <summary>
    /// Ten Moved frames step evenly to the end point. With DX 100 they sit at 10, 20, up to 100,
    /// and Ended follows at 100.
    /// </summary>
    static void Drag(float DX)
    {
        Touching(Beside, true, false, TouchPhase.Began);
        for (int i = 1; i <= 10; i++) Touching(Beside + new Vector3(DX * i / 10, 0, 0), false, false, TouchPhase.Moved);
        Touching(Beside + new Vector3(DX, 0, 0), false, true, TouchPhase.Ended);
        Lift();
    }

    /// <summary>
    /// Two touches sit mirrored about the screen centre, 100 + |D| + D·i/10 apart over eleven
    /// frames. With D = 50 the gap grows from 150 to 200, and with D = -50 it shrinks from 150 to
    /// 100. No Ended phase is sent; Lift clears the input.
    /// </summary>
    static void Pinch(float D)
    {
        Vector2 Mid = new Vector2(240, 400);
        for (int i = 0; i <= 10; i++)
        {
            Vector2 Half = new Vector2((100 + Math.Abs(D) + D * i / 10) / 2, 0);
            TouchPhase Phase = i == 0 ? TouchPhase.Began : TouchPhase.Moved;
            Input.Set(Mid, false, false, new Touch { position = Mid - Half, phase = Phase }, new Touch { position = Mid + Half, phase = Phase });
            Host.Frame();
        }
        Lift();
    }

    /// <summary> What the screen shows: the shown cells, the character and every active text. </summary>
    public string Show()
    {
        StringBuilder SB = new StringBuilder();
        // FindIndex gives -1 when no group is active, so the grid is skipped both then and for
        // group 0.
        int Group = Array.FindIndex(GM.MapIndex, G => G.activeSelf);
        if (GM.IsGaming && Group > 0)
        {
            SB.AppendLine("map " + Maps.NowIndex + ", cell group " + Group + " (odd columns sit half a row higher)");
            SB.Append("y\\x");
            // Only columns with at least one shown cell are printed. Rows run from the top down
            // and skip any row that has no shown cell in those columns.
            int[] Xs = Enumerable.Range(0, Maping.MapW).Where(X => Enumerable.Range(0, Maping.MapH).Any(Y => Shown(X, Y))).ToArray();
            foreach (int X in Xs) SB.Append(X.ToString().PadLeft(5));
            SB.AppendLine();
            for (int Y = Maping.MapH - 1; Y >= 0; Y--)
            {
                if (!Xs.Any(X => Shown(X, Y))) continue;
                SB.Append(Y.ToString().PadLeft(3));
                // Every column is five characters wide, and hidden cells print as blanks.
                foreach (int X in Xs) SB.Append((Shown(X, Y) ? Token(Cell.Net[X, Y]) : "").PadLeft(5));
                SB.AppendLine();
            }
            SB.AppendLine("@ character, G gate, P piston, S switch, B bridge, K cookie, W wormhole, C converter, M magic book, N NPC, * decoration, x can't be crossed, +n/-n cell value, ^h height");
            SB.AppendLine("character: value " + Char.MainValue + ", steps " + Char.StepValue + ", model " + Preference.Get("ModelPath", "Rabbit"));
            SB.AppendLine("view: turned " + Char.LookRotate.ToString("0") + " degrees, camera size " + GM.MainCam.orthographicSize.ToString("0"));
        }
        foreach (GameObject G in Host.Objects)
        {
            Text T = G.GetComponent<Text>();
            // A text is listed only if it is active, non-empty and not fully transparent. Its line
            // breaks are printed as " / ".
            if (T != null && G.activeInHierarchy && T.text != "" && T.color.a > 0) SB.AppendLine("[" + G.transform.parent.name + "/" + G.name + "] " + T.text.Replace("\n", " / "));
        }
        // These names are the ones "press" can find, since Active matches on the object's name.
        SB.AppendLine("buttons: " + string.Join(" ", Host.Objects.Where(G => G.activeInHierarchy && G.GetComponent<Button>() != null && G.GetComponent<Button>().enabled).Select(G => G.name)));
        return SB.ToString();
    }

    bool Shown(int X, int Y) => Cell.Net[X, Y].gameObject.activeInHierarchy;

    /// <summary>
    /// Builds a cell code in a fixed order: @, machine letter, N or *, x, signed value, ^height.
    /// The character on a cell with value 3 and height 2 gives "@+3^2", and a cell with none of
    /// these gives ".".
    /// </summary>
    string Token(CellBehaviour CB)
    {
        string T = "";
        if (GM.MainCell == CB) T += "@";
        switch (CB.CellMachine)
        {
            case ConditionalGate G: T += "G" + G.ConditionalValue; break;
            case Piston: T += "P"; break;
            case PistonSwitch: T += "S"; break;
            case Bridge: T += "B"; break;
            case CookieFloor: T += "K"; break;
            case WormHole: T += "W"; break;
            case Converter: T += "C"; break;
            case MagicBook: T += "M"; break;
        }
        if (CB.CellNPC != null) T += "N";
        else if (CB.CellDecorationEvent.Count > 0) T += "*";
        if (!CB.CanAcross) T += "x";
        if (CB.Value != 0) T += CB.Value.ToString("+0;-0");
        if (CB.Height != 0) T += "^" + CB.Height;
        return T == "" ? "." : T;
    }
}
