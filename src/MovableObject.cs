using UnityEngine;

/// <summary>
/// Moves the object at speed units a second between where it stands when it starts and points,
/// in scaled time: once (none), starting again from its place (loop) or back and forth (pingPong).
/// </summary>
public class MovableObject : MonoBehaviour
{
    public float speed;
    public iTween.LoopType loopType;
    public Transform points;

    Vector3 startPosition;
    bool towardPoints = true;
    bool moving;

    void Start()
    {
        startPosition = transform.position;
        moving = true;
    }

    void Update()
    {
        if (!moving)
        {
            return;
        }

        Vector3 target = towardPoints ? points.position : startPosition;
        transform.position = Vector3.MoveTowards(transform.position, target, speed * Time.deltaTime);
        if (transform.position != target)
        {
            return;
        }

        switch (loopType)
        {
            case iTween.LoopType.pingPong:
                towardPoints = !towardPoints;
                break;
            case iTween.LoopType.loop:
                transform.position = startPosition;
                break;
            default:
                moving = false;
                break;
        }
    }

    public void stopMove()
    {
        moving = false;
    }
}
