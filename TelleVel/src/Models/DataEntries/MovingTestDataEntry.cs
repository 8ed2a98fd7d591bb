/*
 * Holds one XML-serializable step of a moving test: a checked flag, target position, velocity,
 * acceleration, deceleration and pause, each setter raising a change notification by property
 * name. The base type's integer and string value methods read and write only Position, and Clone
 * copies every field after the base copy.
 */
using System.Xml.Serialization;

namespace TelleVel.Models.DataEntries
{
	[System.Serializable]
	public class MovingTestDataEntry : DataEntryBase
	{
		public MovingTestDataEntry() : base()
		{
			// New entries start checked.
			this.IsChecked = true;
		}

		[XmlElement]
		public bool IsChecked
		{
			get { return isChecked; }
			set
			{
				isChecked = value;
				RaisePropertyChanged("IsChecked");
			}
		}
		private bool isChecked;

		[XmlElement]
		public int Position
		{
			get { return position; }
			set
			{
				position = value;
				RaisePropertyChanged("Position");
			}
		}
		private int position;

		[XmlElement]
		public int Velocity
		{
			get { return velocity; }
			set
			{
				velocity = value;
				RaisePropertyChanged("Velocity");
			}
		}
		private int velocity;

		[XmlElement]
		public int Acceleration
		{
			get { return acceleration; }
			set
			{
				acceleration = value;
				RaisePropertyChanged("Acceleration");
			}
		}
		private int acceleration;

		[XmlElement]
		public int Deceleration
		{
			get { return deceleration; }
			set
			{
				deceleration = value;
				RaisePropertyChanged("Deceleration");
			}
		}
		private int deceleration;

		[XmlElement]
		public int Pause
		{
			get { return pause; }
			set
			{
				pause = value;
				RaisePropertyChanged("Pause");
			}
		}
		private int pause;

		/// <summary>The value of a step is its target position.</summary>
		public override int GetValueAsInt()
		{
			return this.Position;
		}

		public override void SetValueFromInt(int value)
		{
			this.Position = value;
		}

		public override void SetValueFromString(string value)
		{
			// Parsing uses the invariant culture; text that is not an integer throws and leaves
			// Position unchanged.
			this.Position = int.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
		}

		public override Item Clone(Item item = null, bool newID = true)
		{
			// A non-null item must be a MovingTestDataEntry or the cast throws; null creates a new
			// entry.
			MovingTestDataEntry clonedItem = (MovingTestDataEntry)item ?? new MovingTestDataEntry();

			// Base fields are copied first, passing newID through, then this type's own fields are
			// set on the clone.
			clonedItem = (MovingTestDataEntry)base.Clone(clonedItem, newID);

			clonedItem.IsChecked = this.IsChecked;
			clonedItem.Position = this.Position;
			clonedItem.Velocity = this.Velocity;
			clonedItem.Acceleration = this.Acceleration;
			clonedItem.Deceleration = this.Deceleration;
			clonedItem.Pause = this.Pause;

			return clonedItem;
		}
	}
}
