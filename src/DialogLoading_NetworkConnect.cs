using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A non-escapable connection dialog whose cancel tap runs an optional callback once and then
/// closes; Close drops the callback so it cannot fire again.
/// </summary>
public class DialogLoading_NetworkConnect : ADialog
{
	public Text NetworkStatus;

	private Action OnTapCancel;

	public override bool IsEscapable
	{
		get
		{
			return false;
		}
	}

	private void Update()
	{
	}

	public void Open(Action onTapCancel)
	{
		base.Open();
		this.OnTapCancel = onTapCancel;
	}

	public override void Close()
	{
		base.Close();
		this.OnTapCancel = null;
	}

	public void OnTap_Cancel()
	{
		if (this.OnTapCancel != null)
		{
			this.OnTapCancel();
		}
		this.Close();
	}
}
