// Stand-in for Unity's web requests (UnityEngine.Networking: UnityWebRequest, UnityWebRequestAssetBundle, download and upload
// handlers): http(s) requests are handed on to HttpClient in the background; file:// URLs and plain paths read local files.
// The result is applied on the thread that sent the request, through the SynchronizationContext captured at send time (the engine
// runs it at the start of a frame), so isDone turns true and `completed` is raised in a frame. Asset bundles are opened from the
// local folder or file, or from the file downloaded into the Caching folder (see AssetBundles.cs for the bundle layout).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
		public UnityWebRequest webRequest { get; internal set; }
	}

	public class DownloadHandler : IDisposable
	{
		internal byte[] bytes;
		public byte[] data { get { return bytes; } }
		public string text { get { return bytes == null ? "" : Encoding.UTF8.GetString(bytes); } }
		public bool isDone { get; internal set; }
		public virtual void Dispose() { }
	}

	public sealed class DownloadHandlerBuffer : DownloadHandler
	{
		public static string GetContent(UnityWebRequest www) { return www.downloadHandler?.text; }
	}

	/// <summary>The bundle is opened, on the main thread, the first time it is asked for.</summary>
	public sealed class DownloadHandlerAssetBundle : DownloadHandler
	{
		internal readonly string bundleName;
		internal readonly Hash128 hash;
		internal string bundlePath;
		AssetBundle bundle;
		public DownloadHandlerAssetBundle(string url, uint crc) : this(url, new Hash128(), crc) { }
		public DownloadHandlerAssetBundle(string url, uint version, uint crc) : this(url, new Hash128(0, 0, 0, version), crc) { }
		public DownloadHandlerAssetBundle(string url, Hash128 hash, uint crc) : this(url, new CachedAssetBundle(Path.GetFileName(url.Split('?')[0].TrimEnd('/')), hash), crc) { }
		/// <summary>
		/// The crc argument is ignored and the bundle is never checked. Unity fails the request
		/// when a nonzero crc does not match.
		/// </summary>
		public DownloadHandlerAssetBundle(string url, CachedAssetBundle cachedBundle, uint crc) { bundleName = cachedBundle.name; hash = cachedBundle.hash; }
		public AssetBundle assetBundle
		{
			get
			{
				if (bundle == null && isDone && bundlePath != null) { bundle = AssetBundle.Open(bundlePath); bundlePath = null; }
				return bundle;
			}
		}
		public static AssetBundle GetContent(UnityWebRequest www) { return (www.downloadHandler as DownloadHandlerAssetBundle)?.assetBundle; }
	}

	public class UploadHandler : IDisposable
	{
		public byte[] data { get; protected set; }
		public string contentType { get; set; }
		public void Dispose() { }
	}

	public sealed class UploadHandlerRaw : UploadHandler
	{
		public UploadHandlerRaw(byte[] data) { this.data = data; }
	}

	public class UnityWebRequest : IDisposable
	{
		public const string kHttpVerbGET = "GET", kHttpVerbHEAD = "HEAD", kHttpVerbPOST = "POST", kHttpVerbPUT = "PUT", kHttpVerbCREATE = "CREATE", kHttpVerbDELETE = "DELETE";
		static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

		sealed class Result
		{
			public long Code;
			public byte[] Data;
			public string BundlePath;
			public string Error;
			public Dictionary<string, string> Headers = new Dictionary<string, string>();
		}

		readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		Dictionary<string, string> responseHeaders;
		CancellationTokenSource cancel;
		UnityWebRequestAsyncOperation operation;
		float progress;
		long received;

		public UnityWebRequest() { method = kHttpVerbGET; }
		public UnityWebRequest(string url) : this() { this.url = url; }
		public UnityWebRequest(Uri uri) : this(uri.AbsoluteUri) { }
		public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
		public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler) : this(url, method)
		{
			this.downloadHandler = downloadHandler;
			this.uploadHandler = uploadHandler;
		}

		public string url { get; set; }
		public Uri uri { get { return new Uri(url); } set { url = value.AbsoluteUri; } }
		public string method { get; set; }
		public int timeout { get; set; }
		public DownloadHandler downloadHandler { get; set; }
		public UploadHandler uploadHandler { get; set; }
		public bool disposeDownloadHandlerOnDispose { get; set; } = true;
		public bool disposeUploadHandlerOnDispose { get; set; } = true;
		public bool isModifiable { get { return operation == null; } }
		public bool isDone { get; private set; }
		public bool isNetworkError { get; private set; }
		public bool isHttpError { get { return responseCode >= 400; } }
		public string error { get; private set; }
		public long responseCode { get; private set; }
		public float downloadProgress { get { return isDone ? 1f : Volatile.Read(ref progress); } }
		public float uploadProgress { get { return isDone || operation != null ? 1f : 0f; } }
		public ulong downloadedBytes { get { return (ulong)Interlocked.Read(ref received); } }

		public void SetRequestHeader(string name, string value) { requestHeaders[name] = value; }
		public string GetRequestHeader(string name) { string v; return requestHeaders.TryGetValue(name, out v) ? v : null; }
		public string GetResponseHeader(string name) { string v; return responseHeaders != null && responseHeaders.TryGetValue(name, out v) ? v : null; }

		public AsyncOperation Send() { return SendWebRequest(); }
		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			if (operation != null) { throw new InvalidOperationException("UnityWebRequest has already been sent; its fields cannot be altered"); }
			operation = new UnityWebRequestAsyncOperation { webRequest = this };
			cancel = new CancellationTokenSource();
			if (timeout > 0) { cancel.CancelAfter(TimeSpan.FromSeconds(timeout)); }
			SynchronizationContext context = SynchronizationContext.Current;
			CancellationToken token = cancel.Token;
			Action<Result> deliver = r =>
			{
				if (context != null) { context.Post(_ => Finish(r), null); }
				else { Finish(r); }
			};
			// A local file is read at once and, like any answer, arrives in the next frame; the network is waited for in the background.
			Task<Result> fetch = LocalPath(url) != null ? Fetch(token) : Task.Run(() => Fetch(token));
			if (fetch.IsCompleted) { deliver(fetch.Result); }
			else { fetch.ContinueWith(t => deliver(t.Result)); }
			return operation;
		}

		public void Abort()
		{
			if (isDone) { return; }
			cancel?.Cancel();
			if (operation != null) { Finish(new Result { Error = "Request aborted" }); }
		}

		public void Dispose()
		{
			cancel?.Cancel();
			if (disposeDownloadHandlerOnDispose) { downloadHandler?.Dispose(); }
			if (disposeUploadHandlerOnDispose) { uploadHandler?.Dispose(); }
		}

		void Finish(Result r)
		{
			if (isDone) { return; }
			responseCode = r.Code;
			responseHeaders = r.Headers;
			isNetworkError = r.Error != null;
			// For an HTTP error the status text is the HttpStatusCode enum name, so 404 gives
			// "HTTP/1.1 404 NotFound" rather than Unity's reason phrase with spaces. A code with
			// no enum name, such as 499, shows its number twice.
			error = r.Error ?? (r.Code >= 400 ? "HTTP/1.1 " + r.Code + " " + (System.Net.HttpStatusCode)r.Code : null);
			if (downloadHandler != null)
			{
				// Bytes are kept for asset-bundle handlers too, so their data gives the downloaded
				// bytes, or null for a local or cached bundle. Unity's asset-bundle handler
				// refuses raw data access.
				downloadHandler.bytes = r.Data;
				if (downloadHandler is DownloadHandlerAssetBundle bundle && r.Code < 400) { bundle.bundlePath = r.BundlePath; }
				downloadHandler.isDone = true;
			}
			isDone = true;
			operation.Complete();
		}

		/// <summary>A local path for file:// URLs and plain paths; null for other schemes.</summary>
		static string LocalPath(string url)
		{
			string path = url.Split('?')[0];
			if (path.StartsWith("file:", StringComparison.OrdinalIgnoreCase)) { return new Uri(path).LocalPath; }
			return path.Contains("://") ? null : Path.GetFullPath(path);
		}

		async Task<Result> Fetch(CancellationToken token)
		{
			var r = new Result();
			var bundle = downloadHandler as DownloadHandlerAssetBundle;
			try
			{
				string local = LocalPath(url);
				if (local != null)
				{
					if (bundle != null && (File.Exists(local) || Directory.Exists(local))) { r.BundlePath = local; }
					else { r.Data = File.ReadAllBytes(local); }
					r.Code = 200;
					return r;
				}
				if (bundle != null && bundle.hash.isValid && Caching.IsVersionCached(new CachedAssetBundle(bundle.bundleName, bundle.hash)))
				{
					r.BundlePath = Path.Combine(Caching.Folder(bundle.bundleName, bundle.hash), bundle.bundleName);
					r.Code = 200;
					return r;
				}
				using (var request = new HttpRequestMessage(new HttpMethod(method), url))
				{
					if (uploadHandler?.data != null) { request.Content = new ByteArrayContent(uploadHandler.data); }
					foreach (var header in requestHeaders)
					{
						if (header.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase)) { request.Content?.Headers.TryAddWithoutValidation(header.Key, header.Value); }
						else { request.Headers.TryAddWithoutValidation(header.Key, header.Value); }
					}
					if (uploadHandler?.contentType != null && request.Content != null && !requestHeaders.ContainsKey("Content-Type")) { request.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType); }
					using (HttpResponseMessage response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, token))
					{
						r.Code = (long)response.StatusCode;
						foreach (var h in response.Headers.Concat(response.Content.Headers)) { r.Headers[h.Key] = string.Join(", ", h.Value); }
						long? total = response.Content.Headers.ContentLength;
						var buffer = new MemoryStream();
						using (Stream stream = await response.Content.ReadAsStreamAsync(token))
						{
							var chunk = new byte[81920];
							int n;
							while ((n = await stream.ReadAsync(chunk, 0, chunk.Length, token)) > 0)
							{
								buffer.Write(chunk, 0, n);
								Interlocked.Exchange(ref received, buffer.Length);
								// Without a length the progress still moves, approaching 1 as data arrives.
								Volatile.Write(ref progress, total > 0 ? (float)buffer.Length / total.Value : 1f - 1f / (1f + buffer.Length / 65536f));
							}
						}
						r.Data = buffer.ToArray();
					}
				}
				if (bundle != null && r.Code < 400)
				{
					string dir = bundle.hash.isValid ? Caching.Folder(bundle.bundleName, bundle.hash) : Path.Combine(Path.GetTempPath(), "AssetBundleDownloads", Guid.NewGuid().ToString("N"));
					Directory.CreateDirectory(dir);
					r.BundlePath = Path.Combine(dir, bundle.bundleName);
					await File.WriteAllBytesAsync(r.BundlePath, r.Data, CancellationToken.None);
				}
			}
			catch (OperationCanceledException) { r.Error = timeout > 0 ? "Request timeout" : "Request aborted"; }
			catch (HttpRequestException e) { r.Error = "Cannot connect to destination host: " + e.Message; }
			catch (Exception e) { r.Error = "Cannot read " + url + ": " + e.Message; }
			return r;
		}

		public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null); }
		public static UnityWebRequest Put(string uri, byte[] bodyData) { return new UnityWebRequest(uri, kHttpVerbPUT, new DownloadHandlerBuffer(), new UploadHandlerRaw(bodyData)); }
		public static UnityWebRequest Put(string uri, string bodyData) { return Put(uri, Encoding.UTF8.GetBytes(bodyData)); }
		public static UnityWebRequest Post(string uri, string postData)
		{
			// postData is sent as given, while Unity URL-encodes it before sending.
			var upload = new UploadHandlerRaw(Encoding.UTF8.GetBytes(postData ?? "")) { contentType = "application/x-www-form-urlencoded" };
			return new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), upload);
		}
		public static UnityWebRequest GetAssetBundle(string uri, uint crc = 0) { return UnityWebRequestAssetBundle.GetAssetBundle(uri, crc); }
		public static UnityWebRequest GetAssetBundle(string uri, uint version, uint crc) { return UnityWebRequestAssetBundle.GetAssetBundle(uri, version, crc); }
		public static UnityWebRequest GetAssetBundle(string uri, Hash128 hash, uint crc) { return UnityWebRequestAssetBundle.GetAssetBundle(uri, hash, crc); }
		public static UnityWebRequest GetAssetBundle(string uri, CachedAssetBundle cachedAssetBundle, uint crc) { return UnityWebRequestAssetBundle.GetAssetBundle(uri, cachedAssetBundle, crc); }
		public static string EscapeURL(string s) { return Uri.EscapeDataString(s ?? ""); }
		public static string UnEscapeURL(string s) { return Uri.UnescapeDataString(s ?? ""); }
	}

	public static class UnityWebRequestAssetBundle
	{
		static UnityWebRequest Make(string uri, DownloadHandlerAssetBundle handler) { return new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, handler, null); }
		public static UnityWebRequest GetAssetBundle(string uri, uint crc = 0) { return Make(uri, new DownloadHandlerAssetBundle(uri, crc)); }
		public static UnityWebRequest GetAssetBundle(string uri, uint version, uint crc) { return Make(uri, new DownloadHandlerAssetBundle(uri, version, crc)); }
		public static UnityWebRequest GetAssetBundle(string uri, Hash128 hash, uint crc = 0) { return Make(uri, new DownloadHandlerAssetBundle(uri, hash, crc)); }
		public static UnityWebRequest GetAssetBundle(string uri, CachedAssetBundle cachedAssetBundle, uint crc = 0) { return Make(uri, new DownloadHandlerAssetBundle(uri, cachedAssetBundle, crc)); }
	}
}
