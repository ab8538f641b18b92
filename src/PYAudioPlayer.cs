/*
 * Wraps an AudioSource with layered volume and timed fades of volume and pitch. The volume sent to
 * the source is the product of a serialized base volume, a caller-set volume and an internal fade
 * volume, so fades never overwrite the levels a caller chose. Only one volume fade and one pitch
 * fade run at a time. Starting a new one stops the previous coroutine, and the new fade starts
 * from whatever value the old one had reached.
 */
using UnityEngine;
using System.Collections;
using System;

[RequireComponent(typeof(AudioSource))]
public class PYAudioPlayer : MonoBehaviour
{
    private AudioSource _source;
    private Coroutine fadeCoroutine;
    private Coroutine pitchCoroutine;

    //High level volume control
    [SerializeField]
    private float _baseVolume = 1;
    private float _volume = 1;

    //Low level volume control for fading
    private float _fadeVolume = 1;

    public AudioSource source
    {
        get
        {
            if (_source == null)
            {
                _source = GetComponent<AudioSource>();
            }

            return _source;
        }
    }

    public float volume
    {
        get
        {
            return _volume;
        }
        set
        {
            _volume = value;
            UpdateVolume();
        }
    }


    public float baseVolume
    {
        get
        {
            return _baseVolume;
        }
        set
        {
            _baseVolume = value;
            UpdateVolume();
        }
    }

    private float fadeVolume
    {
        get
        {
            return _fadeVolume;
        }
        set
        {
            _fadeVolume = value;
            UpdateVolume();
        }
    }

    private void UpdateVolume()
    {
        // For example, base 0.8, volume 0.5 and fade 0.5 give a source volume of 0.2.
        source.volume = fadeVolume * masterVolume;
    }

    private float masterVolume
    {
        get
        {
            return baseVolume * volume;
        }
    }

    public void Set3DPosition(Vector3 position)
    {
        source.minDistance = 0;
        source.maxDistance = 2;
        source.spatialBlend = 1f;
        source.rolloffMode = AudioRolloffMode.Linear;
        transform.position = position;
    }

    private void StopFade()
    {
        if (fadeCoroutine != null)
        {
            StopCoroutine(fadeCoroutine);
        }
    }

    private void StopPitch()
    {
        if (pitchCoroutine != null)
        {
            StopCoroutine(pitchCoroutine);
        }
    }

    private void StartFade(float targetVolume, float fadeTime, Action onFinish)
    {
        // Stopping the earlier fade also drops its onFinish. A Stop whose fade is cut short by
        // Play therefore never calls source.Stop.
        StopFade();
        fadeCoroutine = StartCoroutine(FadeVolumeHelper(targetVolume, fadeTime, onFinish));
    }

    private void StartPitch(float targetPitch, float fadeTime, Action onFinish)
    {
        StopPitch();
        pitchCoroutine = StartCoroutine(PitchHelper(targetPitch, fadeTime, onFinish));
    }

    private IEnumerator FadeVolumeHelper(float targetVolume, float duration, Action onFinish)
    {
        var start = fadeVolume;
        float elapsedTime = 0;

        while (elapsedTime < duration)
        {
            // Clamping makes the last step land exactly on the target. With a zero duration the
            // loop is skipped and the target is set at once, within the StartCoroutine call, since
            // the coroutine runs until its first yield.
            elapsedTime = Mathf.Min(elapsedTime + Time.deltaTime, duration);

            fadeVolume = start + (targetVolume - start) * (elapsedTime / duration);

            yield return null;
        }

        fadeVolume = targetVolume;

        if (onFinish != null)
        {
            onFinish();
        }

        yield return null;
    }

    private IEnumerator PitchHelper(float targetPitch, float duration, Action onFinish)
    {
        var start = source.pitch;
        float elapsedTime = 0;

        while (elapsedTime < duration)
        {
            elapsedTime = Mathf.Min(elapsedTime + Time.deltaTime, duration);

            source.pitch = start + (targetPitch - start) * (elapsedTime / duration);

            yield return null;
        }

        source.pitch = targetPitch;

        if (onFinish != null)
        {
            onFinish();
        }

        yield return null;
    }

    public void Play(float fadeTime = 0)
    {
        // An already playing source is not restarted; only the fade layer is taken back to 1,
        // rising from zero after Reset or Stop.
        if (!source.isPlaying)
        {
            source.Play();
        }

        FadeTo(fadeTime, 1);
    }

    public void PlayLoop(float fadeTime = 0)
    {
        source.loop = true;
        Play(fadeTime);
    }

    public void Stop(float fadeTime = 0)
    {
        if (!source.isPlaying)
        {
            // When the source is not playing, this returns before cancelling any fade already
            // running.
            return;
        }

        // The source stops only once the fade reaches zero. The fade layer then stays at zero, so
        // the next Play fades in from silence.
        StartFade(0, fadeTime, ()=>{
            source.Stop();
        });
    }
    
    public void FadeOut(float fadeTime)
    {
        FadeTo(fadeTime, 0);
    }

    public void FadeIn(float fadeTime)
    {
        Play(fadeTime);
    }

    /// <summary>
    /// fadeVolume sets only the fade layer; the source still gets it multiplied by baseVolume and
    /// volume.
    /// </summary>
    public void FadeTo(float fadeTime, float fadeVolume)
    {
        StartFade(fadeVolume, fadeTime, null);
    }

    public void PitchTo(float dt, float pitch)
    {
        StartPitch(pitch, dt, null);
    }

    public void Reset()
    {
        // Stopping all coroutines cancels both fades without their onFinish callbacks.
        StopAllCoroutines();
        source.time = 0;
        source.pitch = 1;
        fadeVolume = 0;
    }
}
