/*
 * Moves an object after a tagged target, either snapping to it or driving a SpringPosition toward
 * an offset point. Init must run first: it caches the spring component, finds the target and seeds
 * the varied vertical offset. ObjectUpdate then runs each frame and periodically re-randomizes the
 * spring strength and offset.
 */
using UnityEngine;

public abstract class FollowingObject : MonoBehaviour
{
    public GameObject target;
    public SpringPosition springPosition;
    public float xVal;
    public float yVal;
    private float yValRand;
    public float zVal;
    public int standardStrength;
    public int strengthVariation;
    public float changeStrengthTime;
    private float remainChangeStrengthTime;

    public bool doSpring;

    public virtual void Init(string targetTagName)
    {
        springPosition = gameObject.GetComponent<SpringPosition>();
        springPosition.worldSpace = true;

        remainChangeStrengthTime = 0f;
        yValRand = yVal;

        target = GameObject.FindWithTag(targetTagName);
    }

    public virtual void ObjectUpdate()
    {
        if (doSpring)
        {
            springPosition.target = target.transform.position -
                                    new Vector3(xVal, yValRand, zVal);

            if (!springPosition.enabled)
            {
                springPosition.enabled = true;
            }

            // Counts up until changeStrengthTime elapses; with strength 10 and variation 2, a new
            // strength is drawn from 8 to 12, and the offset from within 0.05 of yVal.
            if (changeStrengthTime > remainChangeStrengthTime)
            {
                remainChangeStrengthTime += Time.deltaTime;
            }
            else
            {
                springPosition.strength = Random.Range((float)(standardStrength - strengthVariation), (float)(standardStrength + strengthVariation));
                yValRand = Random.Range(yVal - 0.05f, yVal + 0.05f);

                remainChangeStrengthTime = 0f;
            }
        }
        else
        {
            gameObject.transform.position = target.transform.position;
        }
    }
}
