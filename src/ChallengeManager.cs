/*
 * Keeps the challenge progress stored in WebModelData in step with server responses by handling
 * every ApiManager result while enabled. Each successful response is scanned for a challenge
 * table. Cleared entries are looked up in master data, marked cleared and shown in a notification
 * dialog, while in-progress entries pass their counts to UserInfos. SetChallengeCompleted flags a
 * challenge as done and removes it from the user's cleared list.
 */
using System.Collections;
using Models;

public class ChallengeManager : MonoSingleton<ChallengeManager> {

    /// <summary>
    /// Subscribes on enable and unsubscribes on disable, so a disabled manager handles no results.
    /// </summary>
    private void OnEnable()
    {
        MonoSingleton<ApiManager>.GetInstance.OnApiResultEvent += OnApiResult;
    }

    private void OnDisable()
    {
        // Unsubscribing is skipped when no ApiManager instance exists.
        if (ASingleton<ApiManager>.HasInstance())
        {
            MonoSingleton<ApiManager>.GetInstance.OnApiResultEvent -= OnApiResult;
        }
    }

    /// <summary>
    /// The first argument is not used, and responses with an error code are skipped.
    /// </summary>
    void OnApiResult(int arg1, ApiConstants.RequestErrors errorCode, Hashtable data)
    {
        if (errorCode == ApiConstants.RequestErrors.None)
        {
            UpdateChallengeFromHashtable(data);
        }
    }

    /// <summary>
    /// A challenge ID that is missing from master data gives null here and is skipped without a
    /// dialog.
    /// </summary>
    void SetChallengeCleared(MasterData_Challenge challenge)
    {
        if (challenge != null)
        {
            MonoSingleton<WebModelData>.GetInstance.UserInfos.SetChallengeCleared(challenge);
            DialogManager.OpenDialog_NotificationChallenge(challenge);
        }
    }

    /// <summary>
    /// Expects data["challenge"] to be a table with optional "clear" and "doing" lists. Cleared
    /// entries are parsed through UserChallengeCleared.LoadData. Doing entries hold challenge_id
    /// and count as longs cast down to int, so {challenge_id: 12, count: 3} calls
    /// UpdateChallenge(12, 3).
    /// </summary>
    public void UpdateChallengeFromHashtable(Hashtable data)
    {
        if (data != null && data.ContainsKey("challenge"))
        {
            Hashtable challenges = data["challenge"] as Hashtable;
            if (challenges.ContainsKey("clear"))
            {
                ArrayList clear = challenges["clear"] as ArrayList;
                for (int i = 0; i < clear.Count; ++i)
                {
                    Hashtable clearedMapId = clear[i] as Hashtable;
                    var userChallengeCleared = new UserChallengeCleared();
                    userChallengeCleared.LoadData(clearedMapId);
                    MasterData_Challenge challenge = MonoSingleton<WebModelData>.GetInstance.MasterData.Challenges.GetChallengeForID(userChallengeCleared.challenge_id);
                    SetChallengeCleared(challenge);
                }
            }
            if (challenges.ContainsKey("doing"))
            {
                ArrayList doing = challenges["doing"] as ArrayList;
                for (int i = 0; i < doing.Count; ++i)
                {
                    Hashtable clearedMapId = doing[i] as Hashtable;
                    int challengeID = (int)(long)clearedMapId["challenge_id"];
                    int number = (int)(long)clearedMapId["count"];
                    MonoSingleton<WebModelData>.GetInstance.UserInfos.UpdateChallenge(challengeID, number);
                }
            }
        }
    }

    /// <summary>
    /// Sets the completed flag on the master-data challenge and removes every entry with that ID
    /// from the user's cleared list.
    /// </summary>
    public void SetChallengeCompleted(int challengeID) {
        MasterData_Challenge c = MonoSingleton<WebModelData>.GetInstance.MasterData.Challenges.GetChallengeForID (challengeID);
        c.IsCompleted = true;

        MonoSingleton<WebModelData>.GetInstance.UserInfos.challenge_list.cleared.RemoveAll (x => x.challenge_id == challengeID);
    }
}
