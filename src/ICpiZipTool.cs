/*
 * Declares compressed-file reading and writing, which go through the XML reader or writer the
 * caller passes in. It also declares packing a folder into an archive and unpacking one, each
 * returning success as a boolean.
 */
using System;
using System.Xml.Serialization;
using CALBETO.Visual.Components.CPI.Xml;
using CALBETO.Visual.Components.CPI.Common;

namespace CALBETO.Visual.Components.CPI
{
	public interface ICpiZipTool
	{
		void ReadCompressedCpiFile(String cpiFileName, CpiXmlReaderBase cpiXmlReader);
		void WriteCompressedCpiFile(ICpiObjects cpiObjects, String cpiFileName, Boolean isBsFile, CpiXmlWriter cpiXmlWriter);

		Boolean UnpackArchive(String cpiArchiveFile, String destFolder);
		Boolean PackArchive(String cpiArchiveFile, String archiveFolder);
	}
}
