using System.Runtime.InteropServices;
using Newtonsoft.Json;
using UnityEngine;

namespace Teldelix.Jalvavia.Data {
	[StructLayout(LayoutKind.Auto)]
	public struct ChartSlotEntry {
		/// <summary>
		/// Changing these keys stops existing saved data from loading.
		/// </summary>
		public const string SLOT_NAME      = "s";
		public const string COMPLETED_NAME = "c";

		/// <summary>
		/// Deserialization throws when "s" is absent; a missing "c" leaves the flag false.
		/// </summary>
		[JsonProperty(PropertyName = SLOT_NAME, Required = Required.Always)]
		private int _slot;

		[JsonProperty(PropertyName = COMPLETED_NAME)]
		private bool _completed;

		/// <summary>
		/// Instances a new entry with the given slot's index.
		/// </summary>
		/// <param name="slot">Slot's index to represent.</param>
		public ChartSlotEntry(int slot) : this(slot, false) {
		}

		/// <summary>
		/// Instances a new entry with the given slot's index.
		/// </summary>
		/// <param name="slot">Slot's index to represent.</param>
		/// <param name="completed">Completed state flag</param>
		public ChartSlotEntry(int slot, bool completed) {
			// Negative indices clamp to zero, e.g. -3 becomes 0.
			_slot      = Mathf.Max(0, slot);
			_completed = completed;
		}

		/// <summary>
		/// The index for which slot does this entry represent.
		/// </summary>
		[JsonIgnore]
		public int Slot {
			get { return _slot; }
		}

		/// <summary>
		/// If this slot has been completed.
		/// </summary>
		[JsonIgnore]
		public bool Completed {
			get { return _completed; }
			// Setting this on a copy of the struct, such as a list element, changes only that
			// copy.
			set { _completed = value; }
		}
	}
}
