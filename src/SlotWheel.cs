/*
 * Turns a 3D wheel about its local x axis as the mouse drags over its collider and reports its
 * current slot. A press starts a loop that turns the wheel by the change in pointer angle each
 * fixed update and a loop that tracks the current step with a click sound; release lets the turn
 * slow down and then eases the wheel to the nearest slot centre. The dragging and moving flags end
 * these loops, and OnChange is raised as each snap starts. Init sets the slot angle and puts
 * SurfaceMap on the second material.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class SlotWheel : MonoBehaviour
{

    /// <summary>
    /// Slots in a full turn; it must be at least 1, since 360 is divided by it.
    /// </summary>
    [SerializeField]
    private int SlotCount = 1;

    [SerializeField]
    private Texture2D SurfaceMap;

    [SerializeField]
    private float SpeedDecrease = 5f;

    /// <summary>
    /// Scales the pointer's angle change into wheel rotation.
    /// </summary>
    [SerializeField]
    private float SpeedMultiplier = 10f;

    private float deltaRotation;

    /// <summary>
    /// Largest turn in degrees per fixed update, after scaling.
    /// </summary>
    private float deltaLimit = 20f;
    private float previousRotation;
    private float currentRotation;
    private bool dragging = false;
    private bool moving = false;
    private Vector3 WorldMousePos;
    private Vector3 mousePos;
    private float StepRotation;
    private int CurrentStep;

    public UnityEngine.Events.UnityAction<SlotWheel> OnChange;

    private AudioSource audioSource;

    void Start()
    {
        Init();
        audioSource = GetComponent<AudioSource>();
        StartCoroutine(StickAnimation());
    }

    private void Update()
    {
    }


    private void OnValidate()
    {
        Init();
    }

    public void Init()
    {
        // Float division, so the slots add up to a full turn: 360 / 7 gives 51.43.
        StepRotation = 360f / SlotCount;
        SetSurfaceMap();
    }

    private void SetSurfaceMap()
    {
        // Reads material slot 1, so the renderer needs at least two materials; setting a shared
        // material's texture changes it for every object that uses that material.
        if (GetComponent<MeshRenderer>().sharedMaterials[1])
        {
            GetComponent<MeshRenderer>().sharedMaterials[1].SetTexture("_MainTex", SurfaceMap);
        }
    }

    /// <summary>
    /// Unity sends OnMouseDown and OnMouseUp only for presses on this object's collider.
    /// </summary>
    private void OnMouseDown()
    {
        StepRotation = 360f / SlotCount;
        UpdateValues();
        deltaRotation = 0;
        
        // Pointer angle at the press; each follow tick turns the wheel by the change from the
        // previous angle.
        previousRotation = GetRotationAngle();

        // Only one UpdateStep runs at a time; StickAnimation clears moving again.
        if (!moving)
        {
            moving = true;
            StartCoroutine(UpdateStep());
        }

        dragging = true;
        StartCoroutine(UpdateAnimation());
    }

    private void OnMouseUp()
    {
        // Ends the follow loop; FinishAnimation and StickAnimation stop early if a new drag
        // starts.
        dragging = false;
        StartCoroutine(FinishAnimation());
    }

    public int GetStep()
    {
        return CurrentStep;
    }

    IEnumerator UpdateStep()
    {
        while (moving)
        {
            int newStep = GetCurrentStep();
            newStep = newStep < 0 ? 0 : newStep;
            if(newStep != CurrentStep)
            {
                // Plays once per step change, so the object needs an AudioSource.
                audioSource.Play();
                CurrentStep = newStep;
            }

            yield return null;
        }
    }

    IEnumerator UpdateAnimation()
    {
        while (dragging)
        {
            UpdateValues();

            currentRotation = GetRotationAngle();
            // DeltaAngle(current, previous) is the shortest signed step from current to previous,
            // within ±180; 2 degrees times 10 gives 20, the limit, and 3 degrees is cut down to 20
            // as well.
            deltaRotation = SpeedMultiplier * Mathf.DeltaAngle(currentRotation, previousRotation);
            
            if(Mathf.Abs(deltaRotation) > deltaLimit)
            {
                deltaRotation = deltaLimit * Mathf.Sign(deltaRotation);
            }

            previousRotation = currentRotation;

            // Rotate works in local space by default, so the wheel turns about its own negative x
            // axis.
            transform.Rotate(Vector3.left, deltaRotation);
            yield return new WaitForFixedUpdate();
        }
    }


    IEnumerator FinishAnimation()
    {
        if (deltaRotation != 0)
        {
            while (deltaRotation != 0 && !dragging)
            {
                // Factor 5 at 0.02 s takes a turn of 10 to 9; below 0.2 the snap starts and the
                // loop ends.
                deltaRotation = Mathf.Lerp(deltaRotation, 0, SpeedDecrease * Time.deltaTime);
                if (Mathf.Abs(deltaRotation) < 0.2f)
                {
                    deltaRotation = 0;
                    StartCoroutine(StickAnimation());
                }
                else
                {
                    transform.Rotate((Vector3.left * Time.deltaTime), deltaRotation);
                }
                yield return null;
            }
        }
        else
        {
            StartCoroutine(StickAnimation());
        }
        
    }

    IEnumerator StickAnimation()
    {
        // Nearest slot centre: with 8 slots the step is 45, and x = 50 gives round(0.61) = 1, so
        // 45 + 22.5 = 67.5.
        float targetRotation = ClampRotation(transform.eulerAngles.x);
        Vector3 transformRotation = transform.eulerAngles;
        float currentRotation = transform.eulerAngles.x;
        // Clearing moving ends UpdateStep, so OnChange sees the step that loop last set.
        moving = false;
        OnChange?.Invoke(this);

        while (Mathf.Abs(targetRotation - currentRotation) > 0.01f && !dragging)
        {
            currentRotation = Mathf.Lerp(currentRotation, targetRotation, 5 * Time.deltaTime);
            // Only x is eased; y and z keep the values read when the snap began.
            transform.rotation = Quaternion.Euler(currentRotation, transformRotation.y, transformRotation.z);

            yield return null;
        }
    }



    void UpdateValues()
    {
        mousePos.x = 0;

        // Screen y is offset by the camera's pixel height before conversion, with x fixed at 0 and
        // z at the near plane.
        mousePos.y = Camera.main.pixelHeight + Input.mousePosition.y;

        mousePos.z = Camera.main.nearClipPlane;

        WorldMousePos = Camera.main.ScreenToWorldPoint(mousePos);

        // Only the pointer's world y is kept: x becomes 0 and z half the collider's depth.
        WorldMousePos.z = GetComponent<Collider>().bounds.size.z * 0.5f;
        WorldMousePos.x = 0;
    }

    private float ClampRotation(float rotation)
    {
        return Mathf.Round((rotation - StepRotation * 0.5f) / StepRotation) * StepRotation + StepRotation * 0.5f;
    }

    private int  GetCurrentStep()
    {
        // For a turn of θ purely about x the quaternion is (sin θ/2, 0, 0, cos θ/2), so twice
        // Atan2 of x and w gives θ in degrees, between -360 and 360; negatives are wrapped into 0
        // to 360.
        float rotation = (Mathf.Atan2(transform.localRotation.x, transform.localRotation.w) * Mathf.Rad2Deg * 2.0f);
        if(rotation < 0)
        {
            rotation = 360 + rotation;
        }
        // Rounds to the nearest slot by the same half-step rule: with a step of 45, a rotation of
        // 100 gives round(1.72) = 2.
        return Mathf.FloorToInt(Mathf.Round((rotation - StepRotation * 0.5f) / StepRotation) * StepRotation / StepRotation);
    }

    public float Clamp0360(float eulerAngles)
    {
        float rotation = Mathf.Atan2(transform.forward.z, transform.forward.x) * Mathf.Rad2Deg;
        return rotation;
    }

    private float GetRotationAngle()
    {

        Vector3 rotationAxis = WorldMousePos - transform.position;
        
        Vector3 zeroRotation = new Vector3(1, 0, 0);
        // Vector3.Angle gives 0 to 180 degrees between world forward and WorldMousePos taken as a
        // direction.
        float angle = Vector3.Angle(Vector3.forward, WorldMousePos);

        // The cross product with (1, 0, 0) has z equal to minus rotationAxis.y, so when the
        // pointer point is below the wheel's position the angle is mirrored: 40 becomes 320.
        if (Vector3.Cross(rotationAxis, zeroRotation).z > 0)
        {
            angle = 360 - angle;
        }

        return angle;
    }
}
