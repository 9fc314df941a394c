// Replacement for NGUI HUD Text's HUDText: shows each added value with its colour until its stay
// time runs out; shown holds what is on screen.
using System.Collections.Generic;
using UnityEngine;

public class HUDText : MonoBehaviour
{
    public class Entry
    {
        public object value;
        public Color color;
        public float until;
    }

    public readonly List<Entry> shown = new List<Entry>();

    public void Add(object obj, Color c, float stayDuration)
    {
        shown.Add(new Entry { value = obj, color = c, until = Time.time + stayDuration });
    }

    void Update()
    {
        shown.RemoveAll(e => e.until <= Time.time);
    }
}
