using FENVIVIK.DRSS.Platform.Messaging;

namespace FENVIVIK.DRSS.Platform.Messaging
{
	/// <summary>
	/// Interface implemented by all classes that are capable of sending messages provided a 
	/// non-null value for this message is specified. This includes all platform components.
	/// </summary>
	public interface MessageSender
	{
		/// <summary>
		/// Sends the give message on to a target, hosted on this platform or another.
		/// </summary>
		/// <param name = "intThreadID">
		/// unique identifier of thread on which this invocation is to be executed.
		/// </param>
		/// <param name = "msg">
		/// a packaged form of a message to be sent from one platform to another.
		/// </param>
		void SendMessage(int intThreadID, Message msg);
	}
}
