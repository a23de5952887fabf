// Stand-in transport of the multiplayer service client: one TCP connection to the server stand-in
// carrying one JSON object per line each way. A background thread connects, sends the first message
// and reads replies until the server closes the connection.
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

namespace AppWarp
{
	public class WarpConnection
	{
		readonly TcpClient mClient = new TcpClient ();
		readonly object mLock = new object ();
		readonly Action<WarpConnection, JsonObject> mOnMessage;
		readonly Action<WarpConnection> mOnClosed;
		StreamWriter mWriter;

		/// <summary>onMessage runs on the reading thread for each line; onClosed once at the end.</summary>
		public WarpConnection (Action<WarpConnection, JsonObject> onMessage, Action<WarpConnection> onClosed)
		{
			mOnMessage = onMessage;
			mOnClosed = onClosed;
		}

		public void Open (string host, int port, JsonObject first)
		{
			new Thread (() => Run (host, port, first)) { IsBackground = true, Name = "WarpConnection" }.Start ();
		}

		void Run (string host, int port, JsonObject first)
		{
			try {
				mClient.NoDelay = true;
				mClient.Connect (host, port);
				NetworkStream stream = mClient.GetStream ();
				lock (mLock)
					mWriter = new StreamWriter (stream, new UTF8Encoding (false)) { AutoFlush = true };
				Send (first);
				StreamReader reader = new StreamReader (stream, new UTF8Encoding (false));
				string line;
				while ((line = reader.ReadLine ()) != null)
					mOnMessage (this, JsonNode.Parse (line).AsObject ());
			} catch (Exception) {
			}
			Close ();
			mOnClosed (this);
		}

		/// <summary>Writes one message; false when the connection is not (or no longer) usable.</summary>
		public bool Send (JsonObject message)
		{
			lock (mLock) {
				if (mWriter == null)
					return false;
				try {
					mWriter.WriteLine (message.ToJsonString ());
					return true;
				} catch (Exception) {
					return false;
				}
			}
		}

		/// <summary>Ends sending; the server then drops the user and closes, which ends the reading thread.</summary>
		public void Shutdown ()
		{
			try {
				mClient.Client.Shutdown (SocketShutdown.Send);
			} catch (Exception) {
				Close ();
			}
		}

		public void Close ()
		{
			mClient.Close ();
		}
	}
}
