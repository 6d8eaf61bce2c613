/*
 * A remoting object through which clients queue command strings and the host posts a single reply
 * string. GetClientMessage takes commands first-in first-out, while each SetServerMessage simply
 * overwrites the reply. One lock on the queue guards both the queue and the reply.
 */
using System;
using System.Collections.Generic;

namespace Ralvanex.NextScreen
{
	/// <summary>
	/// Viewer のリモートコマンドサーバが公開するオブジェクト ("NextScreen")。
	/// クライアントは SetClientMessage でコマンドを送り、GetServerMessage で返答を読む。
	/// </summary>
	public class ServerRemoting : MarshalByRefObject
	{
		private readonly Queue<string> clientMessages = new Queue<string>();
		private string serverMessage = "";

		public override object InitializeLifetimeService()
		{
			// リースは無期限
			return null;
		}

		public void SetClientMessage(string message)
		{
			lock (clientMessages)
			{
				clientMessages.Enqueue(message);
			}
		}

		/// <summary>
		/// 待っているクライアントのメッセージを一度だけ返す。無ければ "!EMPTY!"。
		/// </summary>
		public string GetClientMessage()
		{
			lock (clientMessages)
			{
				return clientMessages.Count > 0 ? clientMessages.Dequeue() : "!EMPTY!";
			}
		}

		public void SetServerMessage(string message)
		{
			lock (clientMessages)
			{
				serverMessage = message;
			}
		}

		public string GetServerMessage()
		{
			lock (clientMessages)
			{
				return serverMessage;
			}
		}
	}
}
