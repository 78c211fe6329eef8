/*
 * Each call to Download queues an Info and, under one shared lock, starts a background worker if
 * fewer than ThreadCount are running. Workers take Infos off the shared queue one by one and exit
 * when it is empty. Receive streams each source into a ".part" file and then moves it over the
 * destination. Callers on other threads poll the Info's state and progress while the worker writes
 * them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;

namespace Zenmetor.DynamicContentPipeline
{
	/// <summary>
	/// Downloads files in the background, at most ThreadCount at a time, in the order they were
	/// asked for. A source is an http(s) URL or a file on this machine (a path or a file:// URL).
	/// The file is written beside its destination first and moved in place when complete, so a
	/// destination never holds half a file.
	/// </summary>
	public static class DownloadManager
	{
		public class Info
		{
			public enum State
			{
				Queued,
				Receiving,
				Downloaded,
				Failed
			}

			public readonly string url;
			public readonly string destination;
			/// <summary>
			/// Volatile because a worker thread writes the state while other threads poll it; it
			/// moves from Queued to Receiving to Downloaded or Failed.
			/// </summary>
			public volatile State state = State.Queued;
			public long bytesReceived = 0;
			/// <summary>
			/// -1 while unknown.
			/// </summary>
			public long totalBytes = -1;

			public Info(string url, string destination)
			{
				this.url = url;
				this.destination = destination;
			}

			public bool isDone
			{
				get { return state == State.Downloaded || state == State.Failed; }
			}

			public float progress
			{
				get
				{
					if (state == State.Downloaded)
					{
						return 1f;
					}
					// Interlocked.Read keeps 64-bit reads whole on 32-bit platforms. For example,
					// 32768 of 65536 bytes gives 0.5, and an unknown total gives 0.
					long total = Interlocked.Read(ref totalBytes);
					if (state != State.Receiving || total <= 0)
					{
						return 0f;
					}
					return Math.Min(1f, (float)Interlocked.Read(ref bytesReceived) / total);
				}
			}
		}

		public static int ThreadCount = 1;

		private static readonly object _lock = new object();
		private static readonly Queue<Info> _queue = new Queue<Info>();
		private static int _workers = 0;
		private static HttpClient _http = null;

		public static Info Download(string url, string destination)
		{
			Info info = new Info(url, destination);
			lock (_lock)
			{
				_queue.Enqueue(info);
				// Math.Max makes a ThreadCount of zero or less still start one worker, so a queued
				// Info is always picked up.
				if (_workers < Math.Max(1, ThreadCount))
				{
					_workers++;
					Thread worker = new Thread(Work);
					worker.IsBackground = true;
					worker.Name = "DownloadManager";
					worker.Start();
				}
			}
			return info;
		}

		private static void Work()
		{
			while (true)
			{
				Info info;
				lock (_lock)
				{
					if (_queue.Count == 0)
					{
						// The count drops under the same lock as the empty check, so a Download
						// that comes after this sees the lower count and starts a new worker.
						_workers--;
						return;
					}
					info = _queue.Dequeue();
				}
				Receive(info);
			}
		}

		private static void Receive(Info info)
		{
			info.state = Info.State.Receiving;
			string partPath = info.destination + ".part";
			try
			{
				string directory = Path.GetDirectoryName(info.destination);
				if (!string.IsNullOrEmpty(directory))
				{
					Directory.CreateDirectory(directory);
				}
				using (Stream source = Open(info))
				using (FileStream target = File.Create(partPath))
				{
					byte[] buffer = new byte[64 * 1024];
					int read;
					while ((read = source.Read(buffer, 0, buffer.Length)) > 0)
					{
						target.Write(buffer, 0, read);
						Interlocked.Add(ref info.bytesReceived, read);
					}
				}
				// The true argument lets the move overwrite a file already at the destination.
				File.Move(partPath, info.destination, true);
				info.state = Info.State.Downloaded;
			}
			catch (Exception)
			{
				// A failed cleanup is ignored, so the state still becomes Failed.
				try
				{
					File.Delete(partPath);
				}
				catch (Exception)
				{
				}
				info.state = Info.State.Failed;
			}
		}

		private static Stream Open(Info info)
		{
			Uri uri;
			if (Uri.TryCreate(info.url, UriKind.Absolute, out uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
			{
				// Workers share one HttpClient, created lazily under the lock so that only one is
				// ever made.
				lock (_lock)
				{
					if (_http == null)
					{
						_http = new HttpClient();
					}
				}
				// ResponseHeadersRead returns once the headers arrive, so the body streams instead
				// of buffering; blocking here only holds up this worker thread.
				HttpResponseMessage response = _http.GetAsync(uri, HttpCompletionOption.ResponseHeadersRead).GetAwaiter().GetResult();
				response.EnsureSuccessStatusCode();
				if (response.Content.Headers.ContentLength.HasValue)
				{
					Interlocked.Exchange(ref info.totalBytes, response.Content.Headers.ContentLength.Value);
				}
				return response.Content.ReadAsStreamAsync().GetAwaiter().GetResult();
			}
			string path = (uri != null && uri.IsFile) ? uri.LocalPath : info.url;
			FileStream file = File.OpenRead(path);
			Interlocked.Exchange(ref info.totalBytes, file.Length);
			return file;
		}
	}
}
