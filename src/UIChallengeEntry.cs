/*
 * List entry for one challenge that fills the title, description, a cleared or not-cleared icon, a
 * progress gauge with count text, and the first reward. When the user's in-progress info for the
 * challenge exists, it drives the cleared state and progress. Otherwise the master data decides,
 * and progress shows as either full or zero. Each nested serializable class owns one part of the
 * display and is set from OnInitialize.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// チャレンジの目標リストのエントリー
/// </summary>
public class UIChallengeEntry : UIEntry<Models.MasterData_Challenge>
{
    [SerializeField]
    private ChallengeStateIcons StateIcons;

    [SerializeField]
    private ChallengeRewardDisplay RewardDisplay;

    [SerializeField]
    private ChallengeCurrentStatusDisplay StatusDisplay;

    public Text ChallengeTitleText;
    public Text ChallengeDescrText;

    /// <summary>
    /// Taken from the in-progress info when there is one, otherwise from the master record.
    /// </summary>
    public bool IsCleared { get; private set; }

    //	Override Functions

    public override void OnInitialize( Models.MasterData_Challenge model )
    {
        var doingChallengeInfo = MonoSingleton<WebModelData>.GetInstance.UserInfos.GetDoingChallengeForID(model.challenge_id);
        if ( doingChallengeInfo == null )
        {
            IsCleared = model.IsCleared;
        }
        else
        {
            IsCleared = doingChallengeInfo.IsCleared;
        }

        if ( ChallengeTitleText != null )
        {
            ChallengeTitleText.text = model.name;
        }
        if ( ChallengeDescrText != null )
        {
            ChallengeDescrText.text = model.description;
        }

        if ( doingChallengeInfo != null )
        {
            StateIcons.SetIcon( doingChallengeInfo.IsCleared );

            StatusDisplay.SetStatus( doingChallengeInfo );
        }
        else
        {
            StateIcons.SetIcon( IsCleared );

            StatusDisplay.SetStatus( model , IsCleared );
        }

        // Only the first reward is displayed, and nothing is shown when no reward prefab is
        // assigned or the reward list is empty.
        if ( RewardDisplay.GenericEntryPrefab != null )
        {
            if ( model.ChallengeRewards.Count > 0 )
            {
                RewardDisplay.SetReward( model.ChallengeRewards[0] );
            }
        }
    }

    //	Nested Class

    [Serializable]
    class ChallengeStateIcons
    {
        public Image Complete;
        public Image InComplete;

        /// <summary>
        /// Complete is shown for true and InComplete for false, so exactly one is visible when both
        /// are assigned.
        /// </summary>
        public void SetIcon( bool complete )
        {
            bool bCompleted = true;

            if ( Complete != null )
            {
                Complete.gameObject.SetActiveSafe( complete == bCompleted );
            }

            if ( InComplete != null )
            {
                InComplete.gameObject.SetActiveSafe( !complete );
            }
        }
    }

    [Serializable]
    class ChallengeRewardDisplay
    {
        public UIGenericEntry GenericEntryPrefab;
        public Transform Holder;
        public Text RewardText;

        private UIGenericEntry GenericEntry;

        /// <summary>
        /// The reward view is created from the prefab on the first call and reused afterwards. The
        /// label is the reward name alone for a count of 1 and "name × count" otherwise; a count of
        /// 3 gives "name × 3".
        /// </summary>
        public void SetReward( Models.MasterData_ChallengeReward challengeReward )
        {
            if ( GenericEntry == null )
            {
                var go = GameObject.Instantiate<GameObject>( GenericEntryPrefab.gameObject );
                go.transform.SetParent( Holder , false );
                go.GetComponent<RectTransform>().Stretch();
                GenericEntry = go.GetComponent<UIGenericEntry>();
            }

            GenericEntry.Initialize( (Models.IRewardInfo)challengeReward );

            if ( RewardText != null )
            {
                var rewardName = Models.RewardInfo.GetRewardName( challengeReward );
                if ( challengeReward.num == 1 )
                {
                    RewardText.text = rewardName;
                }
                else
                {
                    RewardText.text = string.Format( "{0} × {1}" , rewardName , challengeReward.num );
                }
            }
        }
    }

    [Serializable]
    class ChallengeCurrentStatusDisplay
    {
        public UIGauge Gauge;
        public Text CurrentCountText;

        /// <summary>
        /// Fill is currCount / maxCount, so 3 of 10 gives 0.3 and the text "3 / 10". A maxCount of
        /// 0 or less leaves the fill at 0 instead of dividing.
        /// </summary>
        void SetStatus( int currCount , int maxCount )
        {
            float fillAmount = 0f;
            if ( maxCount > 0 )
            {
                fillAmount = (float)currCount / (float)maxCount;
            }

            if ( CurrentCountText != null )
            {
                CurrentCountText.text = string.Format( "{0} / {1}" , currCount , maxCount );
            }

            if ( Gauge != null )
            {
                Gauge.SetValue( fillAmount );
            }
        }

        /// <summary>
        /// Without progress data, a cleared challenge shows count of count and an uncleared one
        /// shows 0 of count.
        /// </summary>
        public void SetStatus( Models.MasterData_Challenge challenge , bool cleared )
        {
            if ( cleared )
            {
                SetStatus( challenge.count , challenge.count );
            }
            else
            {
                SetStatus( 0 , challenge.count );
            }
        }

        /// <summary>
        /// Shows the user's current count against the target count of the challenge the info refers
        /// to.
        /// </summary>
        public void SetStatus( Models.UserChallengeInfo userChallengeInfo )
        {
            int count = 0;
            if ( userChallengeInfo != null )
            {
                count = userChallengeInfo.count;
            }

            SetStatus( count , userChallengeInfo.Challenge.count );
        }
    }
}
