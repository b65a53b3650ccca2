/*
 * Base types for sendable events. Each carries an EventId, and game events may nest further game
 * events under an optional triggered-events field.
 */
namespace SelroVan.Events {

	[SendableClass]
	public class AbstractEvent {

		[Data(code = (byte)Attributes.Event.ID)]
		public EventId id;

		public AbstractEvent(EventId id) {
			this.id = id;
		}

		public AbstractEvent() {
		}
	}

	public class AbstractGameEvent : AbstractEvent {

		[Data(code = (byte)Attributes.Event.TriggeredEvents, isOptional = true)]
		public AbstractGameEvent[] triggeredEvents;

		public AbstractGameEvent(EventId id) : base(id) {
		}

		public AbstractGameEvent() {
		}
	}
}
