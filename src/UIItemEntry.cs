/*
 * Shows one item as an icon chosen from its item type, optionally with an "x" count label and an
 * input-lock overlay. Taps reach subscribers through OnTap.
 */
using System;
using System.Threading;
using Models;
using UnityEngine;
using UnityEngine.UI;

public class UIItemEntry : MonoBehaviour
{
	public Image frameImage;

	public Image iconImage;

	public Text countText;

	public Image inputLockImage;

	private Action<UIItemEntry> onTapHandlers;

	/// <summary>
	/// Subscribers are added and removed through a compare-and-swap retry loop, so concurrent
	/// changes are not lost.
	/// </summary>
	public event Action<UIItemEntry> onTapEvent
	{
		add
		{
			Action<UIItemEntry> action = onTapHandlers;
			Action<UIItemEntry> action2;
			do
			{
				action2 = action;
				action = Interlocked.CompareExchange(ref onTapHandlers, (Action<UIItemEntry>)Delegate.Combine(action2, value), action);
			}
			while (action != action2);
		}
		remove
		{
			Action<UIItemEntry> action = onTapHandlers;
			Action<UIItemEntry> action2;
			do
			{
				action2 = action;
				action = Interlocked.CompareExchange(ref onTapHandlers, (Action<UIItemEntry>)Delegate.Remove(action2, value), action);
			}
			while (action != action2);
		}
	}

	public void Initialize(MasterData_Item item)
	{
		iconImage.sprite = SimpleSingleton<CommonRessourceHolder>.GetInstance.GetIconForItemType(item.Item);
		SetVisibleCountText(false);
	}

	/// <summary>
	/// Sets the icon through the one-argument overload first, because that overload hides the
	/// count; then writes the label, for example "x3" for 3, and shows it.
	/// </summary>
	public void Initialize(MasterData_Item item, int count)
	{
		Initialize(item);
		countText.text = $"x{count}";
		SetVisibleCountText(true);
	}

	private void SetVisibleCountText(bool visible)
	{
		countText.gameObject.SetActive(visible);
	}

	public void SetVisibleInputLockImage(bool visible)
	{
		inputLockImage.gameObject.SetActive(visible);
	}

	/// <summary>
	/// Empties the images and the count text and hides the lock overlay. The count label's
	/// visibility is left as it was.
	/// </summary>
	public void Clear()
	{
		frameImage.sprite = null;
		iconImage.sprite = null;
		countText.text = string.Empty;
		SetVisibleInputLockImage(false);
	}

	public void OnTap()
	{
		if (onTapHandlers != null)
		{
			onTapHandlers(this);
		}
	}
}
