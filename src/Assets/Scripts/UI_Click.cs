/*
 * Drives the menu and overlay UI of a Unity scene. It sizes the canvases under CanvasScalerMother
 * for the chosen device class, and it shows and hides the info, settings, achievement,
 * notification and picture panels with DOTween fades and slides. It also moves between the map
 * selection pool and a running map. MapPass is a string-keyed store saved through Preference, and
 * RefreshMapPoolPoint turns it into active or inactive pieces in PieceList. Timing is coordinated
 * with Invoke, coroutines and tween delays, so several methods schedule a later step that finishes
 * or undoes what they started.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;

public class UI_Click : MonoBehaviour
{
	public GameManager GM;
	public Camera UICamera;
	public Text ModelTxt;
	public GameObject Hider;
	public GameObject Hole;
	public GameObject MapPoolShine;

	public Graphic[] TopUIs;
	public Image RestartBtn;

	TweenBook TwBook = new TweenBook();

	public Inf MapPass;
	public Dictionary<string,PieceScp> PieceList = new Dictionary<string, PieceScp>();

	public int ThemeCount;
	public Quaternion ViewAngleValue;
	public float ViewRangeValue = 60;

	public Transform CanvasScalerMother;
	/// <summary>
	/// Sets a reference resolution on each direct child of CanvasScalerMother that has a
	/// CanvasScaler, skipping children without one. S and any unlisted size fall back to 480x800.
	/// The second loop then matches height when the screen is relatively wider than the reference,
	/// and width otherwise. For example, a 1080x1920 screen with M (600x1000) gives 1.8 against
	/// 1.92, so the match is 0. GM.SizeSetting runs last, after DeviceSizeSelect and the scalers
	/// are updated.
	/// </summary>
	public void SetScalers(GameManager.DeviceSizeList DeviceSize)
	{
		GM.DeviceSizeSelect = DeviceSize;
		//カンバス拡張率設定
		List<CanvasScaler> CSS = new List<CanvasScaler>();
		for(int i=0; i < CanvasScalerMother.childCount; i++)
		{
			CanvasScaler CS = CanvasScalerMother.GetChild(i).GetComponent<CanvasScaler>();
			if(CS != null)
			{
				CSS.Add(CS);

				switch(DeviceSize)
				{
					case GameManager.DeviceSizeList.S:
					default:
						CS.referenceResolution = new Vector2(480,800);
					break;
					case GameManager.DeviceSizeList.M:
						CS.referenceResolution = new Vector2(600,1000);
					break;
					case GameManager.DeviceSizeList.L:
						CS.referenceResolution = new Vector2(900,1200);
					break;
					case GameManager.DeviceSizeList.XL:
						CS.referenceResolution = new Vector2(1200,1600);
					break;
				}

				// Provisional value; the loop below replaces it from the real screen aspect.
				CS.matchWidthOrHeight = 1;
			}
		}
		
		foreach(CanvasScaler CS in CSS)
		{
			//横縦画面のとき横縦いずれかに合わせる
			float width = Screen.width / CS.referenceResolution.x;
			float height = Screen.height / CS.referenceResolution.y;
			CS.matchWidthOrHeight = width > height ? 1 : 0;
		}

		GM.SizeSetting();
	}

	float _AddViewTime;
	/// <summary>
	/// Seconds the add view stays up. Positive values also activate AddViewBox, and zero makes
	/// ShowAddView return at once.
	/// </summary>
	public float AddViewTime
	{
		get{return _AddViewTime;}
		set
		{
			_AddViewTime = value;
			AddViewBox.SetActive(value > 0);
		}
	}

	bool _IsMsg;
	/// <summary>
	/// True while any panel, achievement popup or picture view is open; recomputed from the five
	/// flags on every read.
	/// </summary>
	public bool IsMsg
	{
		get{return IsAchievementBoxShow || IsAchievementShow || IsInfoShow || IsSettingShow || IsPopPic;}
	}

	//情報
	public CanvasGroup InfoBox;

	//設定
	public CanvasGroup SettingBox;
	public CanvasGroup SelectBox;
	public bool IsInfoShow;
	Vector2 FadeRange;
	public bool IsSettingShow;

	//アチーヴメント
	public CanvasGroup AchievementBox;
	public bool IsAchievementBoxShow;

	//Notification
	public CanvasGroup NotiBox;
	public Text NotiTxt;
	RectTransform NotiBoxRect;
	LocalLanguage NotiLocalL;

	string LastT;
	int _NotiTimes;
	
	bool IsReNoting;

	//Picを掲載する画面
	public RectTransform PopPicBox;
	public bool IsPopPic;
	public Image PopPicBtn;
	public Image PopPicImg;
	public Text PopPicTxt;

	private bool ReTouchCheck;

	//AddViewer
	public GameObject AddViewBox;
	public Image[] BallViewer;
	public Image[] BackViewer;
	public Sprite[] ValueIcon;
	public Text T;
	public GameObject[] ViewMother;
	/// <summary>
	/// Rest positions of the ball icons, recorded in Start; ShowAddView snaps icons back to them
	/// before each jump.
	/// </summary>
	Vector3[] AddViewPos;

	//設定
	public Slider AudioVolumeSlider;

	public GameObject MapPool;
	public CanvasGroup MapPoolCG;
	public GameObject MapScroll;
	public CanvasGroup MapTool;
	public CanvasGroup Percent;
	string MapInx;
	public Image MapPoolFade;
	
	Image ShineImg;

	public GameObject ContentDiv;
	public Animation LogoDiv;
	public CanvasGroup Logo;
	public RectTransform Theme;

	//Achievement
	public Animation AchiAni;
	public LocalLanguage AchiKey;
	public bool IsAchievementShow;
	/// <summary>
	/// Achievements waiting to be shown; ShowAchievement takes from the front, so they appear in
	/// the order they were added.
	/// </summary>
	public List<AchievementTarget> AchiWaitingList = new List<AchievementTarget>();


	void Act(UnityEngine.Events.UnityAction Ev, float DelayTime)
	{
	}

	/// <summary>
	/// NotiBoxRect, NotiLocalL and ShineImg are cached here, and Noti, CloseNoti and BackPool rely
	/// on them, so those need Start to have run.
	/// </summary>
	void Start()
	{
		AddViewPos = new Vector3[BallViewer.Length];
		for(int i=0; i < BallViewer.Length; i++)
		{
			AddViewPos[i] = BallViewer[i].transform.localPosition;
		}
		WriteModelNameAt(ModelTxt);
		LoadMapPass();
		
		MapPoolInitialize();
		
		Logo.transform.parent.gameObject.SetActive(true);

		Hider.SetActive(true);
		GM.GameDiv.SetActive(false);
		if(!MapPool.activeSelf){MapPool.SetActive(true);}
		if(!MapScroll.GetComponent<Mask>().enabled){MapScroll.GetComponent<Mask>().enabled = true;}

		NotiBoxRect = NotiBox.GetComponent<RectTransform>();
		NotiLocalL = NotiTxt.GetComponent<LocalLanguage>();

		ShineImg = GameManager.GM.UIClickScp.MapPoolShine.GetComponent<Image>();
	}

	void Update()
	{
		// Escape closes the settings panel first, then the achievement box. During play it returns
		// to the pool if the map gate is shown and otherwise toggles the info panel. Outside play,
		// with neither panel open, it does nothing.
		if(Input.GetKeyUp(KeyCode.Escape))
		{
			if(GM.IsGaming)
			{
				if(GM.MapGateScp.IsGateShow)
				{
					GM.UIClickScp.BackPool();
				}
				else
				{
					if(IsSettingShow){SettingToggle();return;}
					if(IsAchievementBoxShow)
					{
						AchievementBoxToggle();
						return;
					}
					Info();
				}
			}
			else
			{
				if(IsSettingShow){SettingToggle();return;}
				if(IsAchievementBoxShow)
				{
					AchievementBoxToggle();
					return;
				}
			}
		}
	}
	
	public void AddMapPass(string Inx, bool Bln=true)
	{
		// A missing key is created as empty, so AddMapPass(x, false) on an unknown map adds the
		// key in memory without saving it.
		if(!MapPass.HasKey(Inx)){MapPass[Inx] = string.Empty;}
		string V = Bln ? "Open" : string.Empty;
		// The store is written only when the value really changes, so repeated calls do not
		// trigger a save.
		if(MapPass[Inx] != V)
		{
			MapPass[Inx] = V;
			Preference.Set("MapPass",MapPass.ToString());
			Preference.Save();
		}
	}

	public void LoadMapPass()
	{
		MapPass = new Inf(Preference.Get("MapPass"),false);
	}
	
	public bool CheckThemeDone()
	{
		// Counts down once per call and refreshes only on the call that reaches exactly zero; with
		// ThemeCount at 3, the third call returns true.
		ThemeCount--;
		if(ThemeCount == 0)
		{
			RefreshMapPoolPoint();
			return true;
		}
		return false;
	}

	public void RefreshMapPoolPoint()
	{
		foreach(MapMember M in GM.Maps.MapMemberList.Values)
		{
			// A map counts as opened only when MapPass holds a non-empty value for it. Maps
			// without a piece are skipped.
			bool B = MapPass.HasKey(M.Index) ? MapPass[M.Index] != string.Empty : false;
			if(PieceList.ContainsKey(M.Index))
			{
				PieceList[M.Index].SetAct(B);
			}
		}

		// "0-1" is forced active regardless of MapPass, and this lookup needs that key to be
		// present in PieceList.
		PieceList["0-1"].SetAct(true);
	}

	//情報
	public void Info()
	{
		// Opening hides settings at once, slides SelectBox in from x -20, blocks game touch and
		// fades MapTool in. Closing reverses these steps and restores touch after the 0.3 s fade.
		IsInfoShow = !IsInfoShow;
		float Timing = 0.3f;

		if(IsInfoShow)
		{
			IsSettingShow = false;
			//情報用
			InfoBox.gameObject.SetActive(true);
			InfoBox.alpha = 0;
			InfoBox.DOFade(1,Timing);

			//設定
			SettingBox.gameObject.SetActive(false);
			DoSlip(SettingBox,false,20,0.3f);

			DoSlip(SelectBox,true,-20,Timing);

			//マップ選択
			GM.TouchScp.TouchCheck = false;
			MapTool.gameObject.SetActive(true);
			MapTool.DOFade(1,Timing);
		}
		else
		{
			DoSlip(SelectBox,false,-20,Timing);

			InfoBox.DOFade(0,Timing);
			SetAct(InfoBox.gameObject,false,Timing);
			
			GM.TouchScp.SetTouchCheck(true,Timing);
			MapTool.DOFade(0,Timing).OnComplete(()=>{MapTool.gameObject.SetActive(false);});
		}
	}

	//設定
	public void SettingToggle()
	{
		// SelectBox is hidden by alpha while settings show, and SettingBox rises from 20 units
		// below.
		IsSettingShow = !IsSettingShow;
		SelectBox.alpha = IsSettingShow ? 0 : 1;
		DoSlipY(SettingBox,IsSettingShow,-20,0.3f);
	}

	//アチーヴメント
	public void AchievementBoxToggle()
	{
		IsAchievementBoxShow = !IsAchievementBoxShow;
		DoSlipY(AchievementBox,IsAchievementBoxShow,-20,0.3f);
	}

	//通知
	public int NotiTimes{get{return _NotiTimes;} set{_NotiTimes = value;}}
	public void Noti(string T, float DelayTime=10)
	{
		float Timing = 0.5f;
		// When the text already showing is repeated, the box is punched instead of reopened, and
		// the punch grows per repeat up to 5 steps. The second identical call gives NotiTimes 1
		// and scale 0.04, and the fifth call onward gives 0.1. IsReNoting drops repeats that
		// arrive during a punch.
		if(LastT == T && NotiBox.gameObject.activeSelf)
		{
			if(!IsReNoting)
			{
				NotiTimes++;
				NotiBox.transform.DOPunchPosition(Vector3.up*10,Timing,1,1);
				NotiBox.transform.DOPunchScale(Vector3.one * Mathf.Clamp(1+NotiTimes,1,5) * 0.02f,Timing,1,1).OnComplete(()=>{IsReNoting = false;});
				IsReNoting = true;
			}
		}
		else
		{
			ResetNoti();
			// T is tried as a localisation key first and shown as literal text only when SetKey
			// reports failure.
			if(!NotiLocalL.SetKey(T))
			{
				NotiTxt.text = T;
			}
			NotiBox.gameObject.SetActive(true);

			NotiBoxRect.localScale = Vector3.zero;
			NotiBoxRect.DOScale(Vector3.one,Timing).SetEase(Ease.OutBack);
			
			NotiBox.alpha = 0;
			NotiBox.DOFade(1,Timing).SetEase(Ease.OutBack);

			LastT = T;

			StartCoroutine(SlowTouch(NotiBox,0.2f));
		}
		
		// Each call restarts the close timer; a DelayTime of -1 keeps the box open until CloseNoti
		// is called, as PopPic does.
		CancelInvoke("CloseNoti");
		if(DelayTime != -1){Invoke("CloseNoti",DelayTime);}
	}
	/// <summary>
	/// Makes G ignore pointer raycasts for Delay seconds, so an animating panel takes no clicks.
	/// </summary>
	IEnumerator SlowTouch(CanvasGroup G, float Delay)
	{
		G.blocksRaycasts = false;
		yield return new WaitForSeconds(Delay);
		G.blocksRaycasts = true;
	}

	public void CloseNoti()
	{
		float Timing = 0.3f;
		// Deactivation waits for the 0.3 s shrink and fade. LastT is kept, but Noti's repeat check
		// also requires the box to be active.
		SetAct(NotiBox.gameObject,false,Timing);
		NotiBoxRect.DOScale(Vector3.zero,Timing).SetEase(Ease.InBack);
		NotiBox.DOFade(0,Timing).SetEase(Ease.InBack);
	}

	public void ResetNoti()
	{
		// With LastT cleared, the next Noti treats any text as new.
		LastT = string.Empty;
		NotiTimes = 0;
	}

	//Picを掲載する画面
	public void PopPic(Image Img, string Txt="")
	{
		PopPic(Img.sprite,Txt);
	}

	/// <summary>
	/// The caption is shown as a notification with no timeout. ReTouchCheck set true tells
	/// ClosePopPic to re-enable game touch. The close button accepts clicks only after 1 s, through
	/// OpenClosePopPic.
	/// </summary>
	public void PopPic(Sprite Img, string Txt="")
	{
		float Timing = 0.5f;
		IsPopPic = true;
		PopPicImg.sprite = Img;

		Noti(Txt,-1);

		PopPicBox.gameObject.SetActive(true);
		CanvasGroup CG = PopPicBox.GetComponent<CanvasGroup>();
		CG.alpha = 0;
		CG.DOFade(1,Timing);

		ReTouchCheck = true;
		GM.TouchScp.TouchCheck = false;

		PopPicImg.transform.localScale = Vector3.zero;
		PopPicImg.rectTransform.DOScale(Vector3.one,Timing).SetEase(Ease.OutBack);

		PopPicBtn.raycastTarget = false;
		Invoke("OpenClosePopPic",1);
	}

	public void ClosePopPic()
	{
		float Timing = 0.5f;

		GM.Set_Act(PopPicBox.gameObject,false,Timing);
		CanvasGroup CG = PopPicBox.GetComponent<CanvasGroup>();
		CG.DOFade(0,Timing);

		// Touch comes back after the 0.5 s fade. CloseNoti is needed because PopPic opened the
		// caption without a timeout.
		GM.TouchScp.SetTouchCheck(ReTouchCheck,Timing);

		PopPicImg.rectTransform.DOScale(Vector3.zero,Timing).SetEase(Ease.OutBack);
		
		CloseNoti();
		IsPopPic = false;
	}

	void OpenClosePopPic()
	{
		PopPicBtn.raycastTarget = true;
	}

	public void ShowAddView(int A, int B, int C)
	{
		// BallViewer and BackViewer need no more than three entries, and ValueIcon must cover the
		// largest magnitude.
		if(AddViewTime == 0){return;}

		AddViewBox.GetComponent<CanvasGroup>().alpha = 1;

		int[] V = {A,B,C};
		for(int i=0; i < BallViewer.Length; i++)
		{
			// Magnitude picks the sprite. Zero is drawn red, positive values use Material_PN[0]
			// and negative values use [1], and the background takes the opposite colour at half
			// alpha. For example, -2 gives ValueIcon[2] in colour [1] on a [0] background.
			BallViewer[i].sprite = ValueIcon[Mathf.Abs(V[i])];
			BallViewer[i].color = V[i] == 0 ? Color.red : GM.Material_PN[V[i] > 0 ? 0 : 1].color;
			BackViewer[i].color = SetAlpha(GM.Material_PN[V[i] > 0 ? 1 : 0].color,0.5f);
		}

		float Timing = 0.1f;

		for(int i=0; i < BallViewer.Length; i++)
		{
			BallViewer[i].DOFade(1,Timing);
			BackViewer[i].DOFade(1,Timing);
			
			// Killing running tweens and snapping to the rest position stops rapid calls from
			// drifting the icons; each icon jumps 0.05 s after the previous one.
			BallViewer[i].transform.DOKill();
			BallViewer[i].transform.localPosition = AddViewPos[i];
		 	BallViewer[i].transform.DOLocalJump(BallViewer[i].transform.localPosition,20,1,0.3f).SetDelay(i*0.05f);
		 	
		 	BackViewer[i].transform.DOKill();
			BackViewer[i].transform.localPosition = AddViewPos[i];
		 	BackViewer[i].transform.DOLocalJump(BackViewer[i].transform.localPosition,20,1,0.3f).SetDelay(i*0.05f);
		}
		
		T.DOFade(1,Timing);

		CancelInvoke("CloseAddView");
		Invoke("CloseAddView",AddViewTime);
	}
	
	public void CloseAddView()
	{
		// The box fades over a random 0 to 0.3 s, while icons and text go transparent at once.
		AddViewBox.GetComponent<CanvasGroup>().DOFade(0,Random.Range(0f,0.3f));
		
		for(int i=0; i < BallViewer.Length; i++)
		{
			BallViewer[i].color = SetAlpha(BallViewer[i].color,0);
			BackViewer[i].color = SetAlpha(BackViewer[i].color,0);
			BallViewer[i].transform.DOKill();
		 	BackViewer[i].transform.DOKill();
		}
		T.color = SetAlpha(T.color,0);
	}

	public void BGMToggle()
	{
		foreach(AudioSource a in AudioManager.BGMSourceList)
		{
			a.mute = !a.mute;
		}
	}

	public void SoundToggle()
	{
		GM.AudioScp.SoundSource.mute = !GM.AudioScp.SoundSource.mute;
	}

	public void SetVolume()
	{
		// One slider drives both sound and music volume.
		AudioManager.SoundVolume = AudioManager.BGMVolume = AudioVolumeSlider.value;
	}

	void WriteModelNameAt(Text Tt)
	{
		Tt.text = SystemInfo.deviceModel;
	}

	public void Enter(string Inx)
	{
		GM.GameDiv.SetActive(true);
		
		MapInx = Inx;
		// The transition length is a random 1 to 2 s plus a random wait W of 0 to 0.2 s.
		// ShowMapGate receives Timing2 minus 1.1: with Timing 1.5 and W 0.1, Timing2 is 1.6 and
		// the gate gets 0.5. EnterEnd hides the pool at Timing2.
		float Timing = Random.Range(1f,2f);
		float MotionTime = 1;
		float W = Random.Range(0.0f,0.2f);

		float Timing2 = Timing + W;

		GM.Set_Act(Percent.gameObject,true,W);
		Percent.DOFade(1,0.3f).SetDelay(W);
		MapTool.DOFade(0,W).OnComplete(()=>{MapTool.gameObject.SetActive(false);});
		GM.Set_Act(MapScroll,false,Timing2);
		MapScroll.transform.DOScale(MotionTime + 0.03f,MotionTime);
		GM.MapGateScp.ShowMapGate(MapInx,Timing2-MotionTime-0.1f);
		Invoke("EnterEnd",Timing2);
	}
	
	void EnterEnd()
	{
		MapPool.SetActive(false);
		GM.MapingScp.GameUI.SetActive(true);
	}

	public void FadeMapPoolFade()
	{
		float Timing = 0.15f;
		MapPoolFade.gameObject.SetActive(true);
		MapPoolFade.color = SetAlpha(MapPoolFade.color,0);
		MapPoolFade.DOFade(1,Timing);
		// BackPool starts after the screen is fully covered and resets the fade to opaque itself.
		Invoke("BackPool",Timing);
	}

	public void BackPool()
	{
		// After 0.2 s, the camera and game view switch off and the pool returns. The scroll zooms
		// back to scale 1, and the pool music fades in after a random extra 0 to 2 s. The fade
		// image clears from 0.7 s and is removed at 1.2 s.
		float Timing = 0.2f;
		float MotionTime = 0.5f;
		
		UICamera.gameObject.SetActive(true);

		MapPoolInitialize();
		
		GM.Set_Act(GM.MainCam.gameObject,false,Timing);
		
		GM.Set_Act(MapPool,true,Timing);
		MapPoolCG.DOFade(1,0).SetDelay(Timing);

		MapScroll.transform.DOScale(1,MotionTime).SetDelay(Timing);

		AudioManager.AudioFadeIn(GM.AudioScp.MapPoolBGM,2,Timing + Random.Range(0f,2f));
		AudioManager.AudioFadeOut(GM.AudioScp.BGMSource,3);

		MapPoolFade.color = SetAlpha(MapPoolFade.color,1);
		MapPoolFade.gameObject.SetActive(true);
		MapPoolFade.DOFade(0,MotionTime).SetDelay(Timing+MotionTime);
		GM.Set_Act(MapPoolFade.gameObject,false,Timing+MotionTime*2);
		
		GM.Set_Act(GM.GameDiv,false,Timing);
		GM.Set_Act(GM.MapGateScp.MapGateDiv.gameObject,false,Timing);
		
		MapTool.gameObject.SetActive(true);
		MapTool.DOFade(1,1);

		// When the last map has a piece, Theme is offset by the negative of the piece's combined
		// height. The shine is moved onto that piece, where it grows to double size and fades over
		// 1 s starting at 0.3 s.
		if(PieceList.ContainsKey(Maps.NowIndex))
		{
			Theme.anchoredPosition = new Vector2(0, -(PieceList[Maps.NowIndex].transform.parent.parent.localPosition.y + PieceList[Maps.NowIndex].transform.localPosition.y));
			
			GameObject NowPiece = PieceList[Maps.NowIndex].gameObject;
			MotionTime = 1;
			Timing += 0.1f;

			ShineImg.transform.SetParent(NowPiece.transform);
			ShineImg.transform.localPosition = Vector3.zero;

			ShineImg.rectTransform.localScale = Vector2.one*0;
			ShineImg.color = SetAlpha(ShineImg.color,1);
			ShineImg.rectTransform.DOScale(2,MotionTime).SetDelay(Timing);
			ShineImg.DOFade(0,MotionTime).SetDelay(Timing);
		}
		// The game state is cleared and the map reset immediately, not after the animation.
		GM.IsGaming = false;
	
		GM.MapingScp.ResetMap();
	}

	/// <summary>
	/// Resting pool state, used both at Start and on every return: progress hidden and transparent,
	/// content closed, scroll and tools active.
	/// </summary>
	public void MapPoolInitialize()
	{
		Percent.gameObject.SetActive(false);
		Percent.alpha = 0;
		ContentDiv.SetActive(false);
		MapScroll.SetActive(true);
		MapTool.gameObject.SetActive(true);
	}

	public void ContentToggle(CanvasGroup CG)
	{
		// The new state is the opposite of CG's current active state. 20 enters from above and
		// leaves upward; the _Up variant uses -20, so it works from below.
		DoSlipY(CG,!CG.gameObject.activeSelf,20,0.3f);
	}
	public void ContentToggle_Up(CanvasGroup CG)
	{
		DoSlipY(CG,!CG.gameObject.activeSelf,-20,0.3f);
	}

	//情報内で、choosingButton用のCloser
	public void ContentToggle()
	{
		DoSlipY(ContentDiv,!ContentDiv.activeSelf,-5,0.3f);
	}

	public void FadeLOGO()
	{
		AnimateSetter.ClosePlay(LogoDiv,"Enter",3);
	}

	public void EnableShadow()
	{
		// Any shadow mode other than None, including soft, is switched to None.
		if(GM.MapingScp.SceneLight[0].shadows == LightShadows.None)
		{
			GM.MapingScp.SceneLight[0].shadows = LightShadows.Hard;
		}
		else
		{
			GM.MapingScp.SceneLight[0].shadows = LightShadows.None;
		}
	}
	
	public void EnableAmplifyColor()
	{
		if(GM.MapingScp.MainAmplifyColor != null)
		{
			GM.MapingScp.MainAmplifyColor.enabled = !GM.MapingScp.MainAmplifyColor.enabled;
		}
	}

	public void AppContinue()
	{
		GM.GameDiv.SetActive(true);
		// Touch returns after 1 s, and the continue panel is deactivated at once.
		GM.TouchScp.SetTouchCheck(true,1);

		GM.AppContinueDiv.gameObject.SetActive(false);
		GM.AppContinueDiv.DOFade(0,0.5f);
	}

	public void ShowAchievement(AchievementTarget Achi=null)
	{
		// With null, this only advances the queue, which CloseAchievement uses to chain popups.
		// Otherwise the achievement is queued and shown only if no popup is up.
		if(Achi != null)
		{
			AchiWaitingList.Add(Achi);
			if(IsAchievementShow) return;
		}
		if(AchiWaitingList.Count>0)
		{
			float Timing = 0.5f;
			Achi = AchiWaitingList[0];
			AchiWaitingList.RemoveAt(0);
			
			AchiKey.SetKey("Achi_" + Achi.DoneKey);
			
			AnimateSetter.OpenPlay(AchiAni,"Achievement_Open",Timing);
			IsAchievementShow = true;
		}
	}
	public void CloseAchievement()
	{
		// While more are queued, the next one replaces the current one with no close animation,
		// and IsAchievementShow stays true.
		if(AchiWaitingList.Count>0)
		{
			ShowAchievement();
		}
		else
		{
			AnimateSetter.ClosePlay(AchiAni,"Achievement_Close",0.3f);
			IsAchievementShow = false;
		}
	}

	public void OpenUrl(string Url)
	{
		Application.OpenURL(Url);
	}

	public void Toggle(GameObject GO)
	{
		GO.SetActive(!GO.activeSelf);
	}

	public void YouShouldRestart()
	{
		// Loops forever after 0.5 s; each call adds another looping tween.
		Tween T = RestartBtn.transform.DOPunchScale(Vector3.one*0.8f,1,1,1).SetDelay(0.5f).SetLoops(-1);
		T.Play();
	}

	public void SetLanguage(int LanguageKey)
	{
		GM.LocalLanguageSetterScp.SetLanguage(LanguageKey);
	}

	public void SetLanguage(string LanguageKey)
	{
		// An unknown name gives index -1, which is passed on unchanged.
		SetLanguage(GM.LocalLanguageSetterScp.LanguageNameList.IndexOf(LanguageKey));
	}

	public Color SetAlpha(Color C, float A)
	{
		// Color is a struct, so the caller's value is untouched and the changed copy is returned.
		C.a = A;
		return C;
	}

	void SetAct(GameObject Obj, bool ActBln, float Delay)
	{
		// Runs as a coroutine on this component, so the switch is dropped if this object is
		// disabled first.
		StartCoroutine(SetAct_IE(Obj,ActBln,Delay));
	}

	IEnumerator SetAct_IE(GameObject Obj, bool ActBln, float Delay)
	{
		yield return new WaitForSeconds(Delay);
		Obj.SetActive(ActBln);
	}

	void DoSlip(GameObject Obj,bool IsShow,float MotionMove=20,float FadeTime=0.3f)
	{
		DoSlip(Obj.GetComponent<CanvasGroup>(),IsShow,MotionMove,FadeTime);
	}
	/// <summary>
	/// Raycasts stay off for FadeTime. Showing activates CG, places it MotionMove units off on x
	/// and eases it to 0. Hiding eases from 0 out to MotionMove and deactivates after FadeTime.
	/// </summary>
	void DoSlip(CanvasGroup CG,bool IsShow,float MotionMove=20,float FadeTime=0.3f)
	{
		StartCoroutine(SlowTouch(CG,FadeTime));

		if(IsShow)
		{
			CG.gameObject.SetActive(true);
			CG.DOFade(1,FadeTime).SetEase(Ease.OutBack);
			CG.transform.localPosition = new Vector2(MotionMove,0);
			CG.transform.DOLocalMoveX(0,FadeTime).SetEase(Ease.OutBack);
		}
		else
		{
			CG.DOFade(0,FadeTime).SetEase(Ease.InBack);
			SetAct(CG.gameObject,false,FadeTime);
			CG.transform.localPosition = Vector2.zero;
			CG.transform.DOLocalMoveX(MotionMove,FadeTime).SetEase(Ease.InBack);
		}
	}

	

	void DoSlipY(GameObject Obj,bool IsShow,float MotionMove=-20,float FadeTime=0.3f)
	{
		DoSlipY(Obj.GetComponent<CanvasGroup>(),IsShow,MotionMove,FadeTime);
	}
	/// <summary>
	/// Vertical counterpart of DoSlip; a negative MotionMove enters from below and leaves downward.
	/// </summary>
	void DoSlipY(CanvasGroup CG,bool IsShow,float MotionMove=-20,float FadeTime=0.3f)
	{
		StartCoroutine(SlowTouch(CG,FadeTime));

		if(IsShow)
		{
			CG.gameObject.SetActive(true);
			CG.DOFade(1,FadeTime).SetEase(Ease.OutBack);
			CG.transform.localPosition = new Vector2(0,MotionMove);
			CG.transform.DOLocalMoveY(0,FadeTime).SetEase(Ease.OutBack);
		}
		else
		{
			CG.DOFade(0,FadeTime).SetEase(Ease.InBack);
			SetAct(CG.gameObject,false,FadeTime);
			CG.transform.localPosition = Vector2.zero;
			CG.transform.DOLocalMoveY(MotionMove,FadeTime).SetEase(Ease.InBack);
		}
	}
}
