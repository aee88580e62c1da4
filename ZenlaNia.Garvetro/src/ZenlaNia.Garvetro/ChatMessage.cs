namespace ZenlaNia.Garvetro
{
	/// <summary>
	/// A chat message that the realtime channel delivers for a cloud project (SignalRClient deserializes it from the
	/// payload and hands it to CloudProjectInfo.ReceivedChatMessageCallback). No line reads a field of it yet.
	/// </summary>
	public class ChatMessage
	{
	}
}
