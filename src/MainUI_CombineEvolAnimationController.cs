using Models;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The CombineEvolAnimation menu: shows a combine's or an evolution's result over the menu that
/// asked for it and closes itself on tap, or once AutoCloseSeconds have passed.
/// </summary>
public class MainUI_CombineEvolAnimationController : AUIMenuEventListener
{
	public enum AnimationModes
	{
		Combine,
		Evolution,
	}

	public Text TitleText;
	public Text ResultText;
	public RawImage BeforeImage;
	public RawImage AfterImage;
	public GameObject MaxLuckContainer;

	/// <summary>
	/// How long the result stays before the menu closes by itself.
	/// </summary>
	public float AutoCloseSeconds = 2f;

	public static AnimationModes Mode { get; private set; }
	public static MainUI_CombineController.CombineSuccessTypes SuccessType { get; private set; }
	public static IUserObject BaseObject { get; private set; }
	public static IUserObject ResultObject { get; private set; }
	public static bool GotMaxLuck { get; private set; }

	private float openedTime;

	public static Coroutine OpenCombine(MainUI_CombineController.CombineSuccessTypes successType, IUserObject baseObject, bool gotMaxLuck)
	{
		Mode = AnimationModes.Combine;
		SuccessType = successType;
		BaseObject = baseObject;
		// The combined object is the one UserInfos holds since the reply (the base given is the one before).
		ResultObject = baseObject.ObjectType == ApiConstants.ObjectTypes.Card ? (IUserObject)WebModelData.GetInstance.UserInfos.GetUserCardForID(baseObject.id) : WebModelData.GetInstance.UserInfos.GetUserGadgetForID(baseObject.id);
		GotMaxLuck = gotMaxLuck;
		return UIMenuManager.GetInstance.OpenMenu(UIMenuDefinitions.Menu.CombineEvolAnimation);
	}

	public static Coroutine OpenEvolution(IUserObject baseObject, IUserObject resultObject)
	{
		Mode = AnimationModes.Evolution;
		SuccessType = MainUI_CombineController.CombineSuccessTypes.Normal;
		BaseObject = baseObject;
		ResultObject = resultObject;
		GotMaxLuck = false;
		return UIMenuManager.GetInstance.OpenMenu(UIMenuDefinitions.Menu.CombineEvolAnimation);
	}

	public override void OnMenuActivate()
	{
		base.OnMenuActivate();
		openedTime = Time.time;

		if (TitleText != null)
		{
			TitleText.text = Mode == AnimationModes.Combine ? Localization.Get("CombineAnimation_Title_" + SuccessType) : Localization.Get("EvolutionAnimation_Title");
		}
		if (ResultText != null && ResultObject != null)
		{
			ResultText.text = string.Format("Lv {0}", ResultObject.level);
		}
		if (MaxLuckContainer != null)
		{
			MaxLuckContainer.SetActive(GotMaxLuck);
		}
		loadImage(BeforeImage, BaseObject);
		loadImage(AfterImage, ResultObject);
		StartCoroutine(AutoClose_IE());
	}

	private void loadImage(RawImage image, IUserObject model)
	{
		if (image == null || model == null)
		{
			return;
		}
		if (model is UserCard && (model as UserCard).Card != null)
		{
			AssetLoader.LoadToRawImage(image, (model as UserCard).Card.BustPath);
		}
		else if (model is UserGadget && (model as UserGadget).Gadget != null)
		{
			AssetLoader.LoadToRawImage(image, (model as UserGadget).Gadget.BustPath);
		}
	}

	private IEnumerator AutoClose_IE()
	{
		float opened = openedTime;
		while (Time.time - opened < AutoCloseSeconds)
		{
			yield return null;
		}
		// A tap may have closed it already, and a later opening has its own wait.
		if (opened == openedTime && UIMenuManager.GetInstance.IsMenuOpen(UIMenuDefinitions.Menu.CombineEvolAnimation))
		{
			OnTap_Close();
		}
	}

	public void OnTap_Close()
	{
		if (UIMenuManager.GetInstance.IsMenuOpen(UIMenuDefinitions.Menu.CombineEvolAnimation))
		{
			UIMenuManager.GetInstance.CloseMenu(UIMenuDefinitions.Menu.CombineEvolAnimation);
		}
	}
}
