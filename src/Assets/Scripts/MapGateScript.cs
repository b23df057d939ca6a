/*
 * Shows the map gate panel for a chosen map and, when the player enters, fades it out and animates
 * the camera into the map. ShowMapGate sets Index, which loads the map's labels and localisation
 * keys, then either returns to the pool for "MapPool" or reveals the gate after a delay.
 * EnterThisMap then eases the camera's zoom and rotation over five seconds, with IsEnterMapRotate
 * and IsEnterZoom marking the transition.
 */
using System;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class MapGateScript : MonoBehaviour {   //管MapGate門的開啟關上 並且有些比較精準調轉Ease與時間曲線的動畫

    public GameManager GM;
    #region Map Gate

    public RectTransform MapGateDiv;
    private CanvasGroup MapGateDivCG;
    public Text MapIndex;
    public Text MapTitle;
    public Text MapContent;
    public Text Maker;

    public Text MenuMapIndex;
    public Text MenuMapTitle;
    private LocalLanguage MapTitleLocalL;
    private LocalLanguage MenuMapTitleLocalL;
    private LocalLanguage MakerLocalL;

    public bool IsGateShow = false;

    private string _Index;
    /// <summary>
    /// Stores any id, but updates Maps.NowMapMember, the labels and the keys only when GM.Maps has
    /// that map. It relies on the components cached in Awake.
    /// </summary>
    public string Index {
        get {
            return _Index;
        }
        set {
            _Index = value;
            if (GM.Maps.HasMap(Index)) {
                Maps.NowMapMember = GM.Maps[Index];
                MapIndex.text = Maps.NowIndex;
                MenuMapIndex.text = Maps.NowIndex;
                MapTitleLocalL.SetKey("Map" + Maps.NowIndex, Maps.NowIndex);
                MenuMapTitleLocalL.SetKey("Map" + Maps.NowIndex, Maps.NowMapMember.Title);
                MakerLocalL.SetKey(Maps.NowMapMember.Maker, Maps.NowMapMember.Maker);   
            }
        }
    }
    private void Awake() {
        MapTitleLocalL = MapTitle.GetComponent<LocalLanguage>();
        MenuMapTitleLocalL = MenuMapTitle.GetComponent<LocalLanguage>();
        MakerLocalL = Maker.GetComponent<LocalLanguage>();
        MapGateDivCG = MapGateDiv.GetComponent<CanvasGroup>();
    }

    #region Current Map Function
    public bool IsEnterMapRotate = false;   //在進入地圖，用Ease 旋轉相機時使用
    public bool IsEnterZoom = false;
    public float ViewCamSize = 65f;
    public void EnterThisMap() {

        if (!GM.MapingScp.Mothers.activeSelf) GM.UIClickScp.BackPool();   //如果在Map裡面，關掉pin才打開地圖，會先執行BackPool()

        // Stays off until SlowlyTouch restores it, so the gate can't be pressed again while it
        // fades.
        MapGateDivCG.blocksRaycasts = false;

        float buttonTime = 0.6f;

        // The gate grows to 1.03 and fades out over 0.6 s, then is deactivated. ShowGateNow resets
        // alpha and scale for the next showing.
        Sequence buttonDOtween = DOTween.Sequence()
            .OnStart(() => { MapGateDiv.DOKill(); })
            .Join(MapGateDiv.DOScale(1.03f, buttonTime).SetEase(Ease.OutQuad))
            .Join(MapGateDivCG.DOFade(0f, buttonTime).SetEase(Ease.OutQuad))
            .AppendCallback(() => { MapGateDiv.gameObject.SetActive(false); });
        buttonDOtween.Play();

        float enterTime = 5f;

        // Eases over 5 s to the size and angle held by UI_Click. The zoom's completion clears
        // IsEnterZoom, which ShowGateNow set, and the sequence's completion clears
        // IsEnterMapRotate.
        Sequence EnterMapTime = DOTween.Sequence()
            .OnStart (()=> { GM.MainCam.DOKill(); IsEnterMapRotate = true;})
            .Join(GM.MainCam.DOOrthoSize(GM.UIClickScp.ViewRangeValue, enterTime).SetEase(Ease.OutQuad).OnComplete(EndEnterZoom))
            .Join(GM.MainCam.transform.parent.DOLocalRotateQuaternion(GM.UIClickScp.ViewAngleValue, enterTime))
            .SetEase(Ease.OutQuad)
            .OnComplete(() => { IsEnterMapRotate = false; });
        EnterMapTime.Play();

        GM.MapingScp.EnterMap();

        GM.TouchScp.SetTouchCheck(true,1f);

        IsGateShow = false;
    }
    public void EndEnterZoom() {
        IsEnterZoom = false;
    }
    #endregion

    #region Map CG,Title pattern
    public void ShowMapGate(string MapInx, float DelayTime = 0) {
        PrepareGate(MapInx, DelayTime);
    }
    private void PrepareGate (string MapInx, float DelayTime = 0f) {

        UI_Click uiScp = GM.UIClickScp;

        Index = MapInx;
        // "MapPool" returns to the pool instead of revealing a gate. Any other id is recorded as
        // passed, and the gate appears after DelayTime seconds.
        if (MapInx == "MapPool") {
            uiScp.BackPool();
        }
        else{
            uiScp.AddMapPass(Maps.NowIndex, true);
            uiScp.RefreshMapPoolPoint();
            Invoke("ShowGateNow", DelayTime);
        }

        // Both paths hide the info box and content, stop touch and lock the gyro while the gate is
        // up.
        uiScp.InfoBox.gameObject.SetActive(false);
        uiScp.IsInfoShow = false;
        GM.TouchScp.TouchCheck = false;
        GM.GyroScp.LockGyro = true;

        uiScp.ContentDiv.SetActive(false);

        MapGateDiv.gameObject.SetActive(true);


        // The gate becomes clickable after one second, whatever DelayTime is.
        Invoke("SlowlyTouch",1f);
    }
    private void ShowGateNow() {
        IsGateShow = true;
        GM.MapingScp.ShowMap(Maps.NowIndex, 0f, 1f);
        MapGateDivCG.alpha = 1f;
        // Starts at the 1.03 scale the exit tween ends on and settles to 1 over 0.8 s after a 1 s
        // pause.
        MapGateDiv.transform.localScale = (Vector2.one * 1.03f);
        MapGateDiv.transform.DOScale (1f,0.8f).SetDelay(1f);
        // Snaps to ViewCamSize (65 by default) behind the gate, so EnterThisMap zooms from this
        // size.
        GM.MainCam.orthographicSize = ViewCamSize;
        IsEnterZoom = true;
    }
    private void SlowlyTouch () {
        MapGateDivCG.blocksRaycasts = true;
    }
    #endregion
    #endregion
}
