// Stand-in for Unity's UnityWebRequest: real HTTP through one shared HttpClient, completed on the frame loop.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
	public class UnityWebRequest : IDisposable
	{
		/// <summary>
		/// This stub neither stores nor sends cookies automatically, unlike Unity, which keeps a
		/// cookie cache across requests. A cookie reaches the server only through SetRequestHeader.
		/// </summary>
		static readonly HttpClient client = new HttpClient(new SocketsHttpHandler { UseCookies = false, MaxAutomaticRedirections = 32 })
		{
			Timeout = Timeout.InfiniteTimeSpan
		};

		sealed class Outcome
		{
			public long code;
			public byte[] body;
			public string error;
			public Dictionary<string, string> headers;
		}

		readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		Dictionary<string, string> responseHeaders;
		UnityWebRequestAsyncOperation operation;
		Task<Outcome> pending;
		bool done;

		public string url { get; set; }
		public string method { get; set; } = "GET";
		/// <summary>Seconds; 0 means no timeout.</summary>
		public int timeout { get; set; }
		public UploadHandler uploadHandler { get; set; }
		public DownloadHandler downloadHandler { get; set; }
		/// <summary>The HTTP status, 0 while pending or when the server was never reached.</summary>
		public long responseCode { get; private set; }
		public string error { get; private set; }
		/// <summary>True when no HTTP answer came: the host could not be resolved or reached, or the timeout passed.</summary>
		public bool isNetworkError { get; private set; }
		public bool isHttpError => !isNetworkError && responseCode >= 400;
		public bool isDone { get { Poll(); return done; } }

		public UnityWebRequest() { }
		public UnityWebRequest(string url) { this.url = url; }
		public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
		public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
		{
			this.url = url; this.method = method; this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler;
		}

		public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET", new DownloadHandlerBuffer(), null);
		public static UnityWebRequest Delete(string uri) => new UnityWebRequest(uri, "DELETE");

		/// <summary>The data is sent form-encoded, as application/x-www-form-urlencoded.</summary>
		public static UnityWebRequest Post(string uri, string postData) =>
			new UnityWebRequest(uri, "POST", new DownloadHandlerBuffer(),
				new UploadHandlerRaw(Encoding.UTF8.GetBytes(WWW.EscapeURL(postData ?? ""))) { contentType = "application/x-www-form-urlencoded" });

		public static UnityWebRequest Put(string uri, string bodyData) => Put(uri, Encoding.UTF8.GetBytes(bodyData ?? ""));
		public static UnityWebRequest Put(string uri, byte[] bodyData) =>
			new UnityWebRequest(uri, "PUT", new DownloadHandlerBuffer(), new UploadHandlerRaw(bodyData));

		public void SetRequestHeader(string name, string value)
		{
			if (string.IsNullOrEmpty(name)) throw new ArgumentException("Cannot set a request header with a null or empty name");
			if (operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent; its request headers cannot be changed");
			requestHeaders[name] = value;
		}

		public string GetResponseHeader(string name)
		{
			string value;
			return responseHeaders != null && responseHeaders.TryGetValue(name, out value) ? value : null;
		}

		public Dictionary<string, string> GetResponseHeaders() => responseHeaders;

		/// <summary>Starts the request; the operation is done on the first frame after the answer (or failure) has arrived.</summary>
		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			if (operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent; it cannot be sent again");
			operation = new UnityWebRequestAsyncOperation(this);
			pending = Run();
			PlayerLoop.Await(pending);
			PlayerLoop.Updating += Poll;
			return operation;
		}

		public UnityWebRequestAsyncOperation Send() => SendWebRequest();

		async Task<Outcome> Run()
		{
			using var cts = timeout > 0 ? new CancellationTokenSource(TimeSpan.FromSeconds(timeout)) : new CancellationTokenSource();
			try
			{
				var message = new HttpRequestMessage(new HttpMethod(method), url);
				byte[] body = uploadHandler?.data;
				if (body != null || method == "POST" || method == "PUT")
				{
					message.Content = new ByteArrayContent(body ?? new byte[0]);
					string type;
					if (!requestHeaders.TryGetValue("Content-Type", out type)) type = uploadHandler?.contentType ?? "application/octet-stream";
					message.Content.Headers.TryAddWithoutValidation("Content-Type", type);
				}
				foreach (var h in requestHeaders)
					if (!string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) message.Headers.TryAddWithoutValidation(h.Key, h.Value);

				using HttpResponseMessage response = await client.SendAsync(message, cts.Token).ConfigureAwait(false);
				byte[] data = await response.Content.ReadAsByteArrayAsync(cts.Token).ConfigureAwait(false);
				var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
				foreach (var h in response.Headers.Concat(response.Content.Headers)) headers[h.Key] = string.Join(", ", h.Value);
				long code = (long)response.StatusCode;
				return new Outcome
				{
					code = code, body = data, headers = headers,
					error = code >= 400 ? string.Format("HTTP/{0}.{1} {2} {3}", response.Version.Major, response.Version.Minor, code, response.ReasonPhrase) : null
				};
			}
			catch (OperationCanceledException) when (cts.IsCancellationRequested) { return new Outcome { error = "Request timeout" }; }
			catch (HttpRequestException e)
			{
				return new Outcome
				{
					error = e.HttpRequestError == HttpRequestError.NameResolutionError ? "Cannot resolve destination host"
						: e.HttpRequestError == HttpRequestError.ConnectionError ? "Cannot connect to destination host" : "Unknown Error"
				};
			}
			catch (Exception e)
			{
				return new Outcome { error = e is UriFormatException || e is InvalidOperationException || e is ArgumentException ? "Malformed URL" : "Unknown Error" };
			}
		}

		/// <summary>Publishes the outcome once the HTTP task has ended; runs on the frame loop, so results never change mid-frame.</summary>
		void Poll()
		{
			if (done || pending == null || !pending.IsCompleted) return;
			Outcome o = pending.Result;
			done = true;
			PlayerLoop.Updating -= Poll;
			responseCode = o.code;
			error = o.error;
			isNetworkError = o.code == 0;
			responseHeaders = o.headers;
			downloadHandler?.Receive(o.body);
			operation.Complete();
		}

		internal void PollFromOperation() => Poll();

		public void Dispose()
		{
			PlayerLoop.Updating -= Poll;
			uploadHandler?.Dispose();
			downloadHandler?.Dispose();
		}
	}

	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
		readonly UnityWebRequest request;
		internal UnityWebRequestAsyncOperation(UnityWebRequest request) { this.request = request; }
		internal override bool Waiting { get { request.PollFromOperation(); return !isDone; } }
	}
}
