/*
 * Shows a notification with Txt when the event chosen in Evs reaches this decoration. It then
 * calls each method named in CallEvents on the UI click script.
 */
using UnityEngine;
public class Noti_Scp : DecorationBehaviour
{
    [Multiline(2)]
    public string Txt;
    public enum E
    {
        None,
        Click,
        Enter,
        AroundEnter,
        AroundLeave
    }
    [SerializeField]
    public E Evs;
    public string[] CallEvents;
    [Range(0f, 10f)]
    public float DelayTime = 10f;

    public override void Click()
    {
        Show((int)E.Click);
    }

    public override void Enter()
    {
        Show((int)E.Enter);
    }

    public override void AroundEnter()
    {
        Show((int)E.AroundEnter);
    }

    public override void AroundLeave()
    {
        Show((int)E.AroundLeave);
    }

    public void Show(int V = 0)
    {
        // Each [br] marker becomes a newline, and the result is stored back into Txt.
        Txt = Txt.Replace("[br]", "\n");
        // Only the event that matches Evs fires; Show() with no argument matches None.
        if (Evs == (E)V)
        {
            GameManager.GM.UIClickScp.Noti(Txt, DelayTime);
            foreach (string Inder in CallEvents)
            {
                GameManager.GM.UIClickScp.Invoke(Inder, 0);
            }
        }
    }
}
