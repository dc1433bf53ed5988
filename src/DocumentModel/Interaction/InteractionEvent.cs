/*
 * Stores one InteractionEventType as a persistent object, saving its integer value under
 * "event-type" and casting it back on load.
 */
using System;
using Quaratia.Legacy.Version3_1.DocumentModel.Saving;

namespace Quaratia.Legacy.Version3_1.DocumentModel.Interaction
{
	internal class InteractionEvent : PersistableObject
	{
		private InteractionEventType _EventType;

		internal InteractionEvent(PersistableDocument doc) : base(doc)
		{
		}

		internal InteractionEvent(PersistableDocument doc, Guid id) : base(doc, id)
		{
		}

		#region Public Properties
		public InteractionEventType EventType
		{
			get	{return _EventType;}
            set{_EventType=value;}
		}

		/// <summary>
		/// Unlike InteractionEventTypeFunctions.GetString, this returns "OnMouseOver" for
		/// OnMouseOver, and "" instead of throwing for unknown values.
		/// </summary>
		public string EventTypeString
		{
			get
			{
				switch (EventType)
				{
					case InteractionEventType.OnClick:
						return "OnClick";
					case InteractionEventType.OnMouseOver:
						return "OnMouseOver";
					case InteractionEventType.OnMouseOut:
						return "OnMouseOut";
					case InteractionEventType.OnSelect:
						return "OnSelect";
					default:
						return "";
				}
			}
		}
		#endregion

		#region Peristable Object Members
		public override void CommitObjectData()
		{
			AssociatedContext.SaveEntry("event-type", new Scalar((int)_EventType, AssociatedContext.DocumentContext));
		}

        public override void LoadObjectData() 
		{
			// The unboxing cast requires the Scalar's Value to hold a boxed int; any other type
			// throws InvalidCastException.
			_EventType = (InteractionEventType)((int)((Scalar)AssociatedContext.GetEntry("event-type")).Value);
		}

		public override string TypeName 
		{
			get { return "Quaratia:InteractionEvent" ; }
		}
		#endregion


	}
}
