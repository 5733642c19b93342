using System.Collections;
using UnityEngine;

/// <summary>
/// Base of the controllers that read a JSON file from the web: DoProcess gets the file, then
/// OnSuccess receives it as a Hashtable (null when it cannot be decoded) or OnError the error.
/// </summary>
public abstract class JSONMonoBehaviour : MonoBehaviour
{
	protected Coroutine DoProcess(string url, bool useLoading)
	{
		return StartCoroutine(DoProcess_IE(url, useLoading));
	}

	private IEnumerator DoProcess_IE(string url, bool useLoading)
	{
		if (useLoading)
			DialogManager.OpenDialog_LoadingIcon();

		WWW request = new WWW(url);
		yield return request;

		if (useLoading)
			DialogManager.CloseDialog_LoadingIcon();

		if (!string.IsNullOrEmpty(request.error))
			OnError(request.error);
		else
			OnSuccess(HTTP.JsonSerializer.Decode<Hashtable>(request.text));
	}

	protected virtual void OnSuccess(Hashtable data) {}
	protected virtual void OnError(string requestError) {}
}
