/*
 * Runs two effects on a GameObject, a position shake and a scale bounce, each as a coroutine on
 * this singleton. Each public method returns a new PYAnimation at once. It gives its helper a
 * closure that reads anim.onFinish only when the coroutine ends, so a caller can assign onFinish
 * after the call returns. Shake moves the transform directly. Bounce instead starts TweenScale and
 * TweenColor tweens one step at a time.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic; 

public class PYAnimationController : Singleton<PYAnimationController>
{
    /// <summary>
    /// amount is divided by 100 before use, so amount 10 gives random offsets of up to 0.1 units
    /// around the start position.
    /// </summary>
    public PYAnimation Shake(GameObject obj, float amount, float duration)
    {
        var anim = new PYAnimation();

        StartCoroutine(
            ShakeHelper(obj, amount / 100f, duration, 
                ()=>{
                    if (anim.onFinish != null)
                    {
                        anim.onFinish();
                    }
                }));

        return anim;
    }

    private IEnumerator ShakeHelper(GameObject obj, float amount, float duration, Action onFinished)
    {
        float shake = amount;
        float shakeAmount = amount;

        // This position is restored exactly when shaking ends, so any other movement of the object
        // during the shake is overwritten.
        Vector3 startPosition = obj.transform.position;

        for (; ; )
        {
            if (shake > 0)
            {
                obj.transform.position = startPosition + UnityEngine.Random.insideUnitSphere * shake;
                // The radius falls linearly by amount/duration per second and reaches zero after
                // about duration seconds; a zero or negative amount restores the position on the
                // first pass.
                shake -= shakeAmount / duration * Time.deltaTime;
            }
            else
            {
                obj.transform.position = startPosition;
                break; 
            }

            yield return new WaitForEndOfFrame();
        }

        onFinished();

        yield return null;
    }

    public PYAnimation Bounce(GameObject obj, float duration, float scalePivot, float scaleFinal, int bounces, Color colorPivot = default(Color), Color colorEnd = default(Color))
    {
        Vector3 startScale = Vector3.one;
        Vector3 scaleStart = Vector3.one * scalePivot;

        // There are bounces+1 scale steps, one per bounce plus the final scale, so dividing by
        // bounces+1 makes the steps add up to duration.
        var dt = duration / (bounces + 1);

        List<Vector3> scales = new List<Vector3>();

        var mult = 1f;
        for(int i = 0; i < bounces; i++)
        {
            // Offsets from one alternate in sign and shrink. For example, with bounces 2 and
            // scalePivot 1.2, i=0 gives 1.2 and i=1 gives 0.9, then scaleFinal follows.
            var newScale = ((scaleStart - startScale) * (bounces - i) / bounces) * mult + startScale;
            mult *= -1;
            scales.Add(newScale);
        }

        scales.Add(Vector3.one * scaleFinal);

        var anim = new PYAnimation();

        StartCoroutine(
            BounceInHelper(obj, dt, scales, 
                ()=>{
                    if (anim.onFinish != null)
                    {
                        anim.onFinish();
                    }
                }, colorPivot, colorEnd));

        return anim;
    }

    private IEnumerator BounceInHelper(GameObject obj, float dt, List<Vector3> scales, Action onFinished, Color colorPivot = default(Color), Color colorEnd = default(Color))
    {
        //Initial Tween of Color
        if (colorPivot != default(Color))
        {
            // A default Color (all channels zero) means no colour tween, so fully transparent
            // black can never be a target.
            TweenColor.Begin(obj, dt, colorPivot).method = UITweener.Method.EaseOut;
        }

        //Tween in size (all bounces)
        for (int i = 0; i < scales.Count; i++)
        {
            Vector3 newScale = scales[i];

            TweenScale.Begin(obj, dt, newScale).method = UITweener.Method.EaseInOut;

            // Each scale tween gets dt before the next one starts. The final colour tween starts
            // after the last scale step, and onFinished fires without waiting for it.
            yield return new WaitForSeconds(dt);
        }

        //Final tween on color
        if (colorEnd != default(Color))
        {
            TweenColor.Begin(obj, dt, colorEnd).method = UITweener.Method.EaseIn;
        }
        
        onFinished();

        yield return null;
    }
}
