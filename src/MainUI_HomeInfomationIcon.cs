/*
 * Refreshes three home-screen indicators in one pass. The present badge shows the user's present
 * total, and the mission badge shows the number of cleared challenges in master data. The news
 * icon shows when a value fetched from the news URL is newer than the stored last-open time.
 * Because that fetch runs in a coroutine, the news icon may change some frames after RefreshIcon
 * returns. m_NewsNotificationAnimation tracks whether the icon is showing, so EndIcon hides it
 * only then.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Models;

public class MainUI_HomeInfomationIcon : MonoBehaviour
{
	public IconCoundBadge _present_badge;
	public IconCoundBadge _mission_badge;
	public Image _news_icon;
	public Animator _news_icon_anim;
	bool m_NewsNotificationAnimation;

	public void RefreshIcon()
	{
		CheckPresent();
		CheckNews();
		CheckChallenge();
	}


	public void EndIcon()
	{
		if(m_NewsNotificationAnimation)
		{
			HideNewMessage();
		}
	}

	void CheckPresent()
	{
		int count = MonoSingleton<WebModelData>.GetInstance.UserInfos.present.total;
		if( count > 0 )
		{
			if(_present_badge != null)	_present_badge.ShowCountBsadge( count );
		}else{
			_present_badge.ShowEnable(false);
		}
	}
	
	void CheckNews()
	{
		long lastopen = PlayerPrefsHelper.GetLastOpenNewsDate();
		// Zero or less means no stored open time, so the icon shows at once with no request.
		if(lastopen <= 0)
		{
			ShowNewMessage();
			return;
		}
		StartCoroutine(CheckNewsLastOpenData());
	}

	IEnumerator CheckNewsLastOpenData()
	{
		var www = new WWW(GameConfig.URLs.URL_NEWS_LIST);
		yield return www;
		if(string.IsNullOrEmpty(www.error)
		&& www.text != null 
		&& www.text != string.Empty)
		{
			long lastopen = PlayerPrefsHelper.GetLastOpenNewsDate();
			long load_time =  0;
			// The response is read as a single number; text that fails to parse, or a time no
			// newer than the stored one, ends up hiding the icon.
			if(long.TryParse(www.text,out load_time))
			{
				if(load_time > lastopen)
				{
					ShowNewMessage(); // 読み込みが終わってからだと間に合わない
					yield break;
				}
			}
		}
		
		HideNewMessage();
	}
	
	void ShowNewMessage()
	{
		m_NewsNotificationAnimation = true;
		_news_icon.gameObject.SetActive(true);
		_news_icon.enabled = true;
		_news_icon_anim.SetTrigger("Move");
	}

	void HideNewMessage()
	{
		m_NewsNotificationAnimation = false;
		_news_icon.enabled = false;

		if(_news_icon_anim.gameObject.activeInHierarchy == true)
		{
			_news_icon_anim.SetTrigger("Wait");
		}
	}

	void CheckChallenge()
	{
		List<MasterData_Challenge> ChallengeData = MonoSingleton<WebModelData>.GetInstance.MasterData.Challenges.Challenges;
		int nCount = 0;
		for( int i=0; i<ChallengeData.Count; i++ )
		{
			if( ChallengeData[i].IsCleared )
			{
				nCount++;
			}
		}

		if( nCount > 0 )
		{
			if(_mission_badge != null)	_mission_badge.ShowCountBsadge( nCount );
		}else{
			_mission_badge.ShowEnable(false);
		}
	}
}
