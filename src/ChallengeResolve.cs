using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Base for every puzzle. Subclasses override IsResolved and call CheckSuccess whenever the player
/// changes something.
/// </summary>
public class ChallengeResolve : MonoBehaviour
{

    public UnityEvent<ChallengeResolve> OnSuccess;
    public UnityEvent<ChallengeResolve> OnFail;

    /// <summary>
    /// Call this method when a new element is triggered by the user
    /// </summary>
    protected virtual void CheckSuccess()
    {
        if (IsResolved())
        {
            OnSuccess.Invoke(this);
        }
        else
        {
            OnFail.Invoke(this);
        }
    }

    /// <summary>
    /// Check if the challenge is resolved
    /// </summary>
    public virtual bool IsResolved()
    {
        // The base has no condition, so a plain ChallengeResolve always counts as solved.
        return true;
    }

}
