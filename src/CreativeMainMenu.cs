/*
 * Builds a menu with one spawned folder button per entry of list2, each given its entry and this
 * menu. UpdateDelPan adds a delete button tied to a path and a target object. ShitchPage cycles
 * the shown page and OpenClose toggles the menu.
 */
using System.Collections.Generic;
using UnityEngine;

public class CreativeMainMenu : MonoBehaviour
{
    public GameObject folder_button;
    public GameObject del_button;
    public Transform parent;
    public Transform del_parent;
    public GameObject[] pages;
    public GameObject menu;
    public List<string> list = new List<string>();
    public List<string> list2 = new List<string>();
    public List<GameObject> history = new List<GameObject>();

    int page = 0;

    void Start()
    {
        foreach (string item in list2)
        {
        GameObject folderpan = Instantiate(folder_button, parent);
            folderpan.GetComponent<FolderButton>().Set(item, this);
        }
    }


    public void UpdateDelPan(string p, GameObject g)
    {
        GameObject delpan = Instantiate(del_button, del_parent);
        delpan.GetComponent<DelBtt>().Set(p, this, g);
    }

    public void ShitchPage()
    {
        page++;
        // Page runs 0 to 3 and wraps, so pages needs at least four entries; every page is hidden
        // before the chosen one is shown.
        if (page > 3) { page = 0; }
        foreach (var item in pages)
        {
            item.SetActive(false);
        }
        pages[page].SetActive(true);
    }

    public void OpenClose()
    {
        menu.SetActive(!menu.activeSelf);
    }
}
