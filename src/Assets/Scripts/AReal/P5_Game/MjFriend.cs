/*
 * Exposes defaultPortrait statically through the last-awakened instance, and while enabled grows
 * myButton to 1.25 and raises its depth, undoing both on disable.
 */
using UnityEngine;

public class MjFriend : MonoBehaviour {
    private static MjFriend instance;

    public UIWidget myButton;
    public Texture defaultPortrait;

    public static Texture DefaultPortrait { get { return instance.defaultPortrait; } }

    void Awake() {
        instance = this;
    }

    void OnEnable() {
        NguiUtil.TweenSize(myButton, 1.25f, 8f, true);
        myButton.depth++;
    }

    void OnDisable() {
        NguiUtil.TweenSize(myButton, 1f, 8f, true);
        myButton.depth--;
    }
}
