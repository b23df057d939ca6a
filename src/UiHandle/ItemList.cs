/*
 * Drives a drop-down of buttons found under the first child of this object's CanvasGroup. Awake
 * gathers each child's LocalLanguage label and Button. Each button starts with a handler that
 * copies its label into TargetText and closes the list. CreateItemList relabels the buttons, swaps
 * in caller handlers and hides unused rows. Opening and closing go through the UI click script's
 * ContentToggle.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Events;

public class ItemList : MonoBehaviour
{
    public Text TargetText;

    private CanvasGroup Mother;
    private List<LocalLanguage> ItemListText;
    private List<Button> ItemElementList;
    private int Selection;


    void Awake()
    {
        Mother = GetComponent<CanvasGroup>();
        ItemElementList = new List<Button>();
        ItemListText = new List<LocalLanguage>();

        Transform ButtonList = Mother.transform.GetChild(0);

        // The two lists share an index only when every child carries both components.
        for (int i = 0; i < ButtonList.childCount; i++)
        {
            LocalLanguage TargetLocalText = ButtonList.GetChild(i).GetComponent<LocalLanguage>();
            if (TargetLocalText != null)
                ItemListText.Add(TargetLocalText);

            Button TargetButton = ButtonList.GetChild(i).GetComponent<Button>();
            if (TargetButton != null)
            {
                ItemElementList.Add(TargetButton);
                // A per-iteration copy, so each handler keeps its own index instead of the loop's
                // final value.
                int index = i;
                TargetButton.onClick.AddListener(
                    delegate()
                    {
                        Selection = index;
                        SelectDone(index);
                    });
            }
        }
    }

    public void CreateItemList(string[] Items, UnityAction[] Evs, Text Target)
    {
        TargetText = Target;
        for (int i = 0; i < ItemListText.Count; i++)
        {
            if (i < Items.Length)
            {
                ItemListText[i].TargetText.text = Items[i];
                // This also removes the label-copying handler from Awake, so afterwards only
                // Evs[i] runs on click; Evs needs an entry for each item shown.
                ItemElementList[i].onClick.RemoveAllListeners();
                ItemElementList[i].onClick.AddListener(Evs[i]);
                ItemListText[i].gameObject.SetActive(true);
            }
            else
            { ItemListText[i].gameObject.SetActive(false); }
        }
        // Rows at or past Items.Length are hidden. With 3 items and 5 rows, rows 3 and 4 go
        // inactive, and the list is then toggled.
        Toggle();
    }

    private void SelectDone(int TheSelection)
    {
        TargetText.text = ItemListText[TheSelection].TargetText.text;
        Toggle();
    }

    public void Toggle()
    { GameManager.GM.UIClickScp.ContentToggle(Mother); }
}
