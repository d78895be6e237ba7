/*
 * Shows or hides one busy overlay through static calls on the instance Awake records. isShowing is
 * false before Awake, but Show and Hide need an instance.
 */
using UnityEngine;

// The busy indicator shown while the server answers
public class Loading : MonoBehaviour
{
    static Loading instance;
    public GameObject window;

    public static bool isShowing { get { return instance != null && instance.window.activeSelf; } }

    void Awake()
    {
        instance = this;
        window.SetActive(false);
    }

    public static void Show()
    {
        instance.window.SetActive(true);
    }

    public static void Hide()
    {
        instance.window.SetActive(false);
    }
}
