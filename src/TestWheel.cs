/*
 * Logs how far the mouse moved between physics steps while the left button is held.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TestWheel : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    public Vector3 delta = Vector3.zero;
    Vector3 lastPos = Vector3.zero;

    void FixedUpdate()
    {
        if (Input.GetMouseButtonDown(0))
        {
            lastPos = Input.mousePosition;
        }
        else if (Input.GetMouseButton(0))
        {
            // Moving from (100, 50) to (103, 54) logs a distance of 5.
            delta = Input.mousePosition - lastPos;
            Debug.Log("delta distance : " + delta.magnitude);
            lastPos = Input.mousePosition;
        }
    }
}
