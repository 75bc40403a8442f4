/*
 * Keeps the logo's upward tween off until MoveUp enables it and plays it forward.
 */
using UnityEngine;

public class LoginLogo : MonoBehaviour {

    public TweenPosition positionUp;

    void Awake()
    {
        positionUp.enabled = false;
    }

    public void MoveUp()
    {
        positionUp.enabled = true;
        positionUp.Play(true);
    }
}
