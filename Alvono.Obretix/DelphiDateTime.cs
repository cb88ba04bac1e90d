/*
 * Converts between DateTime and a fractional day count from a fixed reference, so 1.5 means the
 * reference plus thirty-six hours.
 */
using System;

namespace Alvono.Obretix {
	
	public class DelphiDateTime {
			 
		DateTime reference = new DateTime(1899, 12, 30, 0, 0, 0, 0);

		DateTime asDateTime;
		public double Value {
			get {return (this.asDateTime - reference).TotalDays;}
		}

		public DateTime AsDateTime {
			get {return this.asDateTime;}
		}

		public DelphiDateTime(DateTime value) {
			this.asDateTime = value;
		}

		public DelphiDateTime(double value) {
			this.asDateTime = reference.AddDays(value);
		}
	}

}
