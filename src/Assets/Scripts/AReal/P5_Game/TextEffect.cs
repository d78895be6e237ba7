/*
 * Plays queued notices one by one on one label. Notice enqueues and starts Play only when it is
 * not already running. Play shows each message for duration seconds of scaled time and hides the
 * window once the queue is empty. Release clears the queue and hides the window, but a running
 * Play still finishes its current wait.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// Notices shown one after another on a label
public class TextEffect : MonoBehaviour
{
    static TextEffect instance;
    public GameObject window;
    public UILabel label;
    public float duration = 1.5f;

    Queue<string> notices = new Queue<string>();
    bool playing;

    void Awake()
    {
        instance = this;
        window.SetActive(false);
    }

    public static void Notice(string message)
    {
        instance.notices.Enqueue(message);
        if (!instance.playing)
            instance.StartCoroutine(instance.Play());
    }

    public static void Release()
    {
        instance.notices.Clear();
        instance.window.SetActive(false);
    }

    IEnumerator Play()
    {
        playing = true;
        while (notices.Count > 0)
        {
            label.text = notices.Dequeue();
            window.SetActive(true);
            yield return new WaitForSeconds(duration);
        }
        window.SetActive(false);
        playing = false;
    }
}
