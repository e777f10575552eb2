using System;
using System.Collections.Generic;
using CALBETO.Visual.Components.CPI.Common;

namespace CALBETO.Visual.Components.CPI
{
	/// <summary>
	/// One message with its texts, referenced sets, source module, type, level and time stamp.
	/// </summary>
	[ModelInterfaces(true, PersistenceData = true)]
	public interface IMsgInfo
	{
		//Text msg(s) is/are stored inside the class SMsgInfo.
		//The text msg(s) is/are represented by the class SMsgTxt
		void AddMsgTxt(IMsgTxt msgTxt);
		void RemoveMsgTxt(IMsgTxt msgTxt);
		IEnumerable<IMsgTxt> MsgTxts { get; }
		void AddMsgSet(IMsgSet msgSet);
		void RemoveMsgSet(IMsgSet msgSet);
		IEnumerable<IMsgSet> MsgSets { get; }
		/// <summary>
		/// The module, together with the type, is the key FindMsgInfo uses.
		/// </summary>
		String Module { get; set; } //Module/tool which has created this message
		EMsgInfoType Type { get; set; } //type of message
		ILevel RefLevel { get; set; } //reference to the modelpart, where the information is relevant
		DateTime? TimeStamp { get; set; } //time when the message info was created
		Boolean IsValid(ValidationContext context);

	}
}
