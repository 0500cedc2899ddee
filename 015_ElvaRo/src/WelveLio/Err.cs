using System;
namespace WelveLio {
	/// The General exception for program's errors
	class Err : Exception {
		/// The text description of a problem
		private string description;
		/// Constructor from text description
		public Err(string s) {
			// Not passed to the base class, so Message keeps its default text; read Description
			// instead.
			description = s;
		}
		/// Read property for the description
		public string Description {
			// Returns the constructor's text unchanged, null if null was given.
			get {
				return description;
			}
		}
	}
} //End of namespace WelveLio
