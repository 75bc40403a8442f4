// Stand-in for NGUI 2.6's SpringPanel and SpringPosition: on each frame they move a transform
// towards a target with an exponential ease (strength per second), snap when close and then
// disable themselves and call onFinished.
using UnityEngine;

public class SpringPanel : MonoBehaviour
{
    public delegate void OnFinished();

    public Vector3 target = Vector3.zero;
    public float strength = 10f;
    public OnFinished onFinished;

    void Update()
    {
        Vector3 before = transform.localPosition;
        // This stub eases by Time.deltaTime, which follows Time.timeScale, so a paused game also
        // stops the spring; NGUI's SpringPanel measures real time and keeps moving while the game
        // is paused.
        Vector3 after = Vector3.Lerp(before, target, 1f - Mathf.Exp(-strength * Time.deltaTime));
        bool arrived = (after - target).magnitude < 0.01f;
        if (arrived)
            after = target;

        // The panel moves but its clip area stays where it was on screen.
        transform.localPosition = after;
        UIPanel panel = GetComponent<UIPanel>();
        if (panel != null)
        {
            Vector4 clip = panel.clipRange;
            clip.x -= after.x - before.x;
            clip.y -= after.y - before.y;
            panel.clipRange = clip;
        }

        if (arrived)
        {
            enabled = false;
            if (onFinished != null)
                onFinished();
        }
    }

    public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPanel sp = go.GetComponent<SpringPanel>();
        if (sp == null)
            sp = go.AddComponent<SpringPanel>();
        sp.target = pos;
        sp.strength = strength;
        sp.onFinished = null;
        sp.enabled = true;
        return sp;
    }
}

public class SpringPosition : MonoBehaviour
{
    public delegate void OnFinished(SpringPosition spring);

    public Vector3 target = Vector3.zero;
    public float strength = 10f;
    public bool worldSpace = false;
    public OnFinished onFinished;

    void Update()
    {
        Vector3 current = worldSpace ? transform.position : transform.localPosition;
        // Like SpringPanel, this stub eases by the scaled Time.deltaTime and stalls at a time
        // scale of 0; NGUI's SpringPosition measures real time and keeps moving.
        Vector3 next = Vector3.Lerp(current, target, 1f - Mathf.Exp(-strength * Time.deltaTime));
        bool arrived = (next - target).magnitude < 0.001f;
        if (arrived)
            next = target;

        if (worldSpace)
            transform.position = next;
        else
            transform.localPosition = next;

        if (arrived)
        {
            enabled = false;
            if (onFinished != null)
                onFinished(this);
        }
    }

    public static SpringPosition Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPosition sp = go.GetComponent<SpringPosition>();
        if (sp == null)
            sp = go.AddComponent<SpringPosition>();
        sp.target = pos;
        sp.strength = strength;
        sp.onFinished = null;
        sp.enabled = true;
        return sp;
    }
}
