/*
 * Builds a grid of circles for drawing an unlock pattern and checks the drawn set against a
 * password string. Pressing a circle sets unLocking and starts a line that Update stretches toward
 * the pointer. Entering another circle pins that line to it and starts a new one there, while the
 * selected flags and selectedCircles record the path. Releasing removes the loose line and runs
 * the Release coroutine, which compares the selected ids, fires the success or fail event, tints
 * the pattern and clears it. isEnabled is false during that feedback, so all input is ignored
 * until the reset ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Prilalia;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Marks a circle with its grid id and selection state; lines carry one too, holding the id of the
/// circle they start from.
/// </summary>
public class CircleIdentifier : MonoBehaviour
{
    public int id;

    private bool _selected = false;

    public bool selected
    {
        get
        {
            return _selected;
        }
        set
        {
            _selected = value;
        }
    }
}

public class PatternUnlock : MonoBehaviour
{
    /// <summary>
    /// Number of circles; the grid uses round(sqrt(Size)) columns, so 16 gives four columns of
    /// four.
    /// </summary>
    public int Size = 16;
    /// <summary>
    /// Compared with the selected ids joined with no separator, so ids of 10 or more add two
    /// digits.
    /// </summary>
    public string password = "0125";

   

    [Space(10)]
    public GameObject linePrefab;
    public GameObject circlePrefab;
    [Space(10)]
    public GameObject linesContainer;
    public GameObject circlesContainer;

    [Space(10)]
    public UnityEvent OnUnlockSuccess;
    public UnityEvent OnUnlockFail;

    [Space(10)]
    public Color IdleColor = Color.white;
    public Color SuccessColor = Color.green;
    public Color FailColor = Color.red;

    private List<GameObject> lines = new List<GameObject>();
    private GameObject lineOnEdit;
    private RectTransform lineOnEditRcTs;
    private CircleIdentifier circleOnEdit;

    private string currentPassword = "";

    private Dictionary<int, CircleIdentifier> circles = new Dictionary<int, CircleIdentifier>();

    /// <summary>
    /// Ids in the order they were reached, repeats included; only the pass-through check reads it,
    /// and the password check uses the selected flags.
    /// </summary>
    private List<int> selectedCircles = new List<int>();

    private bool unLocking = false;
    private bool isEnabled= true;

    // Start is called before the first frame update
    void Start()
    {
        Init(Size);
    }

    // Update is called once per frame
    void Update()
    {
        if(!isEnabled){
            return;
        }
        if (unLocking)
        {
            Vector3 pos = transform.InverseTransformPoint(Input.mousePosition);
            
            // Height becomes the distance from the start circle to the pointer and the up axis
            // turns toward the pointer, so the line grows from its start point.
            lineOnEditRcTs.sizeDelta = new Vector2(lineOnEditRcTs.sizeDelta.x, Vector3.Distance(pos, circleOnEdit.transform.localPosition));
            lineOnEditRcTs.rotation = Quaternion.FromToRotation(Vector3.up, (pos - circleOnEdit.transform.localPosition).normalized);
            
        }
    }

    public void Init(int size)
    {
        if (circlesContainer != null && linesContainer != null && linePrefab != null && circlePrefab != null)
        {
            ClearGrid();
            UpdateGridSize();
            circles = new Dictionary<int, CircleIdentifier>();
            // The dictionary is already empty here, so this only resets selectedCircles.
            ClearCircles();
            lines = new List<GameObject>();
            for (int i = 0; i < size; i++)
            {
                GameObject circle = Instantiate(circlePrefab, circlesContainer.transform);
                BindEventsOnCircle(circle);
                CircleIdentifier identifier = circle.GetComponent<CircleIdentifier>();
                identifier.id = i;

                circles.Add(i, identifier);
            }
        }
    }

    private void UpdateGridSize()
    {
        GridLayoutGroup grid = circlesContainer.GetComponent<GridLayoutGroup>();
        // Cell size and spacing are equal, so a width of 400 with four columns gives 400 / 8 = 50
        // for both.
        grid.constraintCount = Mathf.RoundToInt(Mathf.Sqrt(Size));
        float cellSize = circlesContainer.transform.GetComponent<RectTransform>().rect.width / (grid.constraintCount * 2);
        grid.cellSize = new Vector2(cellSize, cellSize);
        grid.spacing = new Vector2(cellSize, cellSize);
    }

    private void BindEventsOnCircle(GameObject circle){
        // The circle prefab needs an EventTrigger and a CircleIdentifier; each pointer event is
        // forwarded to the matching handler below.
        EventTrigger trigger = circle.GetComponent<EventTrigger>();
        {
            EventTrigger.Entry entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.PointerEnter;
            entry.callback.AddListener((data) => { OnMouseEnterCircle((PointerEventData)data); });
            trigger.triggers.Add(entry);
        }
        {
            EventTrigger.Entry entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.PointerExit;
            entry.callback.AddListener((data) => { OnMouseExitCircle((PointerEventData)data); });
            trigger.triggers.Add(entry);
        }
        {
            EventTrigger.Entry entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.PointerDown;
            entry.callback.AddListener((data) => { OnMouseDownCircle((PointerEventData)data); });
            trigger.triggers.Add(entry);
        }
        {
            EventTrigger.Entry entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.PointerUp;
            entry.callback.AddListener((data) => { OnMouseUpCircle((PointerEventData)data); });
            trigger.triggers.Add(entry);
        }
    }

    private void ClearGrid()
    {
        int count =circlesContainer.transform.childCount;
        for(int i=0; i< count; i++)
        {
            // Child 0 is taken each time because DestroyImmediate removes it from the hierarchy at
            // once; the count is read before the loop.
            DestroyImmediate(circlesContainer.transform.GetChild(0).gameObject);
        }
    }

    IEnumerator Release()
    {
        isEnabled=false;
        setSchemeScale(1f);
        if (checkPassword())
        {
            OnUnlockSuccess.Invoke();
            setSchemeColor(SuccessColor);
        }
        else
        {
            OnUnlockFail.Invoke();
            setSchemeColor(FailColor);
        }

        // The result colour holds for 0.5 s, then the lines fade over 0.25 s; the 0.3 s wait lets
        // that fade finish before they are destroyed.
        yield return new WaitForSeconds(0.5f);
        setSchemeColor(IdleColor);

       
        foreach (GameObject line in lines)
        {
            line.GetComponent<UnityEngine.UI.Image>().DOFade(0, 0.25f);
        }

        yield return new WaitForSeconds(0.3f);

        foreach (GameObject line in lines)
        {
            Destroy(line);
        }
        
        lines.Clear();
        lineOnEdit = null;
        lineOnEditRcTs = null;
        circleOnEdit = null;
        isEnabled=true;
        ClearCircles();
        BuildPasswordString();
        
    }

    public void OnMouseEnterCircle(PointerEventData data)
    {
        if(!isEnabled){
            return;
        }
        // While drawing, the edited line is pinned to the entered circle. TrySetLineEdit then
        // starts a new line from it unless a line already starts there, in which case the same
        // line stays under edit.
        if (unLocking)
        {
            // pointerEnter must be the object carrying CircleIdentifier, or GetComponent returns
            // null.
            CircleIdentifier idf = data.pointerEnter.transform.GetComponent<CircleIdentifier>();
            lineOnEditRcTs.sizeDelta = new Vector2(
                                            lineOnEditRcTs.sizeDelta.x,
                                            Vector3.Distance(circleOnEdit.transform.localPosition,
                                                            idf.transform.localPosition)
                                        );
            lineOnEditRcTs.rotation = Quaternion.FromToRotation(Vector3.up,
                                                                (idf.transform.localPosition -
                                                                circleOnEdit.transform.localPosition).normalized);
            TrySetLineEdit(idf);
            circles[idf.id].GetComponent<RectTransform>().DOScale(2f, 0.2f).SetEase(Ease.OutCubic);

            AddSelectedCircle(idf);

        }
    }

    private void AddSelectedCircle(CircleIdentifier idf){
        idf.selected = true;
        selectedCircles.Add(idf.id);
        // Every consecutive pair is rescanned on each addition, so pass-through circles are found
        // anywhere along the path.
        for(int i = 0;i<selectedCircles.Count-1;i++){
            CheckMissedCircles(circles[selectedCircles[i]],circles[selectedCircles[i+1]]);
        }
        BuildPasswordString();
    }

    private void CheckMissedCircles(CircleIdentifier previousIdf, CircleIdentifier lastIdf){
        // Ordering by id lets the loop scan only the ids between the two ends.
        var start = previousIdf.id<lastIdf.id?previousIdf:lastIdf;
        var end = previousIdf.id<lastIdf.id?lastIdf:previousIdf;

        var startPos = start.transform.position;
        var endPos = end.transform.position;

        for(int i= start.id+1;i<end.id;i++){
            CircleIdentifier middleIdf = circles[i];
            // A circle whose world position lies within 0.1 of the segment is marked selected, but
            // it is neither scaled nor added to selectedCircles. In a four-column grid, joining 0
            // and 10 scans ids 1 to 9 and picks 5, which sits on that diagonal.
            if(Utils.DistancePointLine(middleIdf.transform.position,startPos,endPos)<0.1){
                middleIdf.selected = true;
            }
        }

    }

    public void OnMouseExitCircle(PointerEventData data)
    {
        if(!isEnabled){
            return;
        }
        CircleIdentifier idf = data.pointerEnter.transform.GetComponent<CircleIdentifier>();
        circles[idf.id].GetComponent<RectTransform>().DOScale(1f, 0.2f).SetEase(Ease.OutCubic);
    }

    public void OnMouseDownCircle(PointerEventData data)
    {
        if(!isEnabled){
            return;
        }
        CircleIdentifier idf = data.pointerEnter.transform.GetComponent<CircleIdentifier>();
        circles[idf.id].GetComponent<RectTransform>().DOScale(2f, 0.2f).SetEase(Ease.OutCubic);
        // Pressing starts drawing from this circle; after a Release the lines list is empty, so a
        // new line is always created here.
        unLocking = true;
        TrySetLineEdit(idf);

        AddSelectedCircle(idf);
        BuildPasswordString();
    }

    public void OnMouseUpCircle(PointerEventData data)
    {
        if(!isEnabled){
            return;
        }
        if (unLocking)
        {
            // PointerUp goes to the circle where the press began, even if the pointer is released
            // elsewhere. The last line is the loose one following the pointer, so it is dropped
            // before the result is judged.
            Destroy(lines[lines.Count-1]);
            lines.RemoveAt(lines.Count-1);
            StartCoroutine(Release());
        }
        unLocking = false;
    }

    private void ClearCircles(){
        selectedCircles = new List<int>();
        foreach(KeyValuePair<int,CircleIdentifier> entry in circles){
            entry.Value.selected=false;
        }
    }

    private void setSchemeColor(Color color)
    {
        foreach(GameObject line in lines){
            line.GetComponent<UnityEngine.UI.Image>().DOColor(color, 0.25f);
        }
        foreach (KeyValuePair<int, CircleIdentifier> entry in circles)
        {
            // Only selected circles take the colour, and that includes pass-through ones.
            if (entry.Value.selected)
            {
                entry.Value.GetComponent<UnityEngine.UI.Image>().DOColor(color, 0.25f);
            }
        }
    }

    private void setSchemeScale(float scale)
    {
        foreach (KeyValuePair<int, CircleIdentifier> entry in circles)
        {
            entry.Value.GetComponent<RectTransform>().DOScale(scale, 0.2f).SetEase(Ease.InOutCubic);
        }
    }

    private GameObject CreateLine(Vector3 pos,int id)
    {
        GameObject line = Instantiate(linePrefab, linesContainer.transform);
        line.transform.localPosition = pos;
        // The added CircleIdentifier records the start circle's id, which TrySetLineEdit searches
        // so that no second line starts from the same circle.
        line.AddComponent<CircleIdentifier>().id=id;
        lines.Add(line);
        return line;
    }

    

    private void TrySetLineEdit(CircleIdentifier circle)
    {
        foreach (GameObject line in lines)
        {
            if (line.GetComponent<CircleIdentifier>().id == circle.id)
            {
                return;
            }
        }
        //needed line
        lineOnEdit = CreateLine(circle.transform.localPosition,circle.id);
        lineOnEditRcTs = lineOnEdit.GetComponent<RectTransform>();
        circleOnEdit = circle;
    }

    private List<int> GetSelectedCirclesIndexes()
    {
        List<int> idx = new List<int>();
        foreach (KeyValuePair<int, CircleIdentifier> entry in circles)
        {
            if (entry.Value.selected)
            {
                // Ids come in the dictionary's enumeration order, not the order they were drawn.
                idx.Add(entry.Value.id);
            }
        }
        return idx;
    }

    private void BuildPasswordString()
    {
        currentPassword = "";
        
        foreach (KeyValuePair<int, CircleIdentifier> entry in circles)
        {
            if (entry.Value.selected)
            {
                // Selected ids enumerated as 0, 1, 2 and 5 give "0125"; ids 1 and 12 give "112".
                currentPassword+=entry.Value.id.ToString();
            }
        }
    }

    private Boolean checkPassword()
    {
        // Drawing order is ignored: the flagged ids must equal the password when joined as
        // enumerated or in reverse, so circles 0, 1, 2 and 5 enumerated that way match "0125" or
        // "5210".
        currentPassword = string.Join("", GetSelectedCirclesIndexes());
        if (password == currentPassword)
        {
            return true;
        }
        else
        {
            Debug.Log("Password mismatch");
            int[] idx = GetSelectedCirclesIndexes().ToArray();
            Array.Reverse(idx);
            currentPassword = string.Join("", idx);
            if (password == currentPassword)
                return true;
        }
        return false;
    }

}
