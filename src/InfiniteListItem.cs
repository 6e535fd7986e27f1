/*
 * Lets the user drag a vertical UI strip up and down and reports which slot it rests on. A press
 * starts coroutines that move the strip with the pointer each fixed update, track the current step
 * with a click sound, and reposition two texture children to cover the strip's current offset;
 * release lets the movement slow down and then snaps the strip to the nearest slot centre. The
 * dragging and moving flags tie these coroutines together: clearing dragging ends the follow loop,
 * and clearing moving, done when a snap starts, ends step tracking and texture placement. OnChange
 * is raised each time a snap starts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class InfiniteListItem : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{

    /// <summary>
    /// Slots in one texture height; it must be at least 1, since the height is divided by it.
    /// </summary>
    [SerializeField]
    private int SlotCount = 1;
    [SerializeField]
    private Texture2D SurfaceMap;

    [SerializeField]
    private float SpeedDecrease = 5f;
    [SerializeField]
    private GameObject TexturePrefab;

    private float deltaTranslation;

    /// <summary>
    /// Largest move in pixels allowed per fixed update while dragging; bigger pointer jumps are cut
    /// to this size with their sign kept.
    /// </summary>
    private float deltaLimit = 1000;
    private float previousTranslation;
    private float currentTranslation;
    private bool dragging = false;
    private bool moving = false;
    private Vector3 WorldMousePos;
    private Vector3 mousePos;
    private float TextureHeight;
    private float StepTranslation;
    private int CurrentStep;
    private float InitialPosition;
    private int ChildInstanceCount = 1;
    private List<Transform> children = new List<Transform>();

    public UnityEngine.Events.UnityAction<InfiniteListItem> OnChange;

    private AudioSource audioSource;

    void Start()
    {
        Init();

        // The first existing child and one copy of TexturePrefab are the two textures
        // UpdateChildInstances places, in this order, so the object needs a child before Start.
        children.Add(transform.GetChild(0));
        GameObject texture = Instantiate(TexturePrefab, transform);
        
        children.Add(texture.transform);

        audioSource = GetComponent<AudioSource>();
        // Snaps to the nearest slot at startup, which also raises OnChange once.
        StartCoroutine(StickAnimation());
    }

    private void Update()
    {
    }


    /// <summary>
    /// Runs in the editor when inspector values change, so the step size and texture are refreshed
    /// there too.
    /// </summary>
    private void OnValidate()
    {
        Init();
    }

    public void Init()
    {
        TextureHeight = GetComponent<RectTransform>().rect.height;
        // Height of one slot: a 500-unit rect with 10 slots gives 50.
        StepTranslation = TextureHeight / SlotCount;
        SetSurfaceMap();
    }

    private void SetSurfaceMap()
    {
        if (SurfaceMap)
        {
            GetComponentInChildren<RawImage>().texture = SurfaceMap;
        }
    }

    

    public void OnPointerDown(PointerEventData eventData)
    {
        // Recomputed on each press from the rect's current height.
        StepTranslation = GetComponent<RectTransform>().rect.height / SlotCount;
        UpdateValues();

        deltaTranslation = 0;

        // Starting pointer height in screen pixels; UpdateAnimation measures each move from here.
        previousTranslation = Input.mousePosition.y;

        // Only one UpdateStep runs at a time; moving is cleared again when StickAnimation starts.
        if (!moving)
        {
            moving = true;
            StartCoroutine(UpdateStep());
        }

        dragging = true;
        // A new follow loop and a new texture placement loop start on every press.
        StartCoroutine(UpdateAnimation());
       
        StartCoroutine(UpdateChildInstances());
        
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // Ends the UpdateAnimation loop and lets FinishAnimation and StickAnimation run, since
        // both stop while dragging is true.
        dragging = false;
        StartCoroutine(FinishAnimation());
    }

    public int Step => CurrentStep;

    IEnumerator UpdateStep()
    {
        while (moving)
        {
            int newStep = GetCurrentStep();
            // Negative steps are held at 0.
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

            currentTranslation = Input.mousePosition.y;
            // Pointer movement since the last tick, applied one to one as translation: going from
            // 300 to 320 pixels moves the strip up 20.
            deltaTranslation = -(previousTranslation - currentTranslation);

            if (Mathf.Abs(deltaTranslation) > deltaLimit)
            {
                deltaTranslation = deltaLimit * Mathf.Sign(deltaTranslation);
            }

            previousTranslation = currentTranslation;

            transform.Translate(Vector3.up * deltaTranslation);
            // Samples and moves at the fixed update rate rather than once per rendered frame.
            yield return new WaitForFixedUpdate();
        }
    }


    IEnumerator FinishAnimation()
    {
        if (deltaTranslation != 0)
        {
            while (deltaTranslation != 0 && !dragging)
            {
                // Each frame removes a share equal to SpeedDecrease times the frame time: with 5
                // and 0.02 s, a move of 10 becomes 9.
                deltaTranslation = Mathf.Lerp(deltaTranslation, 0, SpeedDecrease * Time.deltaTime);
                // Below 0.2 the glide stops and the snap begins; setting the delta to 0 also ends
                // this loop, so StickAnimation starts once.
                if (Mathf.Abs(deltaTranslation) < 0.2f)
                {
                    deltaTranslation = 0;
                    StartCoroutine(StickAnimation());
                }
                else
                {
                    transform.Translate(Vector3.up * deltaTranslation);
                }
                yield return null;
            }
        }
        else
        {
            // A release without movement snaps right away.
            StartCoroutine(StickAnimation());
        }
        
    }

    IEnumerator StickAnimation()
    {
        // The target is the nearest slot centre: with a step of 50, y = 80 gives round(1.1) = 1,
        // so 1 * 50 + 25 = 75.
        float targetTranslation = ClampTranslation(transform.localPosition.y);
        float currentTranslation = transform.localPosition.y;

        // Clearing moving here ends UpdateStep and UpdateChildInstances, so OnChange reports the
        // step those loops last set, before the snap has finished.
        moving = false;
        OnChange?.Invoke(this);

        while (Mathf.Abs(targetTranslation - currentTranslation) > 0.01f && !dragging)
        {
           
            // Closes 5 times the frame time of the remaining gap each frame, stopping within 0.01
            // or as soon as a new drag begins.
            currentTranslation = Mathf.Lerp(currentTranslation, targetTranslation, 5 * Time.deltaTime);
            transform.localPosition = new Vector3(transform.localPosition.x, currentTranslation, transform.localPosition.z);

            yield return null;
        }
    }



    void UpdateValues()
    {
        mousePos.x = 0;

        mousePos.y = Camera.main.pixelHeight + Input.mousePosition.y;

        mousePos.z = Camera.main.nearClipPlane;

        WorldMousePos = Camera.main.ScreenToWorldPoint(mousePos);
    }

    private float ClampTranslation(float translation)
    {
        return Mathf.Round((translation - StepTranslation * 0.5f) / StepTranslation) * StepTranslation + StepTranslation * 0.5f;
    }

    private int  GetCurrentStep()
    {
        int step = 0;

        // Shifts the position by half a texture, wraps it into one texture height, snaps it and
        // divides by the step. With height 500 and step 50, y = 80 gives 330, snapped to 325, step
        // 6; C# % keeps the sign, so y = -380 gives -130, snapped to -125, floor(-2.5) = -3, which
        // 10 slots turn into 7.
        step = Mathf.FloorToInt(ClampTranslation((GetPosition() + TextureHeight * 0.5f) % TextureHeight) / StepTranslation);
        if(step < 0)
        {
            step = SlotCount + step;
        }

        return step;
    }

    IEnumerator UpdateChildInstances()
    {
        while (moving)
        {
            float currentLocalTranslation = GetPosition();
            // Mathf.Sign gives 1 for zero, so an unmoved strip counts as positive.
            int sign = Mathf.FloorToInt(Mathf.Sign(currentLocalTranslation));

            // Counts the whole texture heights moved, adds one in the direction of travel and
            // takes off the two children. With height 500, y = 1200 gives ceil(2.4) + 1 - 2 = 2,
            // placing the children at -1000 and -1500; y = -700 gives |-1 - 1 - 1| - 2 = 1,
            // placing them at 500 and 1000.
            int currentInstanceCount = Mathf.CeilToInt(currentLocalTranslation / TextureHeight);

            currentInstanceCount += sign;
            if (currentInstanceCount < 0) currentInstanceCount--;

            currentInstanceCount = Mathf.Abs(currentInstanceCount) - children.Count;

            int counter = 0;

            foreach (Transform child in children)
            {
                // Each child sits one texture height further along than the one before, on the
                // side opposite the strip's offset, in the strip's own anchored units.
                float textureY = (currentInstanceCount + counter) * TextureHeight * -sign;
                child.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, textureY);
                counter++;
            }
          
            yield return null;
        }

    }

    /// <summary>
    /// Local y offset of the strip, the value that all step and texture placement maths reads.
    /// </summary>
    private float GetPosition()
    {
        return transform.localPosition.y;
    }



}
