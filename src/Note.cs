/*
 * Declares a note kind and a note with a type, an optional creation time, an author and text, with
 * validation.
 */
using System;
using CALBETO.Visual.Components.CPI.Common;

namespace CALBETO.Visual.Components.CPI
{
	public enum NoteType
	{
		/// <summary>
		/// As the first member, Other has the value 0, so it is the default NoteType.
		/// </summary>
		Other,
		Solution,
		Question,
		Remark
	}

	[ModelInterfaces(true)]
	public interface INote
	{
		NoteType Type { get; set; }
		DateTime? Created { get; set; }
		String Author { get; set; }
		String Text { get; set; }
		Boolean IsValid(ValidationContext context);
	}
}
