/*
 * Sets up a theme's map pieces from the active children of its "Map" child. Each piece's button
 * gets the piece's click effect, then map entry, a sound and a music crossfade. The piece is
 * registered in PieceList under its name and gets a localized label cloned from TextModel. Its
 * LineLinker targets get connector lines drawn under the "Line" child. Awake raises ThemeCount,
 * and Start then calls CheckThemeDone.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary> 
/// 產生地圖名稱與座標
/// 請架在主視覺Theme下
/// </summary> 
public class ThemeMapNameSetter : MonoBehaviour {
    public GameManager GM;
    public GameObject TextModel;
    public Image LineModel;
    private GameObject LineDiv;

    void Awake()
    { GM.UIClickScp.ThemeCount++; }

    // Use this for initialization
    void Start () {
        GameObject Map = transform.FindChild("Map").gameObject;
        LineDiv = transform.FindChild("Line").gameObject;
        Text OutText = TextModel.GetComponent<Text>();

        if (Map == null || Map.transform.childCount == 0)
        {
            // This early return skips CheckThemeDone for this theme.
            Debug.LogError("沒有要處理的Map啊！"); return;
        }

        for (int i = 0; i < Map.transform.childCount; i++)
        { 
            GameObject TheChild = Map.transform.GetChild(i).gameObject;
            // Inactive children get no button wiring, label or PieceList entry.
            if (!TheChild.activeInHierarchy)
            { 
                continue;
            }

            // The child's name is the key for PieceList, Enter and the localization key "Map" +
            // name.
            string TheMapKey = TheChild.name;
            
            PieceScp PieceScp = TheChild.GetComponent<PieceScp>();
            Button TheButton = TheChild.GetComponent<Button>();
            PieceScp.PieceButton = TheButton;

            // Listeners run in the order added: the piece's visual click first, then entering the
            // map and the audio changes.
            TheButton.onClick.AddListener(PieceScp.OnClick);
            TheButton.onClick.AddListener(delegate () {
                GM.UIClickScp.Enter(TheMapKey);
                GM.AudioScp.PlaySound("EnterMap", 1);
                AudioManager.AudioFadeOut(GM.AudioScp.MapPoolBGM, 5, 0);
                AudioManager.AudioFadeIn(GM.AudioScp.BGMSource, 5, 0);
            });
            GM.UIClickScp.PieceList[TheMapKey] = PieceScp;


            if (TextModel != null)
            {//文字產生
                GameObject MapNameObj = Instantiate(TextModel);
                PieceScp.PieceText = MapNameObj;
                MapNameObj.name = "MapName";
                MapNameObj.transform.SetParent(TheChild.transform);
                MapNameObj.SetActive(true);

                LocalLanguage LocalLanguage = MapNameObj.GetComponent<LocalLanguage>();
                LocalLanguage.SetKey("Map" + TheMapKey, TheMapKey);

                Text MapNameText = MapNameObj.GetComponent<Text>();
                // The clone copies the template's anchored position and scale after reparenting,
                // so every label sits at the same offset on its piece.
                MapNameText.rectTransform.anchoredPosition3D = OutText.rectTransform.anchoredPosition3D;
                MapNameText.rectTransform.localScale = OutText.rectTransform.localScale;
            }

            if(PieceScp.LineLinker.Length > 0)
            {//線產生
                Vector2 PosA = TheChild.GetComponent<RectTransform>().anchoredPosition;

                foreach (GameObject A in PieceScp.LineLinker)
                {
                    if (A != null)
                    {
                        Vector2 PosB = A.GetComponent<RectTransform>().anchoredPosition;
                        // Lines are keyed by target. A pair listed on both pieces gets two
                        // overlapping lines, each tinted by its own piece.
                        PieceScp.Lines[A] = DrawLine(PosA, PosB, 3);
                    }
                }
            }

        }
        GM.UIClickScp.CheckThemeDone();
    }

    /// <summary>
    /// Stretches a left-pivoted image from A to B: A (0,0), B (30,40) gives width 50, rotated
    /// atan2(40,30) ≈ 53.13°. Both points are piece anchoredPositions, so they share a space with
    /// the "Line" container.
    /// </summary>
    Image DrawLine(Vector2 pointA, Vector2 pointB, float lineWidth = 1)
    {
        Vector3 differenceVector = pointB - pointA;

        Image Line = Instantiate(LineModel);
        RectTransform ImageRect = Line.rectTransform;
        ImageRect.SetParent(LineDiv.transform);
        ImageRect.sizeDelta = new Vector2(differenceVector.magnitude, lineWidth);
        ImageRect.pivot = new Vector2(0, .5f);
        ImageRect.anchoredPosition3D = pointA;
        float angle = Mathf.Atan2(differenceVector.y, differenceVector.x) * Mathf.Rad2Deg;
        ImageRect.rotation = Quaternion.Euler(0, 0, angle);
        // Scale is reset after SetParent so the drawn length matches the distance.
        ImageRect.localScale = Vector3.one;

        Line.gameObject.SetActive(true);
        return Line;
    }

}
