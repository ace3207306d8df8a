// Stand-in for 2D Toolkit's sprite animator: plain, it draws nothing but keeps the clip's time in the
// frame loop so the game's sequences, which wait on its callbacks, go on. Every clip lasts ClipLength
// seconds (ClipFrames frames at ClipFps); a clip whose name ends with "Idle" loops and never completes.
// A non-looping clip fires AnimationEventTriggered(this, clip, 0) once at half time and
// AnimationCompleted(this, clip) once at its end; where the scene sets EventFrames (the clip's frames that
// carry an event), one event fires as each is reached instead. As in 2D Toolkit, Play keeps the paused state
// (callers do `Play(x); if (Paused) Resume();`) and Play() replays the current clip, else "Default".
using System;
using UnityEngine;

public class tk2dSpriteAnimationClip
{
    public string name;
}

public class tk2dSpriteAnimator : MonoBehaviour
{
    public const int ClipFrames = 15;
    public const float ClipFps = 30f;
    public const float ClipLength = ClipFrames / ClipFps;

    public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> AnimationCompleted;
    public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip, int> AnimationEventTriggered;
    public int[] EventFrames;

    private tk2dSpriteAnimationClip _clip;
    private float _time;
    private bool _playing;
    private bool _paused;
    private bool _eventFired;
    private int _nextEvent;
    private int _plays;

    public bool Paused { get { return _paused; } }

    public void Play()
    {
        Play(_clip != null ? _clip.name : "Default");
    }

    public void Play(string name)
    {
        _clip = new tk2dSpriteAnimationClip { name = name };
        _time = 0f;
        _playing = true;
        _eventFired = false;
        _nextEvent = 0;
        _plays++;
    }

    public void Stop() { _playing = false; }
    public void Pause() { _paused = true; }
    public void Resume() { _paused = false; }

    public void SetFrame(int frame)
    {
        _time = Mathf.Clamp(frame, 0, ClipFrames - 1) / ClipFps;
    }

    public void StopAndResetFrame()
    {
        _playing = false;
        _time = 0f;
    }

    private void Update()
    {
        if (!_playing || _paused || _clip == null)
            return;
        tk2dSpriteAnimationClip clip = _clip;
        _time += Time.deltaTime;
        if (clip.name != null && clip.name.EndsWith("Idle"))
        {
            _time %= ClipLength;
            return;
        }
        int plays = _plays;
        bool byFrames = EventFrames != null && EventFrames.Length > 0;
        while (byFrames && _nextEvent < EventFrames.Length && _time >= EventFrames[_nextEvent] / ClipFps)
        {
            int frame = EventFrames[_nextEvent++];
            if (AnimationEventTriggered != null)
                AnimationEventTriggered(this, clip, frame);
            if (plays != _plays || !_playing)
                return;
        }
        if (!byFrames && !_eventFired && _time >= ClipLength / 2f)
        {
            _eventFired = true;
            if (AnimationEventTriggered != null)
                AnimationEventTriggered(this, clip, 0);
            if (plays != _plays || !_playing)
                return; // the callback started or stopped a clip
        }
        if (_time >= ClipLength)
        {
            _playing = false;
            _time = ClipLength;
            if (AnimationCompleted != null)
                AnimationCompleted(this, clip);
        }
    }
}
