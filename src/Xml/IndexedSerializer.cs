/*
 * Stores string entries in a data file and finds them again through a separate binary index file
 * of IDs, byte offsets and lengths, grouped into named sections. FileIndex holds that index in
 * memory. SerializeEntry places each new entry after the furthest byte used and records it there,
 * and DeserializeEntry reads those bytes back by ID. Calls are expected in order: StartDataAccess
 * loads the index and, with KeepDataFileOpen, opens the data file; then the entry calls run; then
 * EndDataAccess writes a changed index and closes the file. With UseFixLineLengthForDataFile every
 * entry fills one padded line, which lets an existing ID be overwritten in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace CALBETO.Visual.Components.CPI.Xml
{
    public class IndexedSerializer
    {
        /// <summary>
        /// One index record: the entry's ID plus the byte range it occupies in the data file, with
        /// Offset counted from the start of the file and Length in bytes. It is serializable so the
        /// whole list can go through BinaryFormatter.
        /// </summary>
        [Serializable]
        public class IndexData
        {
            public string ID { get; set; }
            public Int64 Offset { get; set; }
            public Int64 Length { get; set; }
        }

        /// <summary>
        /// Marks a section header record. ReadIndex relies on this type alone to tell where one
        /// section's entries begin in the flat list.
        /// </summary>
        [Serializable]
        public class SectionIndexData : IndexData 
        { }

        /// <summary>
        /// Used when reading the index file. Each serialized type name is matched against the full
        /// names of the four listed types, and any other name throws SerializationException, which
        /// ReadIndex wraps. The assembly name is not compared.
        /// </summary>
        private sealed class IndexDataBinder : SerializationBinder
        {
            private static readonly Type[] AllowedTypes = new Type[] { typeof(List<IndexData>), typeof(IndexData), typeof(SectionIndexData), typeof(IndexData[]) };

            public override Type BindToType(string assemblyName, string typeName)
            {
                foreach (Type allowedType in AllowedTypes)
                {
                    if (allowedType.FullName == typeName)
                    {
                        return allowedType;
                    }
                }

                throw new SerializationException(typeName);
            }
        }

        /// <summary>
        /// Holds one index in two forms: IndexList, where each section header is followed by that
        /// section's entries, and IndexMap grouped by section. A section's own dictionary also
        /// contains the section header under its own name.
        /// </summary>
        public class FileIndex
        {
            /// <summary>
            /// Starts with an empty index. The file names are only stored here; IndexedSerializer
            /// opens them.
            /// </summary>
            public FileIndex(string indexFileName, string dataFileName) 
            {
                IndexFile = indexFileName;
                DataFile = dataFileName;
                IndexMap = new Dictionary<string, Dictionary<string, IndexData>>();
                IndexList = new List<IndexData>();
            }

            /// <summary>
            /// Replaces both collections with new empty ones, so any reference to the old
            /// collections still sees their old content.
            /// </summary>
            public void Reset()
            {
                IndexMap = new Dictionary<string, Dictionary<string, IndexData>>();
                IndexList = new List<IndexData>();
            }

            /// <summary>
            /// Adds an entry after the furthest entry in the data file and returns its offset. For
            /// example, if that entry has Offset 40 and Length 10, the new entry starts at 50; an
            /// empty list gives 0. In IndexList a section's new entry goes after that section's
            /// last entry, so each section's entries follow its header.
            /// </summary>
            public long AddIndex(string id, string section, Int64 entryLength) 
            {
                Int64 startPos = 0;

                if(IndexList.Count > 0)
                {
                    // An entry ends at Offset + Length, and the largest end is taken over every
                    // section, so entries of different sections never overlap. An entry
                    // overwritten in place keeps its Length, so this end does not move.
                    startPos = IndexList.Max(entry => entry.Offset + entry.Length);
                }

                IndexData newEntry = null;

                // A null or empty section means id names a new section header. The header gets its
                // own dictionary, where it is also stored under its own name, and goes at the end
                // of IndexList. A header name already in IndexMap makes Add throw.
                if (String.IsNullOrEmpty(section) == true)
                {

                    // ist ein Unter-Abschnitt
                    newEntry = new SectionIndexData();

                    Dictionary<string, IndexData> hshSection = new Dictionary<string, IndexData>();
                    hshSection.Add(id, newEntry);
                    IndexMap.Add(id, hshSection);

                    IndexList.Add(newEntry);
                }
                else
                {
                    // Normaler Eintrag
                    newEntry = new IndexData();

                    // The section must already exist, or the indexer throws KeyNotFoundException.
                    // An id already in that section makes Add throw ArgumentException.
                    IndexMap[section].Add(id, newEntry);

                    // Starts after the section header and skips its entries up to the next header
                    // or the end of the list. For example, in [S1, a, b, S2, c] a new entry x for
                    // S1 is inserted at index 3, giving [S1, a, b, x, S2, c], while its Offset
                    // still lies after c's bytes.
                    int position = IndexList.IndexOf(IndexMap[section][section]) + 1;
                    while (position < IndexList.Count && !(IndexList[position] is SectionIndexData))
                    {
                        position++;
                    }
                    IndexList.Insert(position, newEntry);
                }

                newEntry.ID = id;
                newEntry.Offset = startPos;
                newEntry.Length = entryLength;

                return startPos;
            }

            public string IndexFile { get; set; }
            public string DataFile { get; set; }
            /// <summary>
            /// Maps a section name to that section's entries keyed by ID, with the header included
            /// under the section name.
            /// </summary>
            public Dictionary<string, Dictionary<string, IndexData>> IndexMap { get; set; }
            /// <summary>
            /// The form written to and read from the index file. Its order (a header, then that
            /// header's entries) is what ReadIndex rebuilds the map from.
            /// </summary>
            public List<IndexData> IndexList { get; set; }

        }

        /// <summary>
        /// Result codes of the entry methods, where None is success. A missing data file on read
        /// and an entry too long for its line are reported by exceptions instead.
        /// </summary>
        public enum EError
        {
            None = 0,
            ReadingDataFileFailed,
            IndexNotAvailable,
            IdMissingInIndex,
            SectionMissingInIndex
        }

        /// <summary>
        /// Init sets this true, and the constructors that take a FileIndex set it false afterwards,
        /// so an index handed in is not replaced from the index file.
        /// </summary>
        private bool ReadIndexFile { get; set; }

        /// <summary>
        /// Used whenever a caller passes no section name. It is written to the data file as a
        /// header like any other section.
        /// </summary>
        private const string DefaultSectionName = "<section/>";

        #region Instance Fields

        /// <summary>
        /// Set when entries are serialized or the index file is missing or empty. Cleared after the
        /// index is read or written. WriteIndex writes only while it is set.
        /// </summary>
        private bool _indexIsModified;
        /// <summary>
        /// Bytes per entry while UseFixLineLengthForDataFile is on. Init changes it to 256 for
        /// Unicode.
        /// </summary>
        private int _lineLength = 255;
        /// <summary>
        /// The write stream shared by the SerializeEntry overloads. Null means no file is open,
        /// which they report as ReadingDataFileFailed.
        /// </summary>
        private FileStream _dataFileStream = null;
        /// <summary>
        /// Used for all text conversion. It is UTF-8 unless a constructor passes another encoding,
        /// and Init picks the padding bytes and line length from its name.
        /// </summary>
        private Encoding _encoding = Encoding.UTF8;

        #endregion

        #region Constructors
        public IndexedSerializer(string indexFile, string dataFile) 
        {
            FileIdx = new FileIndex(indexFile, dataFile);

            Init();
        }

        public IndexedSerializer(string indexFile, string dataFile, Encoding encoding)
        {
            FileIdx = new FileIndex(indexFile, dataFile);
            _encoding = encoding;

            Init();
        }

        /// <summary>
        /// Init switches ReadIndexFile on, so it is turned off again afterwards to keep the index
        /// passed in.
        /// </summary>
        public IndexedSerializer(FileIndex fileIdx) 
        {
            FileIdx = fileIdx;

            Init();

            ReadIndexFile = false;
        }

        public IndexedSerializer(FileIndex fileIdx, Encoding encoding)
        {
            FileIdx = fileIdx;
            _encoding = encoding;

            Init();

            ReadIndexFile = false;
        }

        #endregion

        #region Init()

        // initializes all instance fields
        private void Init()
        {
            // Defaults: read and write the index file, keep the data file open between calls, and
            // size entries by their encoded length.
            ReadIndexFile = true;
            WriteIndexFile = true;
            KeepDataFileOpen = true;

            UseFixLineLengthForDataFile = false;

            // UTF-8 keeps the UTF-8 padding bytes. Unicode pads with whole UTF-16 characters, on a
            // line of an even length.
            if (_encoding.EncodingName == Encoding.UTF8.EncodingName) 
            {
                return;
            }
            // If neither branch matches, the encoding keeps the UTF-8 space and newline bytes and
            // the 255-byte line.
            if (_encoding.EncodingName == Encoding.Unicode.EncodingName)
            {
                SpaceAsBytes = Encoding.Unicode.GetBytes(" ");
                NewLineAsBytes = Encoding.Unicode.GetBytes("\n");
                _lineLength = 256;
                return;
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Set once by the constructor. Every method reads and updates this in-memory index.
        /// </summary>
        public FileIndex FileIdx
        {
            get;
            private set;
        }

        /// <summary>
        /// When false, EndDataAccess leaves the index file untouched even after entries were added.
        /// </summary>
        public bool WriteIndexFile { get; set; }
        /// <summary>
        /// When true, StartDataAccess opens the data file and EndDataAccess closes it. When false,
        /// each SerializeEntry opens and closes it itself.
        /// </summary>
        public bool KeepDataFileOpen { get; set; }

        public Encoding Encoding { get { return _encoding; } }
        #endregion

        /// <summary>
        /// Switching this between writes mixes padded and unpadded entries in one file, while reads
        /// trim padding only while it is on.
        /// </summary>
        public bool UseFixLineLengthForDataFile { get; set; }

        #region Public Methods
        public void StartDataAccess()
        {
            // ReadIndex must come first, so later writes go after existing entries instead of
            // starting at offset 0.
            ReadIndex();

            if (KeepDataFileOpen == true)
            {
                OpenDataFile(true);
            }
        }

        public void EndDataAccess()
        {
            // The index is written before the file is closed, so if WriteIndex throws, the data
            // file stays open.
            WriteIndex();

            if (KeepDataFileOpen == true)
            {
                CloseDataFile();
            }
        }

        public EError SerializeEntry(string id, string entry) 
        {
            return SerializeEntry(id, null, entry);
        }

        /// <summary>
        /// Adds an entry to a section, creating the section header on first use. With fixed line
        /// length, an existing id is overwritten in place; otherwise it is left unchanged. An entry
        /// is written at its own offset, which is a position in the whole data file.
        /// </summary>
        public EError SerializeEntry(string id, string section, string entry)
        {
            EError retErr = EError.None;

            // Serializes calls on this instance, since they share _dataFileStream and FileIdx.
            lock (this)
            {
                // Without a kept-open stream, the file is opened here and closed again in the
                // finally block, also when a section error returns early.
                if (KeepDataFileOpen == false)
                {
                    OpenDataFile(true);
                }

                try
                {
                    if (_dataFileStream != null)
                    {
                        if (String.IsNullOrEmpty(section) == true)
                        {
                            section = DefaultSectionName;
                        }

                        Int64 sectionOfset = 0;

                        Dictionary<string, IndexData> hshSection;

                        // On the first entry for a section, its header text is written at the next
                        // free offset before the entry itself, so the header precedes its entries
                        // in the file.
                        if (FileIdx.IndexMap.TryGetValue(section, out hshSection) == false)
                        {
                            // der Abschnitt ist noch nicht vorhanden
                            byte[] bytesSectionEntry = GetBytes(section);

                            sectionOfset = FileIdx.AddIndex(section, null, bytesSectionEntry.Length);

                            hshSection = FileIdx.IndexMap[section];

                            // und schreiben
                            _dataFileStream.Seek(sectionOfset, SeekOrigin.Begin);
                            _dataFileStream.Write(bytesSectionEntry, 0, bytesSectionEntry.Length);
                            _dataFileStream.Flush();
                        }
                        else
                        {
                            IndexData indexDataSection;
                            // The header is looked up under the section's own name. Without it,
                            // the call returns before anything is written.
                            if (hshSection.TryGetValue(section, out indexDataSection) == true)
                            {
                                sectionOfset = indexDataSection.Offset;
                            }
                            else
                            {
                                // falscher Part im Inx-File, wenn kein Abschnitt angegeben ist
                                return EError.SectionMissingInIndex;
                            }
                        }

                        // With fixed line length, this already throws for text too long for one
                        // line.
                        byte[] bytes = GetBytes(entry);

                        // hshSection also holds the section header under the section name, so an
                        // id equal to the section name counts as existing.
                        IndexData indexData = null;

                        //Prüfen ob es den Schlüssel gibt
                        if (hshSection.TryGetValue(id, out indexData) == false)
                        {
                            // neuer Eintrag, am Ende anhängen
                            Int64 offset = FileIdx.AddIndex(id, section, bytes.LongLength);

                            // AddIndex returns the position in the whole data file, after the last
                            // entry of any section. DeserializeEntry reads at the same position.
                            _dataFileStream.Seek(offset, SeekOrigin.Begin);

                            _dataFileStream.Write(bytes, 0, bytes.Length);

                            _dataFileStream.Flush();
                        }
                        else
                        {
                            // An existing ID is replaced only with fixed line length. bytes then
                            // always has _lineLength bytes, so the check below throws only for a
                            // slot stored shorter, such as one written while fixed length was off.
                            if (UseFixLineLengthForDataFile == true)
                            {
                                // ersetzen, wenn er vorhanden ist
                                if (indexData.Length < bytes.Length)
                                {
                                    throw new Exception(Localization.Properties.Resources.Components_TXT_MaxBufferSizeExceeded);
                                }
                                _dataFileStream.Seek(indexData.Offset, SeekOrigin.Begin);

                                _dataFileStream.Write(bytes, 0, bytes.Length);

                                _dataFileStream.Flush();
                            }
                            else
                            {
                                // we don't store entries if they're already present
                            }
                        }

                        // Set even when an existing entry was left unchanged, so EndDataAccess
                        // rewrites the index anyway.
                        _indexIsModified = true;
                    }
                    else
                    {
                        // Reached when KeepDataFileOpen is on but StartDataAccess was not called,
                        // or EndDataAccess already closed the stream.
                        retErr = EError.ReadingDataFileFailed;
                    }
                }
                finally
                {
                    if (KeepDataFileOpen == false)
                    {
                        CloseDataFile();
                    }
                }

                return retErr;
            }
        }

        /// <summary>
        /// Same flow as the string overload, but the stored bytes are one record built by
        /// GetBytes(Dictionary).
        /// </summary>
        public EError SerializeEntry(string id, string section, Dictionary<string, string> subEntries) 
        {
            EError retErr = EError.None;

            lock (this)
            {
                if (KeepDataFileOpen == false)
                {
                    OpenDataFile(true);
                }

                try
                {
                    if (_dataFileStream != null)
                    {
                        if (String.IsNullOrEmpty(section) == true)
                        {
                            section = DefaultSectionName;
                        }

                        Int64 sectionOfset = 0;

                        Dictionary<string, IndexData> hshSection;

                        if (FileIdx.IndexMap.TryGetValue(section, out hshSection) == false)
                        {
                            // der Abschnitt ist noch nicht vorhanden
                            byte[] bytesSectionEntry = GetBytes(section);

                            sectionOfset = FileIdx.AddIndex(section, null, bytesSectionEntry.Length);

                            hshSection = FileIdx.IndexMap[section];

                            // und schreiben
                            _dataFileStream.Seek(sectionOfset, SeekOrigin.Begin);
                            _dataFileStream.Write(bytesSectionEntry, 0, bytesSectionEntry.Length);
                            _dataFileStream.Flush();
                        }
                        else
                        {
                            IndexData indexDataSection;
                            if (hshSection.TryGetValue(section, out indexDataSection) == true)
                            {
                                sectionOfset = indexDataSection.Offset;
                            }
                            else
                            {
                                // falscher Part im Inx-File, wenn kein Abschnitt angegeben ist
                                return EError.SectionMissingInIndex;
                            }
                        }

                        // All sub-entries form one index entry. Their own lengths and offsets live
                        // inside the record's header, not in the index file.
                        byte[] bytes = GetBytes(subEntries);

                        IndexData indexData = null;

                        //Prüfen ob es den Schlüssel gibt
                        if (hshSection.TryGetValue(id, out indexData) == false)
                        {
                            // neuer Eintrag, am Ende anhängen
                            Int64 offset = FileIdx.AddIndex(id, section, bytes.LongLength);

                            _dataFileStream.Seek(offset, SeekOrigin.Begin);

                            _dataFileStream.Write(bytes, 0, bytes.Length);

                            _dataFileStream.Flush();
                        }
                        else
                        {
                            if (UseFixLineLengthForDataFile == true)
                            {
                                // ersetzen, wenn er vorhanden ist
                                if (indexData.Length < bytes.Length)
                                {
                                    throw new Exception(Localization.Properties.Resources.Components_TXT_MaxBufferSizeExceeded);
                                }
                                _dataFileStream.Seek(indexData.Offset, SeekOrigin.Begin);

                                _dataFileStream.Write(bytes, 0, bytes.Length);

                                _dataFileStream.Flush();
                            }
                            else
                            {
                                // we don't store entries if they're already present (extended data)
                            }
                        }
                        _indexIsModified = true;
                    }
                    else
                    {
                        retErr = EError.ReadingDataFileFailed;
                    }
                }
                finally
                {
                    if (KeepDataFileOpen == false)
                    {
                        CloseDataFile();
                    }
                }

                return retErr;
            }
        }

        public EError DeserializeEntry(string id, out string entry) 
        {
            return DeserializeEntry(id, null, out entry);
        }

        public EError DeserializeEntry(string id, string section, out string entry)
        {
            EError retErr = EError.None;

            lock (this)
            {
                // entry stays null on every error return.
                entry = null;

                if (string.IsNullOrEmpty(section) == true)
                {
                    section = DefaultSectionName;
                }

                FileStream fs = null;

                Dictionary<string, IndexData> hshSection;

                // Works only from the in-memory index, so StartDataAccess or a FileIndex passed in
                // must have filled it. A missing section or header gives SectionMissingInIndex,
                // and an unknown id gives IdMissingInIndex.
                if (FileIdx.IndexMap.TryGetValue(section, out hshSection) == false)
                {
                    return EError.SectionMissingInIndex;
                }

                IndexData indexDataSection;
                if (hshSection.TryGetValue(section, out indexDataSection) == false)
                {
                    return EError.SectionMissingInIndex;
                }

                IndexData indexData;

                if (hshSection.TryGetValue(id, out indexData) == false)
                {
                    return EError.IdMissingInIndex;
                }

                // an die Daten halten
                if (File.Exists(FileIdx.DataFile) == false)
                {
                    throw new Exception(string.Format(Localization.Properties.Resources.Components_TXT_FileAccessFailed, FileIdx.DataFile));
                }
                // A separate read-only stream. FileShare.ReadWrite lets it open while the write
                // stream in _dataFileStream is open, and that stream's FileShare.Read allows this.
                fs = new FileStream(FileIdx.DataFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);

                try
                {
                    if (fs != null)
                    {
                        // Reads exactly the recorded byte range. For a fixed-length entry this
                        // includes the padding, which GetString removes.
                        byte[] bytes = new byte[indexData.Length];

                        fs.Seek(indexData.Offset, SeekOrigin.Begin);
                        fs.Read(bytes, 0, bytes.Length);

                        entry = GetString(bytes);

                        fs.Close();
                    }
                }
                finally
                {
                    if (fs != null)
                    {
                        fs.Dispose();
                    }
                }
            }

            return retErr;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Rebuilds IndexMap from IndexList, where AddIndex keeps each section's entries directly
        /// after its header. An entry placed before any header would look up a null key and throw.
        /// </summary>
        private void ReadIndex()
        {
            try
            {
                // A missing index file counts as changed so that WriteIndex creates it. This check
                // runs before ReadIndexFile, so it also applies to a FileIndex passed in.
                if (File.Exists(FileIdx.IndexFile) == false)
                {
                    _indexIsModified = true;
                    // if the index is not there, we have to
                    // write the whole file in every case.
                    return;
                }

                if (ReadIndexFile == false)
                {
                    return;
                }

                using (FileStream indexFile = File.OpenRead(FileIdx.IndexFile))
                {
                    if (indexFile != null && indexFile.Length > 0)
                    {
                        // The whole file is read at once and deserialized from memory, with
                        // IndexDataBinder limiting which types may appear.
                        byte[] bytes = new byte[indexFile.Length];
                        indexFile.Read(bytes, 0, (int)indexFile.Length);

                        MemoryStream memStream = new MemoryStream(bytes);
                        BinaryFormatter formatter = new BinaryFormatter(null, new StreamingContext(StreamingContextStates.File));
                        formatter.Binder = new IndexDataBinder();

                        FileIdx.IndexList = (List<IndexData>)formatter.Deserialize(memStream);  //index

                        FileIdx.IndexMap = new Dictionary<string, Dictionary<string, IndexData>>();

                        // section holds the name of the last header seen, and each plain entry
                        // goes into that header's dictionary.
                        string section = null;

                        // build a map for faster access
                        foreach (IndexData item in FileIdx.IndexList)
                        {
                            if (item is SectionIndexData)
                            {
                                section = item.ID;
                                Dictionary<string, IndexData> hshSection = new Dictionary<string, IndexData>();
                                hshSection.Add(section, item);
                                FileIdx.IndexMap.Add(section, hshSection);
                            }
                            else
                            {
                                FileIdx.IndexMap[section].Add(item.ID, item);
                            }
                        }

                        // The index was just read, so nothing needs writing until an entry is
                        // serialized.
                        _indexIsModified = false;
                    }
                    else
                    {
                        // An empty index file clears the in-memory index and marks it as changed.
                        FileIdx.Reset();
                        _indexIsModified = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Every failure, including a type rejected by the binder, comes out as one
                // exception naming the index file, with the cause as its inner exception.
                throw new Exception(string.Format(Localization.Properties.Resources.Components_TXT_ReadingIndexFileFailed, FileIdx.IndexFile), ex);
            }
        }

        private void WriteIndex()
        {
            if (WriteIndexFile == false)
            {
                return;
            }

            // Nothing is written while the index is unchanged or empty, so an existing index file
            // is kept as it is.
            if (_indexIsModified == false || FileIdx.IndexList == null || FileIdx.IndexList.Count == 0)
            {
                return;
            }

            try
            {
                _indexIsModified = false;

                // The index file is replaced as a whole rather than updated.
                if (File.Exists(FileIdx.IndexFile))
                {
                    File.Delete(FileIdx.IndexFile);
                }

                FileStream indexFile = File.Create(FileIdx.IndexFile);
                MemoryStream memStream = new MemoryStream();
                BinaryFormatter formatter = new BinaryFormatter(null, new StreamingContext(StreamingContextStates.File));
                // Only IndexList is written. ReadIndex rebuilds IndexMap from it.
                formatter.Serialize(memStream, FileIdx.IndexList);
                byte[] bytes = memStream.GetBuffer();
                indexFile.Write(bytes, 0, bytes.Length);
                indexFile.Flush();
                indexFile.Close();
            }
            catch (Exception)
            {
                throw new Exception(string.Format(Localization.Properties.Resources.Components_TXT_WritingIndexFileFailed, FileIdx.IndexFile));
            }
        }

        private FileStream OpenDataFile(bool writeAccess)
        {
            // Reset first, so the field is null if opening fails.
            _dataFileStream = null;

            try
            {
                if (writeAccess == true)
                {
                    if (File.Exists(FileIdx.DataFile) == false)
                    {
                        _dataFileStream = new FileStream(FileIdx.DataFile, FileMode.Create, FileAccess.Write, FileShare.Read);
                    }
                    else
                    {
                        // OpenOrCreate keeps the existing content, so earlier entries stay at their
                        // indexed offsets.
                        _dataFileStream = new FileStream(FileIdx.DataFile, FileMode.OpenOrCreate, FileAccess.Write, FileShare.Read);
                    }
                }
                else
                {
                    // A missing file gives null here instead of an exception.
                    if (File.Exists(FileIdx.DataFile) == false)
                    {
                        _dataFileStream = null;
                    }
                    else
                    {
                        _dataFileStream = File.OpenRead(FileIdx.DataFile);
                    }
                }
            }
            catch (Exception)
            {
                _dataFileStream = null;
                // Any open error becomes one exception naming the data file.
                throw new Exception(string.Format(Localization.Properties.Resources.Components_TXT_OpeningDataFileFailed, FileIdx.DataFile));
            }

            return _dataFileStream;
        }

        private void CloseDataFile()
        {
            try
            {
                if (_dataFileStream != null)
                {
                    _dataFileStream.Close();
                    // Nulling the field makes a later SerializeEntry report ReadingDataFileFailed
                    // while KeepDataFileOpen is on.
                    _dataFileStream = null;
                }
            }
            catch (Exception)
            {
                throw new Exception(string.Format(Localization.Properties.Resources.Components_TXT_ClosingDataFileFailed, FileIdx.DataFile));
            }
        }

        private byte[] GetBytes(Dictionary<string, string> subEntries)
        {
            List<byte[]> bytesList = new List<byte[]>();

            // startPos counts value bytes only, so each o attribute is relative to the end of the
            // header. For example, {a:"xy", b:"z"} without fixed length, with one byte per
            // character, gives <idx n="a"l="2"o="0"n="b"l="1"o="2"/> followed by xyz.
            Int64 startPos = 0;
            StringBuilder sb = new StringBuilder();
            sb.Append("<idx ");

            foreach (KeyValuePair<string, string> subEntry in subEntries)
            {
                byte[] bytes = GetBytes(subEntry.Value);
                // Values that encode to no bytes are left out of both the header and the data.
                if (bytes != null && bytes.Length > 0)
                {
                    sb.Append("n=\"");
                    sb.Append(subEntry.Key);
                    sb.Append("\"");
                    sb.Append("l=\"");
                    sb.Append(bytes.Length);
                    sb.Append("\"");
                    sb.Append("o=\"");
                    sb.Append(startPos);
                    sb.Append("\"");

                    startPos += bytes.Length;
                    bytesList.Add(bytes);
                }
            }

            sb.Append("/>");

            // The header goes through the same GetBytes, so with fixed line length it is padded to
            // one line, and it throws if longer. Each value then also fills one line.
            byte[] bytesSection = GetBytes(sb.ToString());
            bytesList.Insert(0, bytesSection);

            // Header bytes come first, then the values in dictionary order, matching the offsets
            // written above.
            byte[] bytesEntry = new Byte[startPos + bytesSection.Length];

            Int64 idxBytesEntry = 0;
            foreach (byte[] byteArray in bytesList)
            {
                foreach (byte actByte in byteArray)
                {
                    bytesEntry[idxBytesEntry++] = actByte;
                }
            }

            return bytesEntry;
        }

        private byte[] GetBytes(string entry)
        {
            byte[] bytes = null;
            // Fixed mode always returns _lineLength bytes. Otherwise the length follows the
            // encoded text.
            if (UseFixLineLengthForDataFile == true)
            {
                bytes = new byte[_lineLength];
                ConvertToBytesWithConstantLength(entry, bytes);
            }
            else
            {
                bytes = CpiXmlConvert.ToBytes(entry, _encoding);
            }

            return bytes;
        }

        /// <summary>
        /// Pads the text to the buffer length and puts a newline in the last position. Text that
        /// leaves no room for the newline is refused.
        /// </summary>
        private void ConvertToBytesWithConstantLength(string str, byte[] bytes)
        {
            // Trailing \n and \r are removed first, so the line's own newline is the only one, and
            // newlines ending the text are lost.
            str = str.TrimEnd(NewLine);

            byte[] temp = CpiXmlConvert.ToBytes(str, _encoding);

            // Example with UTF-8 and 255 bytes: the text may use up to 254 bytes, and "abc" fills
            // bytes 0–2, spaces 3–253 and '\n' at 254.
            if (temp.Length > bytes.Length - NewLineAsBytes.Length)
            {
                throw new Exception(Localization.Properties.Resources.Components_TXT_MaxBufferSizeExceeded);
            }

            for (int i = 0; i < bytes.Length - NewLineAsBytes.Length; i++)
            {
                if (i < temp.Length)
                {
                    bytes[i] = temp[i];
                }
                else
                {
                    // The modulo repeats a multi-byte space. With Unicode each space is two bytes,
                    // so after 4 text bytes the padding alternates the space's two bytes from
                    // index 4 to 253, and the newline takes 254–255.
                    bytes[i] = SpaceAsBytes[(i - temp.Length) % SpaceAsBytes.Length];
                }
            }

            NewLineAsBytes.CopyTo(bytes, bytes.Length - NewLineAsBytes.Length);
        }

        private string GetString(byte[] bytes)
        {
            string res = CpiXmlConvert.ToString(bytes, _encoding);

            // Padding is undone by trimming newlines, then spaces, so text that ended in spaces
            // comes back without them.
            if (UseFixLineLengthForDataFile == true)
            {
                res = res.TrimEnd(NewLine);
                res = res.TrimEnd(' ');
            }

            return res;
        }

        #endregion

        /// <summary>
        /// Trimmed from entries in fixed mode, both on write and on read.
        /// </summary>
        static char[] NewLine = new char[] { '\n', '\r' };
        /// <summary>
        /// Padding and line-end bytes for fixed-length entries. Field initializers run before any
        /// constructor body, so these UTF-8 values are in place when Init replaces them for
        /// Unicode.
        /// </summary>
        byte[] SpaceAsBytes = Encoding.UTF8.GetBytes(" ");
        byte[] NewLineAsBytes = Encoding.UTF8.GetBytes("\n");
    }
}
