using System;
using System.Collections.Generic;
using System.Linq;
using CALBETO.Visual.Components.CPI;
using System.IO;
using System.IO.Compression;
using System.Text;


namespace CALBETO.Visual.Components.CPI.Common
{
    /// <summary>
    /// Static helpers that walk a container tree recursively; each call descends through
    /// Containers, so depth follows the nesting of the model.
    /// </summary>
    public static class Common
    {
        /// <summary>
        /// Gets the number of containers
        /// </summary>
        public static int CountContainers(IContainer c)
        {
            // Counts the direct children first, then adds every deeper level, so the root itself
            // is never counted; a root with two children each holding one child gives 2 + 1 + 1 =
            // 4.
            int count = c.Containers.Count();
            foreach (IContainer child in c.Containers)
            {
                count += CountContainers(child);
            }
            return count;
        }

        /// <summary>
        /// Counts the number of objects
        /// </summary>
        public static int CountObjects(IContainer c)
        {
            // Generic objects are counted here but are not collected by the GetGeometryObjects
            // overloads, so this count can exceed the length of those lists.
            int count = c.Objects3D.Count() + c.Objects2D.Count() + c.GenericObjects.Count();
            foreach (IContainer child in c.Containers)
            {
                count += CountObjects(child);
            }
            return count;
        }

        /// <summary>
        /// Builds list of all geometry objects
        /// </summary>
        public static void GetGeometryObjects(IContainer c, List<IGeometryObject> list)
        {
            // Children are visited before this container's own objects, so the list ends up
            // ordered deepest containers first, and within a container 3D objects come before 2D
            // objects.
            foreach (IContainer child in c.Containers)
            {
                GetGeometryObjects(child, list);
            }

            foreach (IObject3D obj3D in c.Objects3D)
            {
                list.Add(obj3D);
            }

            foreach (IObject2D obj2D in c.Objects2D)
            {
                list.Add(obj2D);
            }
        }

        /// <summary>
        /// Builds list of all geometry objects
        /// </summary>
        public static void GetGeometryObjects(IContainer c, Dictionary<string, IGeometryObject> map)
        {
            foreach (IContainer child in c.Containers)
            {
                GetGeometryObjects(child, map);
            }

            foreach (IGeometryObject obj3D in c.Objects3D)
            {
                // Dictionary.Add throws ArgumentException on a repeated ID, so every 3D and 2D
                // object in the whole tree must have a distinct ID, and the map passed in must not
                // already hold any of them.
                map.Add(obj3D.ID, obj3D);
            }

            foreach (IGeometryObject obj2D in c.Objects2D)
            {
                map.Add(obj2D.ID, obj2D);
            }
        }

        /// <summary>
        /// Builds list of all geometry objects and eventually also composites
        /// </summary>
        public static void GetGeometryObjects(IContainer c, Dictionary<string, ICpiObject> map, bool withComposites)
        {
            // The composite itself is keyed by its own ID in the same map as the geometry, so a
            // composite ID that equals an object ID throws on Add.
            if (c.IsComposite && withComposites)
            {
                map.Add(c.ID, c);
            }

            foreach (IContainer child in c.Containers)
            {
                GetGeometryObjects(child, map, withComposites);
            }

            foreach (IGeometryObject obj3D in c.Objects3D)
            {
                map.Add(obj3D.ID, obj3D);
            }

            foreach (IGeometryObject obj2D in c.Objects2D)
            {
                map.Add(obj2D.ID, obj2D);
            }
        }

        /// <summary>
        /// Builds list of all geometry objects and also composites
        /// </summary>
        public static void GetObjectsIncludingComposites(IContainer c, Dictionary<string, ICpiObject> map)
        {
            // Same walk as the overload with withComposites set to true.
            if (c.IsComposite)
            {
                map.Add(c.ID, c);
            }

            foreach (IContainer child in c.Containers)
            {
                GetObjectsIncludingComposites(child, map);
            }

            foreach (IGeometryObject obj3D in c.Objects3D)
            {
                map.Add(obj3D.ID, obj3D);
            }

            foreach (IGeometryObject obj2D in c.Objects2D)
            {
                map.Add(obj2D.ID, obj2D);
            }
        }

        /// <summary>
        /// Builds list of all containers
        /// </summary>
        public static void GetContainers(IContainer c, List<IContainer> list)
        {
            // The container is added before its children, so the list is in pre-order and its
            // first element is the starting container.
            list.Add(c);
            foreach (IContainer child in c.Containers)
            {
                GetContainers(child, list);
            }
        }

