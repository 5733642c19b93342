/*
 * Shows a loading icon that is picked at random by weight and keeps it open while calls are
 * nested. Each Open adds one to LockCount and each Close takes one away, so the dialog opens on
 * the first Open and closes only when the count returns to zero; ForceClose drops every lock at
 * once.
 */
using System;
using UnityEngine;

public class DialogLoadingIconController : ADialog
{
	[Serializable]
	public class LoadingIconProbability
	{
		public GameObject Icon;

		[Range(0f, 1f)]
		public float Ratio = 1f;
	}

	public DialogLoadingIconController.LoadingIconProbability[] LoadingIcons;

	public GameObject CurrentIcon
	{
		get;
		private set;
	}

	public int LockCount
	{
		get;
		private set;
	}

	/// <summary>
	/// Players cannot dismiss the loading icon with escape.
	/// </summary>
	public override bool IsEscapable
	{
		get
		{
			return false;
		}
	}

	protected override void Awake()
	{
		base.Awake();
		// All icons start hidden, so only the one chosen on open is ever visible.
		this.LockCount = 0;
		if (this.LoadingIcons != null)
		{
			for (int i = 0; i < this.LoadingIcons.Length; i++)
			{
				this.LoadingIcons[i].Icon.SetActive(false);
			}
		}
	}

	private GameObject GetRandomLoadingDialog()
	{
		if (this.LoadingIcons != null)
		{
			// Weighted pick: with weights 0.3 and 0.7 and a roll of 0.5, the first fails, the roll
			// drops to 0.2, and the second wins; if the weights add up to less than the roll, the
			// first icon is used.
			float num = UnityEngine.Random.Range(0f, 1f);
			for (int i = 0; i < this.LoadingIcons.Length; i++)
			{
				if (this.LoadingIcons[i].Ratio >= num)
				{
					return this.LoadingIcons[i].Icon;
				}
				num -= this.LoadingIcons[i].Ratio;
			}
			if (this.LoadingIcons.Length > 0)
			{
				return this.LoadingIcons[0].Icon;
			}
		}
		return null;
	}

	public void OpenDialog()
	{
		this.Open();
	}

	public override void Open()
	{
		// Only the first of nested opens shows the dialog and chooses a new icon; later ones just
		// add a lock.
		if (this.LockCount == 0)
		{
			base.Open();
			if (this.CurrentIcon != null)
			{
				this.CurrentIcon.SetActive(false);
			}
			this.CurrentIcon = this.GetRandomLoadingDialog();
			if (this.CurrentIcon != null)
			{
				this.CurrentIcon.SetActive(true);
			}
		}
		this.LockCount++;
	}

	public override void Close()
	{
		// The count never drops below zero, so an extra Close does no harm.
		this.LockCount = Mathf.Max(0, this.LockCount - 1);
		if (this.LockCount <= 0)
		{
			if (this.CurrentIcon != null)
			{
				this.CurrentIcon.SetActive(false);
			}
			base.Close();
		}
	}

	public void ForceClose()
	{
		this.LockCount = 0;
		this.Close();
	}
}
