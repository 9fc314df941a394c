// Replacement for LeanTween: moveY moves an object's y to a value over a time, frame by frame, from
// a ticker object that it makes on first use.
using System;
using System.Collections.Generic;
using UnityEngine;

public class LeanTween : MonoBehaviour
{
    private class Tween
    {
        public Transform target;
        public float from, to, start, time;
    }

    private readonly List<Tween> tweens = new List<Tween>();

    public static void moveY(GameObject gameObject, float to, float time)
    {
        LeanTween ticker = FindObjectOfType<LeanTween>();
        if (ticker == null)
        {
            ticker = new GameObject("~LeanTween").AddComponent<LeanTween>();
        }
        Transform target = gameObject.transform;
        ticker.tweens.Add(new Tween { target = target, from = target.position.y, to = to, start = Time.time, time = time });
    }

    void Update()
    {
        foreach (Tween tween in tweens.ToArray())
        {
            float done = Math.Min(1, (Time.time - tween.start) / tween.time);
            Vector3 p = tween.target.position;
            tween.target.position = new Vector3(p.x, tween.from + (tween.to - tween.from) * done, p.z);
            if (done >= 1)
            {
                tweens.Remove(tween);
            }
        }
    }
}
