/*
 * Drives one modal question window. Awake records the instance, hides the window and wires both
 * buttons to Answer, so the static Create calls work only after Awake has run. A priced question
 * adds a cost line: the amount with thousands separators, then the localized currency name.
 * Without a price that line is hidden.
 */
using System;
using UnityEngine;

// A question with OK and Cancel, and the price when there is one
public class ConfirmationWindow : MonoBehaviour
{
    static ConfirmationWindow instance;
    public GameObject window;
    public UILabel message;
    public UILabel cost;
    public GameObject okButton;
    public GameObject cancelButton;

    Action<bool> callback;

    void Awake()
    {
        instance = this;
        window.SetActive(false);
        UIEventListener.Get(okButton).onClick = (GameObject g) => Answer(true);
        UIEventListener.Get(cancelButton).onClick = (GameObject g) => Answer(false);
    }

    public static void Create(string text, Action<bool> onAnswer)
    {
        instance.Open(text, null, onAnswer);
    }

    public static void Create(string text, ItemCost price, Action<bool> onAnswer)
    {
        instance.Open(text, StringFunction.MjCoinString(price.amount) + " " + TextLocalization.Language.text(price.currency.ToString()), onAnswer);
    }

    void Open(string text, string price, Action<bool> onAnswer)
    {
        callback = onAnswer;
        message.text = text;
        cost.text = price ?? string.Empty;
        cost.gameObject.SetActive(price != null);
        window.SetActive(true);
    }

    void Answer(bool ok)
    {
        // The callback is cleared before it runs, so each Open is answered once and the callback
        // may open the next question without it being wiped.
        Action<bool> cb = callback;
        callback = null;
        window.SetActive(false);
        if (cb != null)
            cb(ok);
    }
}
