using UnityEngine;

using UnityEngine.EventSystems;

public class MultipleSlotWheelsTest : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Logs the code reported on failure. It holds no puzzle logic.
    /// </summary>
    public void OnPasswordChangeFail(string code)
    {
        Debug.Log("Fail = " + code);
    }

    public void OnPasswordChangeSuccess(string code)
    {
        Debug.Log("Success = " + code);
    }
}
