// Stand-in for Go, a tween library: Go.to moves a RectTransform's anchoredPosition over the duration
// with the ease named, one step each frame.
using System.Collections.Generic;
using UnityEngine;

public enum GoEaseType
{
    CircInOut
}

public class GoTweenConfig
{
    internal Vector2 endPosition;
    internal bool isRelative;
    internal GoEaseType easeType;

    public GoTweenConfig anchoredPosition(Vector2 endValue, bool isRelative)
    {
        endPosition = endValue;
        this.isRelative = isRelative;
        return this;
    }

    public GoTweenConfig setEaseType(GoEaseType easeType)
    {
        this.easeType = easeType;
        return this;
    }
}

public class GoTween
{
    internal RectTransform target;
    internal float duration;
    internal float elapsed;
    internal Vector2 start;
    internal Vector2 end;
    internal GoEaseType easeType;

    public bool isComplete
    {
        get { return elapsed >= duration; }
    }

    internal void Step(float deltaTime)
    {
        elapsed = Mathf.Min(duration, elapsed + deltaTime);
        float t = duration > 0f ? elapsed / duration : 1f;
        target.anchoredPosition = Vector2.Lerp(start, end, Ease(t));
    }

    /// <summary>
    /// Always the circular in-out curve, whatever easeType holds, e.g. t = 0.25 gives (1 − √0.75) /
    /// 2 ≈ 0.067.
    /// </summary>
    private float Ease(float t)
    {
        if (t < 0.5f)
        {
            return (1f - Mathf.Sqrt(1f - 4f * t * t)) / 2f;
        }
        float u = 2f - 2f * t;
        return (Mathf.Sqrt(1f - u * u) + 1f) / 2f;
    }
}

public class Go : MonoBehaviour
{
    private static Go runner;
    private readonly List<GoTween> tweens = new List<GoTween>();

    /// <summary>
    /// Tweens only a RectTransform's anchoredPosition in this stub, whereas the Go library's Go.to
    /// takes any target object and tweens the properties its config names.
    /// </summary>
    public static GoTween to(RectTransform target, float duration, GoTweenConfig config)
    {
        if (runner == null)
        {
            GameObject go = new GameObject("Go");
            DontDestroyOnLoad(go);
            runner = go.AddComponent<Go>();
        }
        GoTween tween = new GoTween();
        tween.target = target;
        tween.duration = duration;
        tween.start = target.anchoredPosition;
        tween.end = config.isRelative ? target.anchoredPosition + config.endPosition : config.endPosition;
        tween.easeType = config.easeType;
        runner.tweens.Add(tween);
        return tween;
    }

    void Update()
    {
        foreach (GoTween tween in tweens.ToArray())
        {
            if (tween.target == null)
            {
                tweens.Remove(tween);
                continue;
            }
            tween.Step(Time.deltaTime);
            if (tween.isComplete)
            {
                tweens.Remove(tween);
            }
        }
    }
}
