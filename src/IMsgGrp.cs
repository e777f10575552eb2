/*
 * Declares a described group of message infos. They can be added, removed and enumerated, and
 * looked up by message type together with module name.
 */
using System;
using System.Collections.Generic;
using CALBETO.Visual.Components.CPI.Common;

namespace CALBETO.Visual.Components.CPI
{
	[ModelInterfaces(true)]
	public interface IMsgGrp : ICpiObject
	{
		string Description { get; set; }
		void AddMsgInfo(IMsgInfo msgInfo);
		void RemoveInfo(IMsgInfo msgInfo);
		IMsgInfo FindMsgInfo(EMsgInfoType type, String module);
		IEnumerable<IMsgInfo> MsgInfos { get; }
	}
}
