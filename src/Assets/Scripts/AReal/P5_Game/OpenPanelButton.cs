using UnityEngine;

// A lobby button opening its panel; one panel is open at a time
public class OpenPanelButton : MonoBehaviour
{
    static GameObject opened;
    public GameObject panel;

    void OnClick()
    {
        Open(panel);
    }

    // Closes the open panel and opens this one (null only closes)
    public static void Open(GameObject next)
    {
        if (opened != null && opened != next)
            opened.SetActive(false);
        opened = next;
        if (next != null)
            next.SetActive(true);
    }
}
