/*
 * Handles one map piece in a theme map. Clicks play a punch-scale and put the shared shine image
 * on the piece. SetAct switches the piece's button, label and icon and dims its connector lines.
 * Lines is filled by ThemeMapNameSetter; the linked pieces are looked up in the UI click script's
 * PieceList by object name.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;

public class PieceScp : MonoBehaviour {
    [HideInInspector]
    public Button PieceButton;
    [HideInInspector]
    public GameObject PieceText;
    public GameObject[] LineLinker;
    [HideInInspector]
    public bool IsAct;
    private Image PieceIcon;
    [HideInInspector]
    public Dictionary<GameObject, Image> Lines = new Dictionary<GameObject, Image>();

    void Awake()
    {
        PieceIcon = GetComponent<Image>();
    }

    public void OnClick()
    {
        Image TheImage = gameObject.GetComponent<Image>();
        // Killing tweens and resetting scale first keeps repeated clicks from stacking punches.
        TheImage.rectTransform.DOKill();
        TheImage.rectTransform.localScale = Vector3.one;
        TheImage.rectTransform.DOPunchScale(Vector3.one * 0.1f, 0.6f, 1);

        float AniTime = 0.5f;
        GameObject Shine = GameManager.GM.UIClickScp.MapPoolShine;
        Image ShineImage = Shine.GetComponent<Image>();
        // One shine object is shared, so it moves to the latest clicked piece, then shrinks from
        // 1.5 and fades from 0.5 over 0.5 s.
        Shine.transform.SetParent(transform);
        Shine.transform.localPosition = Vector3.zero;
        ShineImage.rectTransform.localScale = Vector2.one * 1.5f;
        ShineImage.color = GameManager.GM.UIClickScp.SetAlpha(ShineImage.color, 0.5f);
        ShineImage.rectTransform.DOScale(0, AniTime);
        ShineImage.DOFade(0, AniTime);
    }

    public void SetAct(bool Bln)
    {
        IsAct = Bln;
        foreach (GameObject A in Lines.Keys)
        {
            PieceScp PieceScp = GameManager.GM.UIClickScp.PieceList[A.name];
            // A line is brighter (alpha 0.2) only when both its pieces are active, otherwise 0.05;
            // each linked object must be in PieceList under its name.
            Lines[A].color = SetAlpha(Lines[A].color, ((PieceScp.IsAct && IsAct) ? 0.2f : 0.05f));
        }

        PieceButton.enabled = Bln;
        PieceText.SetActive(Bln);
        // An inactive piece keeps its colour but drops to alpha 0.1.
        PieceIcon.color = SetAlpha(PieceIcon.color, (Bln) ? 1 : 0.1f);
    }

    private Color SetAlpha(Color Clr, float A)
    {
        Clr.a = A;
        return Clr;
    }
}
