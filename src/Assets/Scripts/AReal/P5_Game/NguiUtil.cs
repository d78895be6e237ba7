/*
 * Animates NGUI widgets with coroutines run on the widget itself. TweenSize eases the local scale
 * toward a uniform target, and the fades ramp a sprite's alpha linearly, deactivating it when it
 * reaches 0. An inactive object cannot run a coroutine, so a size tween on one jumps straight to
 * the target and a fade-out on one does nothing.
 */
using System.Collections;
using UnityEngine;

// Small tweens on NGUI widgets
public static class NguiUtil
{
    // Eases the widget's scale to scale (speed per second), in real time when ignoreTimeScale
    public static void TweenSize(UIWidget widget, float scale, float speed, bool ignoreTimeScale)
    {
        Vector3 target = Vector3.one * scale;
        if (widget.gameObject.activeInHierarchy)
            widget.StartCoroutine(Size(widget.transform, target, speed, ignoreTimeScale));
        else
            widget.transform.localScale = target;
    }

    static IEnumerator Size(Transform t, Vector3 target, float speed, bool ignoreTimeScale)
    {
        for (float k = 0; k < 1; k += (ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime) * speed)
        {
            // Moves by fraction k of the remaining gap while k grows by speed times delta each
            // frame. At speed 2 with 0.05 s frames, k runs 0, 0.1 … 0.9, about ten frames, before
            // the scale snaps to target.
            t.localScale = t.localScale + (target - t.localScale) * k;
            yield return null;
        }
        t.localScale = target;
    }

    public static void FadeIn(UISprite sprite, float duration)
    {
        sprite.gameObject.SetActive(true);
        sprite.StartCoroutine(Fade(sprite, 0, 1, duration));
    }

    public static void FadeOut(UISprite sprite, float duration)
    {
        if (sprite.gameObject.activeInHierarchy)
            sprite.StartCoroutine(Fade(sprite, 1, 0, duration));
    }

    static IEnumerator Fade(UISprite sprite, float from, float to, float duration)
    {
        Color c = sprite.color;
        for (float t = 0; t < duration; t += Time.deltaTime)
        {
            c.a = from + (to - from) * t / duration;
            sprite.color = c;
            yield return null;
        }
        c.a = to;
        sprite.color = c;
        if (to == 0)
            sprite.gameObject.SetActive(false);
    }
}
