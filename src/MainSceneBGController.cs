/*
 * Drives the main scene's background layers: the quest area background, the chapter banner header,
 * the quest header and the home background, each shown or hidden by playing its tweener forward or
 * in reverse. Awake rewinds every tweener and preloads two texture bundles while holding a
 * WorldManager loading lock. SetBG fades out the shown background, loads the area's texture
 * asynchronously and fades it in, while ClearBG cancels any pending load. The quest header keeps a
 * counter so that overlapping callers hide it only when the last one clears it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class MainSceneBGController : SimpleSingleton<MainSceneBGController>
{
	public RawImage QuestBG;
	public UITweener QuestBGTweener;

	public RawImage ChapterHeader;
	public UITweener ChapterHeaderTweener;

	// Quest Header
	public UIQuestEntry QuestEntry;
	public UITweener QuestHeaderTweener;
	private int questHeaderLock = 0;

	// Home BG
	public UITweener HomeBGTweener;

	public bool IsBGVisible
	{
		get; private set;
	}

	protected override void Awake()
	{
		base.Awake();

		QuestBGTweener.ResetToBeginning();
		ChapterHeaderTweener.ResetToBeginning();
		QuestHeaderTweener.ResetToBeginning();
		HomeBGTweener.ResetToBeginning();


		// Because this coroutine runs on the downloader's object, StopAllCoroutines in SetBG and
		// ClearBG does not stop it, so the loading lock below is still released.
		SimpleSingleton<AssetBundleDownloader>.GetInstance.StartCoroutine(Load_IE());
	}

	private IEnumerator Load_IE()
	{
		// The lock is held until both bundles have loaded, one after the other, and is released at
		// the end of this coroutine.
		MonoSingleton<WorldManager>.GetInstance.AddLoadingLock(this);

		{
			// Load all BG
			var op = AssetLoader.LoadBundleAsync("Textures/ChapterBanners");
			yield return op;
		}
		
		{
			var op = AssetLoader.LoadBundleAsync("Textures/AreaBG");
			yield return op;
		}

		MonoSingleton<WorldManager>.GetInstance.ReleaseLoadingLock(this);
	}

	#region BG Handling

	/// <summary>
	/// Zero means no background is shown; the id is stored only after its texture has loaded.
	/// </summary>
	private int currentBG = 0;

	public void SetBG(Models.MasterData_Area area)
	{
		// Since currentBG changes only once a texture arrives, asking again for the same id while
		// it is still loading restarts the load.
		if (area.bg_id == currentBG)
		{
			return;
		}

		if (area.bg_id <= 0)
		{
			// Set to 0, clear BG automatically.
			ClearBG();
		}
		else
		{
			// Only occurs when setting new BG.
			StopAllCoroutines();
			// Stopping first cancels an unfinished load, so a slower earlier request cannot
			// replace the newer background.
			StartCoroutine(SetBG_IE(area.bg_id));
		}
	}

	public void ClearBG()
	{
		StopAllCoroutines();
		QuestBGTweener.PlayReverse();
		IsBGVisible = false;
		currentBG = 0;
	}

	private IEnumerator SetBG_IE(int bg_id)
	{
		// Hide current BG Scene
		if (IsBGVisible)
		{
			QuestBGTweener.PlayReverse();

			// The texture is swapped only after the fade-out reaches 0, so the old image never
			// visibly changes while it is shown.
			while(QuestBGTweener.tweenFactor > 0.0f)
			{
				yield return null;
			}
		}

		//Load new texture & apply


		string BGPath = string.Format("Textures/AreaBG/ag{0}", bg_id);
		
		// For example, bg_id 12 gives the path "Textures/AreaBG/ag12".
		var operation = AssetLoader.LoadAssetAsync<Texture>(BGPath);
		yield return operation;

		Texture textureBG = operation.GetAsset<Texture>();

		

		if (textureBG != null)
		{
			currentBG = bg_id;

			// Set Image
			QuestBG.texture = textureBG;

			// Show BG
			QuestBGTweener.gameObject.SetActive(true);
			QuestBGTweener.PlayForward();
			IsBGVisible = true;

		}
		else
		{
			// Clearing resets currentBG to 0, so a later request for the same id tries the load
			// again.
			ClearBG();
		}
	}
	#endregion

	#region Chapter Header
	private int currentChapterBanner = 0;

	public void SetChapterHeader(Models.MasterData_Chapter chapter)
	{
		if (chapter == null || chapter.banner_id <= 0)
		{
			// Null banner or set to 0 will cause banner cleared.
			ClearChapterHeader();
			return;
		}

		// The banner is reloaded only when its id changes, but the header is played forward in
		// both cases.
		if (chapter.banner_id != currentChapterBanner)
		{
			currentChapterBanner = chapter.banner_id;

			// Load Chapter Banner
			AssetLoader.LoadToRawImage(ChapterHeader, chapter.Banner);
		}
		ChapterHeaderTweener.PlayForward();
	}

	public void ClearChapterHeader()
	{
		ChapterHeaderTweener.PlayReverse();
	}
	#endregion

	#region Quest Header
	public void SetQuestHeader(Models.MasterData_Quest questModel)
	{
		// Each SetQuestHeader must be matched by a ClearQuestHeader for the header to hide.
		questHeaderLock++;

		QuestEntry.Initialize(questModel);

		QuestHeaderTweener.PlayForward();
	}

	public void ClearQuestHeader()
	{
		questHeaderLock--;

		// Two sets and then one clear leave the count at 1, so the header stays; the second clear
		// hides it, and extra clears hold the count at 0.
		if (questHeaderLock <= 0)
		{
			questHeaderLock = 0;
			QuestHeaderTweener.PlayReverse();
		}
	}
	#endregion

	#region Home BG
	public void SetHomeBGVisible(bool visible)
	{
		if (visible)
		{
			HomeBGTweener.PlayForward();
		}
		else
		{
			HomeBGTweener.PlayReverse();
		}
	}
	#endregion
}
