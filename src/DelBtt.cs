/*
 * Labels a button with the last backslash-separated part of a path and, on click, destroys both
 * the linked object and the button.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class DelBtt : MonoBehaviour
{
    public Text text;
    public string path;

    private CreativeMainMenu menu;

    private GameObject gp;
    public void Set(string path, CreativeMainMenu creativeMain, GameObject gp)
    {
        // Expects the label Text on the button's first child.
        text = transform.GetChild(0).GetComponent<Text>();
        string[] s = path.Split('\\');
        if (s.Length != 0)
        {
            text.text = s[s.Length - 1];
        }
        else
        {
            text.text = path;
        }

        this.path = path;
        menu = creativeMain;
        this.gp = gp;
        GetComponent<Button>().onClick.AddListener(Del);
    }

    private void Del()
    {
        Destroy(gp);
        Destroy(gameObject);
    }
}
