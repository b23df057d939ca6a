/*
 * A trigger probe that adds each collider tagged Cell it touches to a static list shared by all
 * instances, and removes it again on exit. Start destroys the probe, so it gathers cells only
 * briefly.
 */
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// 物理辨位用的物件，偵測範圍內有哪些格子
/// </summary>
public class CellSelect : MonoBehaviour
{
    [SerializeField]
    public static List<GameObject> SelectCells = new List<GameObject>();
    void Start()
    {
        // 不能使用SetActive(false)，不然會抓的到格子，要用刪除方式
        Destroy(gameObject);
    }

    void OnTriggerEnter(Collider Col)
    {
        if (Col.tag == "Cell")
        {
            SelectCells.Add(Col.gameObject);
        }
    }

    void OnTriggerExit(Collider Col)
    {
        if (Col.tag == "Cell")
        {
            SelectCells.Remove(Col.gameObject);
        }
    }
}
