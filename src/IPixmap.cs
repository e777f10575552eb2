using System;
using CALBETO.Visual.Components.CPI.Common;

namespace CALBETO.Visual.Components.CPI
{
	/// <summary>
	/// Texture image entry.
	/// </summary>
	public interface IPixmap
	{
		String Name { get; set; } //"texture filename 1-16 char"
		String Type { get; set; } //"Y" or "N" Currently always "Y"
		/// <summary>
		/// Value holds the pixmap data.
		/// </summary>
		String Value { get; set; }
		Boolean IsValid(ValidationContext context);
	}
}
