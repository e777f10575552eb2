using System;
using System.Linq;

namespace CALBETO.Visual.Components.CPI {
	/// <summary>
	/// Properties obtained from the QtoInstance for synchronisation when changes are made in the project.
	/// </summary>
	public class QtoInstanceProperties {
		/// <summary>
		/// ID
		/// </summary>
		public String ID;
		/// <summary>
		/// ItemID
		/// </summary>
		public String ItemID;
		/// <summary>
		/// ObjID
		/// </summary>
		public String ObjID;
		/// <summary>
		/// PosID
		/// </summary>
		public String PosID;
		/// <summary>
		/// Value
		/// </summary>
		public Double? Value;
		/// <summary>
		/// Unit
		/// </summary>
		public String Unit;
		/// <summary>
		/// Name
		/// </summary>
		public String Name;
	}
}
