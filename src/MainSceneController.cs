using System.Collections;
using UnityEngine;

public class MainSceneController : ASceneController
{
	public MainSceneSaveCheckController SaveUIController;

	protected override void Awake()
	{
		base.Awake();

		InputManager.AllowMultiTouch(false);

		StartCoroutine(DoProcess_IE());
		// These three coroutines run in parallel; BGM and tips both wait on WorldManager
		// readiness.
		StartCoroutine(StartBGM_IE());
		StartCoroutine(Tips_IE());
    }
    
    private IEnumerator Tips_IE() {
        DialogManager.OpenDialog_Tips();

        while (!MonoSingleton<WorldManager>.GetInstance.IsReady) {
            yield return null;
        }

        DialogManager.CloseDialog_Tips();
    }
    
    //ホーム画面BGM
	private IEnumerator StartBGM_IE()
	{
		while(!MonoSingleton<WorldManager>.GetInstance.IsReady)
		{
			yield return null;
		}

		// Skips restarting when track "2" is already playing, so returning to the menu does not
		// restart the music.
		if (!SoundManager.PlayingBGMNameCheck("2"))
		{
			SoundManager.FadeOutFadeInBGM("2", 0.3f);
		}
	}

	private IEnumerator LoginBonus_IE()
	{
		if (MonoSingleton<WebModelData>.GetInstance.UserInfos.login.HaveToViewLoginBonusWindow)
		{
			while (!MonoSingleton<WorldManager>.GetInstance.IsReady)
			{
				yield return null;
			}

			DialogManager.OpenDialog_LoginBonus();

			// waiting for user to close it.
			while (MonoSingleton<DialogManager>.GetInstance.LoginBonusDialog.IsOpen)
			{
				yield return null;
			}

			MonoSingleton<WebModelData>.GetInstance.UserInfos.login.SetReceivedLoginBonus(true);
		}
	}

	public Coroutine DoLoginBonusCheck()
	{
		return StartCoroutine(LoginBonus_IE());
	}

	private IEnumerator DoProcess_IE()
	{
		// Home loads with the world, so it lies beneath the login bonus, the save prompt and the
		// menus they open (the presents), and beneath the tutorial's menus.
		UIMenuManager.GetInstance.OpenMenu(UIMenuDefinitions.Menu.Home);
		// The login bonus dialog must close before the save prompt opens, so the two dialogs never
		// overlap.
		yield return DoLoginBonusCheck();
		yield return SaveUIController.DoSaveLoadingProcess();
	}
}
