/*
 * Tracks one drag from touch or mouse input in static fields that GameManager reads every frame.
 * isPressing holds from press until release. deltaTouch is the offset from startPosition. isMoving
 * turns on once the offset passes 10 pixels. Touch input takes precedence, and the mouse is read
 * only on frames with no touches.
 */
using UnityEngine;

public class SwipeManager : MonoBehaviour
{
    public static bool isPressing = false;
    public static bool isMoving = false;
    public static Vector2 deltaTouch = Vector2.zero;
    public static Vector2 startPosition = Vector2.zero;

    void Update()
    {
        if (Input.touchCount != 0)
        {
            // Only the first touch is followed; other fingers are ignored.
            if (Input.touches[0].phase == TouchPhase.Began)
            {
                isPressing = true;
                startPosition = Input.touches[0].position;
            }
            else if (Input.touches[0].phase == TouchPhase.Ended || Input.touches[0].phase == TouchPhase.Canceled)
            {
                // Release clears everything on the same frame. GameManager then sees isPressing
                // false and applies any option it selected earlier.
                isMoving = false;
                isPressing = false;
                startPosition = Vector2.zero;
                deltaTouch = Vector2.zero;
            }


            if (isPressing)
            {
                deltaTouch = Input.touches[0].position - startPosition;
                // Once set, isMoving stays true until release, even if the finger comes back
                // within 10 pixels of the start.
                if (deltaTouch.magnitude > 10f)
                {
                    isMoving = true;
                }

            }
        }
        else
        {
            // The !isPressing test keeps a drag that is already under way from restarting its
            // start point.
            if (Input.GetMouseButtonDown(0) && !isPressing)
            {
                isPressing = true;
                startPosition = Input.mousePosition;
            }
            else if (Input.GetMouseButtonUp(0))
            {
                isMoving = false;
                isPressing = false;
                startPosition = Vector2.zero;
                deltaTouch = Vector2.zero;
            }


            if (isPressing)
            {
                // mousePosition is a Vector3, so only its x and y are kept for the Vector2
                // subtraction.
                deltaTouch = new Vector2(Input.mousePosition.x, Input.mousePosition.y)
                    - startPosition;
                if (deltaTouch.magnitude > 10f)
                {
                    isMoving = true;
                }

            }
        }
    }

}
