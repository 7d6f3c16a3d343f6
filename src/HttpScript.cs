using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// Sends Ixrarex's stats posts. Lives on the object "_http" (kept over scene loads), which Ixrarex finds by
/// name. Each post's Data goes form-encoded to its Url; the proxy settings of the environment
/// (http_proxy) apply.
/// </summary>
public class HttpScript : MonoBehaviour
{
	private const int TIMEOUT_SECONDS = 10;

	private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(TIMEOUT_SECONDS) };

	/// <summary>
	/// The failure callback of the send in flight, kept so a send cut short by this object's end
	/// still reports.
	/// </summary>
	private Action pendingFailure;

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// Sends the queued posts in order, taking each one off the queue once the server accepted it.
	/// The first refused or unreachable post stops the send and onFailure runs, with it and the
	/// later posts still queued; onSuccess runs when the queue is empty. Either runs on the main
	/// thread in a later frame.
	/// </summary>
	public void POST(Queue<Ixrarex.Post> posts, Action onFailure, Action onSuccess)
	{
		pendingFailure = onFailure;
		StartCoroutine(_send(posts, onFailure, onSuccess));
	}

	private IEnumerator _send(Queue<Ixrarex.Post> posts, Action onFailure, Action onSuccess)
	{
		// The first request starts in a later frame, so no callback runs inside POST itself.
		yield return null;

		while (posts.Count > 0)
		{
			Ixrarex.Post post = posts.Peek();
			Task<bool> request = _postForm(post.Url, post.Data);
			while (!request.IsCompleted)
			{
				yield return null;
			}

			if (request.IsFaulted || request.IsCanceled || !request.Result)
			{
				_finish(onFailure);
				yield break;
			}
			posts.Dequeue();
		}

		_finish(onSuccess);
	}

	private void _finish(Action callback)
	{
		pendingFailure = null;
		if (callback != null)
		{
			callback();
		}
	}

	private static async Task<bool> _postForm(string url, Dictionary<string, string> data)
	{
		// A copy, so the post's own dictionary is never read off the main thread.
		var form = new FormUrlEncodedContent(new Dictionary<string, string>(data));
		using (HttpResponseMessage response = await client.PostAsync(url, form).ConfigureAwait(false))
		{
			return response.IsSuccessStatusCode;
		}
	}

	void OnDestroy()
	{
		// A send cut short (say by quitting) counts as failed, so the queue gets saved and
		// Ixrarex can send again later.
		if (pendingFailure != null)
		{
			Action failure = pendingFailure;
			pendingFailure = null;
			failure();
		}
	}
}