        /// <summary>
        /// Builds map of all containers
        /// </summary>
        public static void GetContainers(IContainer c, Dictionary<string, IContainer> map)
        {
            IContainer existingContainer = null;
            // Reaching the same container instance twice is tolerated and only added once; two
            // distinct instances that share an ID throw, because the map could keep only one of
            // them.
            if (!map.TryGetValue(c.ID, out existingContainer))
            {
                map.Add(c.ID, c);
            }
            else
            {
                if (c != existingContainer)
                {
                    throw new System.Exception("Invalid object model: 2 different containers with the same ID");
                }
            }
            foreach (IContainer child in c.Containers)
            {
                GetContainers(child, map);
            }
        }

        /// <summary>
        /// Checks if this container contains any geometry (this container, or its child containers)
        /// </summary>
        public static bool ContainsGeometry(IContainer c)
        {
            // Objects without vertices do not count as geometry, so a tree full of empty objects
            // returns false.
            foreach (IObject3D thisObject3D in c.Objects3D)
            {
                if (thisObject3D.VerticesCount > 0)
                {
                    return true;
                }
            }
            foreach (IObject2D thisObject2D in c.Objects2D)
            {
                if (thisObject2D.VerticesCount > 0)
                {
                    return true;
                }
            }

            foreach (IContainer child in c.Containers)
            {
                if (ContainsGeometry(child))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Searches the geometry object in the root container
        /// </summary>
        public static bool LookForGeometryObjectInRootContainer(IRootContainer rc, IGeometryObject obj)
        {
            // Only the top-level containers are searched; objects held directly by the root
            // container are not checked here.
            foreach (IContainer container in rc.Containers)
            {
                if (LookForGeometryObjectInContainer(container, obj))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Look after container in a root container
        /// </summary>
        public static bool LookForContainerInRootContainer(IRootContainer rc, IContainer obj)
        {
            foreach (IContainer container in rc.Containers)
            {
                if (LookForContainerInContainer(container, obj))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Matches by reference equality, not by ID, so an equal copy with the same ID is not
        /// found.
        /// </summary>
        private static bool LookForGeometryObjectInContainer(IContainer c, IGeometryObject obj)
        {
            // first loop-up in subobjects
            foreach (IGeometryObject thisObject2D in c.Objects2D)
            {
                if (thisObject2D == obj) return true;
            }
            foreach (IGeometryObject thisObject3D in c.Objects3D)
            {
                if (thisObject3D == obj) return true;
            }
            foreach (IContainer container in c.Containers)
            {
                if (LookForGeometryObjectInContainer(container, obj))
                {
                    return true;
                }
            }
            return false;
        }

        private static bool LookForContainerInContainer(IContainer c, IContainer obj)
        {
            // Reference comparison: only the same instance counts as found.
            if (c == obj) return true;
            foreach (IContainer container in c.Containers)
            {
                if (LookForContainerInContainer(container, obj))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Compresses the given string
        /// </summary>
        public static byte[] Compress(string theData)
        {
            if (theData != null)
            {
                byte[] byteArray = System.Text.Encoding.UTF8.GetBytes(theData);
                return Compress(byteArray);
            }
            return null;
        }

        /// <summary>
        /// Compress string
        /// </summary>
        public static string CompressToString(string theData)
        {
            if (theData != null)
            {
                byte[] byteArray = System.Text.Encoding.UTF8.GetBytes(theData);
                byte[] compressed = Compress(byteArray);
                // The GZip output is arbitrary binary, so it is returned as Base64 text, which
                // Convert.FromBase64String turns back into the compressed bytes.
                return System.Convert.ToBase64String(compressed);
            }
            return null;
        }

        /// <summary>
        /// Compresses the given byte array
        /// </summary>
        public static byte[] Compress(byte[] theArray)
        {
            if (theArray != null)
            {
                using (MemoryStream memStream = new MemoryStream())
                {
                    // leaveOpen is true so memStream stays usable after the GZip stream is
                    // disposed; disposing the GZip stream is what flushes the final block and
                    // footer, so ToArray must come after it.
                    using (GZipStream zip = new GZipStream(memStream, CompressionMode.Compress, true))
                        zip.Write(theArray, 0, theArray.Length);

                    return memStream.ToArray();
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Decompresses the given byte array
        /// </summary>
        public static string DecompressToString(byte[] theArray)
        {
            byte[] byteArray = Decompress(theArray);
            return System.Text.Encoding.UTF8.GetString(byteArray);
        }

        /// <summary>
        /// Decompresses the given byte array
        /// </summary>
        public static byte[] Decompress(byte[] theArray)
        {
            // A null array makes the MemoryStream constructor throw ArgumentNullException; unlike
            // Compress there is no null pass-through here.
            byte[] returnArray = theArray;
            using (MemoryStream memStream = new MemoryStream(returnArray))
            {
                using (GZipStream zip = new GZipStream(memStream, CompressionMode.Decompress, true))
                    returnArray = ReadAllBytes(zip);
            }
            return returnArray;
        }

        /// <summary>
        /// read all bytes from a gzip stream
        /// </summary>
        private static byte[] ReadAllBytes(GZipStream zip)
        {
            const int bufferLengthInBytes = 32000;
            byte[] buffer = new byte[bufferLengthInBytes];

            int offset = 0;
            int read = 0;
            int totalRead = 0;

            do
            {
                // Ensures there is room for a full read of bufferLengthInBytes after the bytes
                // already read; the buffer doubles, so 32000 grows to 64000, then 128000, and so
                // on.
                if (buffer.Length < totalRead + bufferLengthInBytes)
                {
                    byte[] arrayNewArray = new byte[buffer.Length * 2];
                    System.Array.Copy(buffer, arrayNewArray, buffer.Length);
                    buffer = arrayNewArray;
                }

                // offset and totalRead always move together, so each read appends directly after
                // the data already in the buffer; the loop stops on the first read that returns 0.
                read = zip.Read(buffer, offset, bufferLengthInBytes);

                offset += read;
                totalRead += read;

            } while (read > 0);

            // The buffer is usually larger than the data, so only the first totalRead bytes are
            // copied into the result.
            byte[] ret = new byte[totalRead];
            System.Array.Copy(buffer, ret, totalRead);

            return ret;
        }

        /// <summary>
        /// Finds the index of the first entry of a object with the given ID in the given sorted list
        /// The list has to be sorted by the field ObjID
        /// Returns -1 if nothing found
        /// </summary>
        public static int GetFirstIndexOfObjectProperties(List<IProperty> sortedPropertyList, string objectId)
        {
            // find first one
            if (sortedPropertyList.Count > 0)
            {
                // Index 0 is already the first entry for the ID, so no search is needed.
                if (sortedPropertyList[0].ObjID == objectId)
                {
                    // early return
                    return 0;
                }

                // The binary search lands on any entry with the ID, not necessarily the first one,
                // so the loop below walks backward to the start of the run.
                int index = GetIndexOfPropertyInRange(sortedPropertyList, objectId, 0, sortedPropertyList.Count - 1);
                if (index >= 0)
                {
                    for (int i = index - 1; i >= 0; i--)
                    {
                        if (sortedPropertyList[i].ObjID != objectId)
                        {
                            return i + 1;
                        }
                    }
                    // Reached only when the run reaches back to index 0, so the walk found no
                    // different ID before it.
                    return index;
                }
            }
            return -1;
        }

        /// <summary>
        /// Finds the index of a property with the given ID and name in the given sorted list
        /// The list has to be sorted by the field ObjID
        /// Returns -1 if nothing found
        /// </summary>
        public static int GetIndexOfProperty(List<IProperty> sortedPropertyList, string objectId, string propertyName)
        {
            // find first one
            if (sortedPropertyList.Count > 0)
            {
                // The search can hit anywhere within the run of entries sharing the ID; the name
                // is then looked for forward to the end of the run and backward to its start.
                int index = GetIndexOfPropertyInRange(sortedPropertyList, objectId, 0, sortedPropertyList.Count - 1);
                if (index >= 0)
                {
                    // coming from found element
                    for (int i = index; i < sortedPropertyList.Count; i++)
                    {
                        if (sortedPropertyList[i].ObjID == objectId && sortedPropertyList[i].Name == propertyName)
                        {
                            return i;
                        }
                        else if (sortedPropertyList[i].ObjID != objectId)
                        {
                            // early return: nothing found
                            break;
                        }
                    }

                    // and actually we need to go backward
                    for (int i = index - 1; i >= 0; i--)
                    {
                        if (sortedPropertyList[i].ObjID == objectId && sortedPropertyList[i].Name == propertyName)
                        {
                            return i;
                        }
                        else if (sortedPropertyList[i].ObjID != objectId)
                        {
                            // early return: nothing found
                            break;
                        }
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Binary search in the list for a property with the given object ID
        /// The list has to be sorted by the field ObjID
        /// Returns -1 if nothing found
        /// </summary>
        public static int GetIndexOfPropertyInRange(List<IProperty> sortedPropertyList, string propertyID, int iLow, int iHigh)
        {
            // An empty range means the ID is not present.
            if (iHigh < iLow)
            {
                return -1;
            }
            // Written as iLow plus half the span rather than the sum halved, so the sum of two
            // large indices cannot overflow int.
            int midIdx = iLow + (iHigh - iLow) / 2;
            // Uses the culture-sensitive string.CompareTo, so the list has to be sorted with the
            // same ordering, such as PropertyComparer, for the search to work.
            if (sortedPropertyList[midIdx].ObjID.CompareTo(propertyID) > 0)
            {
                return GetIndexOfPropertyInRange(sortedPropertyList, propertyID, iLow, midIdx - 1);
            }
            else if (sortedPropertyList[midIdx].ObjID.CompareTo(propertyID) < 0)
            {
                return GetIndexOfPropertyInRange(sortedPropertyList, propertyID, midIdx + 1, iHigh);
            }
            else
            {
                return midIdx;
            }
        }

        /// <summary>
        /// Binary search in the list for the insert position for the given property
        /// The list has to be sorted by the field ObjID
        /// </summary>
        private static int GetInsertionIndexOfPropertyInRange(List<IProperty> sortedPropertyList, IProperty property, int iLow, int iHigh)
        {
            // With the starting range 0..Count-1 this is reached only if the list is empty.
            if (iHigh < iLow)
            {
                return sortedPropertyList.Count;
            }
            int midIdx = iLow + (iHigh - iLow) / 2;
            // only index can be smaller than iLow
            if (iHigh > iLow)
            {
                if (sortedPropertyList[midIdx].ObjID.CompareTo(property.ObjID) > 0)
                {
                    if (iLow < midIdx)
                    {
                        return GetInsertionIndexOfPropertyInRange(sortedPropertyList, property, iLow, midIdx - 1);
                    }
                }
                else if (sortedPropertyList[midIdx].ObjID.CompareTo(property.ObjID) < 0)
                {
                    // only index can be bigger than iHigh
                    if (iHigh > midIdx)
                    {
                        return GetInsertionIndexOfPropertyInRange(sortedPropertyList, property, midIdx + 1, iHigh);
                    }
                }
            }
            // Here midIdx is the last element looked at, and the new property goes directly before
            // or after it by ObjID.
            if (sortedPropertyList[midIdx].ObjID.CompareTo(property.ObjID) > 0)
            {
                // insert before last index
                return midIdx;
            }
            else if (sortedPropertyList[midIdx].ObjID.CompareTo(property.ObjID) < 0)
            {
                // insert after
                return midIdx + 1;
            }
            else
            {
                // now we have to check forward and backward if there is already an entry with same name..
                int idxInsertWhenNoDuplicate = -1;
                // Walks to the end of the run with the same ID; the first different ID marks the
                // insertion point, so a new name is appended after the existing entries of that
                // ID.
                for (int i = midIdx; i < sortedPropertyList.Count; i++)
                {
                    if (sortedPropertyList[i].ObjID != property.ObjID)
                    {
                        idxInsertWhenNoDuplicate = i;
                        break;
                    }
                    else if (sortedPropertyList[i].ObjID == property.ObjID && sortedPropertyList[i].Name == property.Name)
                    {
                        // not possible
                        return -1;
                    }
                }
                // and actually we need to go backward
                if (midIdx > 0)
                {
                    for (int i = midIdx - 1; i >= 0; i--)
                    {
                        if (sortedPropertyList[i].ObjID != property.ObjID)
                        {
                            // early return: nothing found
                            break;
                        }
                        else if (sortedPropertyList[i].ObjID == property.ObjID && sortedPropertyList[i].Name == property.Name)
                        {
                            // not possible
                            return -1;
                        }
                    }
                }
                // The run reaches to the end of the list, so the new property is appended.
                if (idxInsertWhenNoDuplicate == -1)
                {
                    return sortedPropertyList.Count;
                }
                return idxInsertWhenNoDuplicate;
            }
        }

        /// <summary>
        /// Insert the property in the list
        /// The list has to be sorted by the field ObjID
        /// Return false if failed to insert (e.g. duplicate entry)
        /// </summary>
        public static bool InsertPropertySortedById(List<IProperty> sortedPropertyList, IProperty newProperty)
        {
            // Locks on the list instance itself; other code touching the same list is kept out
            // only if it locks the same object.
            lock (sortedPropertyList)
            {
                // insert at right position
                if (sortedPropertyList.Count > 0)
                {
                    // A return of -1 means an entry with the same ObjID and Name already exists,
                    // and the method then returns false without inserting.
                    int insertIdx = GetInsertionIndexOfPropertyInRange(sortedPropertyList, newProperty, 0, sortedPropertyList.Count - 1);
                    if (insertIdx >= 0)
                    {
                        sortedPropertyList.Insert(insertIdx, newProperty);
                        return true;
                    }
                }
                else
                {
                    sortedPropertyList.Add(newProperty);
                    return true;
                }
            }

            return false;
        }

    } // class
} // namespace
