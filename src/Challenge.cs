/*
 * Asks the linked resolver whether the challenge is solved and tells the screen to show success or
 * failure.
 */
using UnityEngine;

public class Challenge : MonoBehaviour
{

    [SerializeField]
    private ChallengeResolve resolver;

    [SerializeField]
    private ChallengeScreen UiScreen;

    public void ValidateChallenge()
    {
        if (resolver.IsResolved())
        {
            UiScreen.OnChallengeResolved();
        }
        else
        {
            UiScreen.OnChallengeFail();
        }
    }

}
