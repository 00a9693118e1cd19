using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Creative menu button that places the prefab at path (under Resources) at the camera's centre.
/// Each placed object is kept in the menu history and gets its own delete button.
/// </summary>
public class FolderButton : MonoBehaviour
{
    public Text text;
    public string path;

    private CreativeMainMenu menu;

    public void Set(string path, CreativeMainMenu menu)
    {
        text = transform.GetChild(0).GetComponent<Text>();
        // Shows only the part after the last backslash, like DelBtt.
        string[] s = path.Split('\\');
        text.text = s[s.Length - 1];

        this.path = path;
        this.menu = menu;
        GetComponent<Button>().onClick.AddListener(Place);
    }

    private void Place()
    {
        GameObject prefab = Resources.Load(path) as GameObject;
        if (prefab == null)
        {
            Debug.Log("prefab not found: " + path);
            return;
        }
        Vector2 position = Camera.main != null ? (Vector2)Camera.main.transform.position : Vector2.zero;
        GameObject placed = Instantiate(prefab, position, Quaternion.identity);
        menu.history.Add(placed);
        menu.UpdateDelPan(path, placed);
    }
}
