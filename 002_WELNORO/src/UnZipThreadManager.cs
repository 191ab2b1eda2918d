using System;
using System.IO;
using System.Threading;
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine;

/// <summary>
/// Unpacks a downloaded zip into a folder on a worker thread. Progress runs from 0 to 1 with the
/// bytes read; the callback is called on the main thread, in Update, with true on an error.
/// </summary>
public class UnZipThreadManager : MonoBehaviour
{
	private Thread thread;
	private Action<bool> callback;
	private volatile bool done;
	private volatile bool error;
	private long total;
	private long read;

	public float Progress
	{
		get { return (total > 0) ? (float)Interlocked.Read(ref read) / total : 0f; }
	}

	public void Initialize(byte[] data, string outFolder, Action<bool> onFinished)
	{
		Clear();
		callback = onFinished;
		total = data.Length;
		thread = new Thread(() => unzip(data, outFolder));
		thread.IsBackground = true;
		thread.Start();
	}

	/// <summary>
	/// Forgets the finished job; a callback not yet called is dropped.
	/// </summary>
	public void Clear()
	{
		if (thread != null)
		{
			thread.Join();
			thread = null;
		}
		callback = null;
		done = false;
		error = false;
		total = 0;
		Interlocked.Exchange(ref read, 0);
	}

	void Update()
	{
		if (done)
		{
			done = false;
			Action<bool> cb = callback;
			callback = null;
			if (cb != null)
			{
				cb(error);
			}
		}
	}

	private void unzip(byte[] data, string outFolder)
	{
		try
		{
			using (MemoryStream ms = new MemoryStream(data))
			using (ZipInputStream zip = new ZipInputStream(ms))
			{
				ZipEntry entry;
				byte[] buffer = new byte[4096];
				while ((entry = zip.GetNextEntry()) != null)
				{
					string path = Path.Combine(outFolder, entry.Name);
					if (entry.IsDirectory)
					{
						Directory.CreateDirectory(path);
						continue;
					}
					Directory.CreateDirectory(Path.GetDirectoryName(path));
					using (FileStream fs = File.Create(path))
					{
						int size;
						while ((size = zip.Read(buffer, 0, buffer.Length)) > 0)
						{
							fs.Write(buffer, 0, size);
						}
					}
					Interlocked.Exchange(ref read, ms.Position);
				}
			}
		}
		catch (Exception e)
		{
			Debug.LogError("UnZipThreadManager: " + e.Message);
			error = true;
		}
		done = true;
	}
}
