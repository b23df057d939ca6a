/*
 * A dot on the decoration pulses again and again until the player enters the cell. It then fades
 * out and the pulsing stops. DOFade lets other code show or fade the dot directly.
 */
using UnityEngine;
using DG.Tweening;
public class ClickMe_Scp : DecorationBehaviour
{
    public Color DotClr;
    GameObject Dot;
    [Range(0f, 10f)]
    public float CallTime = 2f;
    public bool StartStart = true;
    public bool IsAct
    {
        get
        {
            return Dot.activeSelf;
        }
    }
    public void Start()
    {
        GM = GameManager.GM;
        Transform OldDot = transform.FindChild("Dot");
        // Reuses an existing child named Dot, and otherwise clones the shared GM.CellDot.
        Dot = OldDot == null ? Instantiate(GM.CellDot.gameObject) : OldDot.gameObject;
        Dot.transform.SetParent(transform);
        Dot.transform.localScale = transform.localScale * 5f;
        if (StartStart)
        {
            Blub();
        }
    }
    public void Blub()
    {
        Dot.SetActive(true);
        // Each pulse grows the dot from 0 to 1.5 while fading DotClr from opaque to clear over 1.5
        // s. It repeats after CallTime + 1.5 s, which is 3.5 s with the defaults.
        float CD = 1.5f;
        Dot.transform.localPosition = Vector3.up * 0.05f;
        Dot.transform.localScale = Vector3.one * 0;
        Dot.transform.DOScale(1.5f, CD);
        Color C = DotClr;
        C.a = 1f;
        Dot.GetComponent<SpriteRenderer>().color = C;
        Dot.GetComponent<SpriteRenderer>().DOFade(0, CD).SetEase(Ease.InOutQuad);
        if (Dot.activeSelf)
        {
            Invoke("Blub", CallTime + CD);
        }
    }
    /// <summary>
    /// Replaces the base flattening: the dot fades over 0.5 s, then End hides it and cancels the
    /// next pulse.
    /// </summary>
    public override void Enter()
    {
        float CD = 0.5f;
        Dot.GetComponent<SpriteRenderer>().DOFade(0, CD).SetEase(Ease.InOutQuad);
        Invoke("End", CD);
    }
    public void End()
    {
        Dot.SetActive(false);
        CancelInvoke("Blub");
    }
    public void DOFade(float Alpha, float AniTime = 0.1f, float DelayTime = 0)
    {
        if (Dot == null)
        {
            return;
        }
        Dot.SetActive(true);
        Dot.GetComponent<SpriteRenderer>().DOFade(Alpha, AniTime).SetDelay(DelayTime);
        if (Alpha == 0)
        {
            GM.Set_Act(Dot, false, AniTime);
        }
    }
}
