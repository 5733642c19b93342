/*
 * Post-migration step that requests challenge info and marks each finished challenge that exists
 * in master data as completed in PlayerPrefs. IsSuccess is cleared on launch and set only on
 * success.
 */
using System.Collections;
using UnityEngine;

public class Migration_ChallengeAPIController : APIMonoBehaviour
{
	public bool IsSuccess { get; private set; }

	public Coroutine LaunchAPI()
	{
		IsSuccess = false;
		return DoAPI("challenge/info", null);
    }

    protected override void OnApiSuccess(Hashtable data)
    {
		base.OnApiSuccess(data);
        IsSuccess = true;
        if (data.ContainsKey("finished"))
        {
            ArrayList finishedChallenges = data["finished"] as ArrayList;
            for (int i = 0 ; i < finishedChallenges.Count ; ++i)
            {
                // Each list element is a boxed long, so it is unboxed as long before the cast to
                // int.
                int challengeId = (int)(long)finishedChallenges[i];
                var masterChallenge = MonoSingleton<WebModelData>.GetInstance.MasterData.Challenges.GetChallengeForID(challengeId);
                // Challenge ids unknown to master data are ignored.
                if (masterChallenge != null)
                {
                    PlayerPrefsHelper.SetChallengeCompleted(masterChallenge);
                }
            }
        }
    }
}
