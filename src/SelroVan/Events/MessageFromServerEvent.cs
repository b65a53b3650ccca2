/*
 * A server-to-client notice: a maintenance or system message type, an integer payload and optional
 * message text.
 */
namespace SelroVan.Events {

	public class MessageFromServerEvent : AbstractEvent {

		public enum MessageType {
			ServerMaintenance,
			SystemMessage
		}

		[Data(code = (byte)Attributes.MessageFromServer.Type)]
		public MessageType messageType;

		[Data(code = (byte)Attributes.MessageFromServer.Data)]
		public int data;

		[Data(code = (byte)Attributes.MessageFromServer.SystemMessage, isOptional = true)]
		public string systemMessage;

		public MessageFromServerEvent() : base(EventId.MessageFromServer) {
		}
	}
}
