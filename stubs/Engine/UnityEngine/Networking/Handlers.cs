// Stand-in for Unity's upload and download handlers: the bytes a UnityWebRequest sends and receives.
using System;
using System.Text;

namespace UnityEngine.Networking
{
	public class UploadHandler : IDisposable
	{
		internal byte[] payload;
		/// <summary>Sent as Content-Type unless the request sets that header itself; null means application/octet-stream.</summary>
		public string contentType { get; set; }
		public byte[] data => payload;
		public virtual void Dispose() { }
	}

	public sealed class UploadHandlerRaw : UploadHandler
	{
		public UploadHandlerRaw(byte[] data) { payload = data; }
	}

	public class DownloadHandler : IDisposable
	{
		byte[] received;
		internal void Receive(byte[] body) { received = body; }
		public byte[] data => received;
		/// <summary>The received bytes as UTF-8; empty when nothing was received.</summary>
		public string text => received == null || received.Length == 0 ? "" : Encoding.UTF8.GetString(received);
		public virtual void Dispose() { }
	}

	public sealed class DownloadHandlerBuffer : DownloadHandler { }
}
