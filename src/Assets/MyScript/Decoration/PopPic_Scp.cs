/*
 * Opens a picture popup with Img and Txt when the event chosen in Evs happens. The other events do
 * nothing, and none of them run the base punch or flattening.
 */
using UnityEngine;
public class PopPic_Scp : DecorationBehaviour
{
    public Sprite Img;
    [Multiline(3)]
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
        if (Evs == (E)V)
        {
            GameManager.GM.UIClickScp.PopPic(Img, Txt);
        }
    }
}
