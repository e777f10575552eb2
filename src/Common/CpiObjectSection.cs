/*
 * Holds an object tree as a list of root containers and answers queries over it: counts, flat
 * lists and ID maps of containers and geometry objects, and presence checks. Each query walks
 * every root's top-level containers through the Common helpers. Beside the tree sits an optional
 * object cache keyed by object ID; it is created on first registration and dropped again when it
 * empties or is cleaned up. The UseObjectCache flag decides whether cached objects can be removed
 * without force and whether the cache counts toward ContainsGeometry and IsEmpty. The constructor
 * creates the set, property and material subsections.
 */
using System.Collections.Generic;
using System.Linq;

namespace CALBETO.Visual.Components.CPI.Common
{
    public class CpiObjectSection : CpiSection, ICpiObjectSection
    {

        /// <summary>
        /// Null until RegisterCacheObject first runs, and set back to null by CleanUp or when the
        /// last entry is unregistered, so every reader checks for null.
        /// </summary>
        private Dictionary<string, ICpiObject> _objectCache;

        public bool UseObjectCache
        {
            get;
            set;
        }

        public CpiObjectSection()
            : base()
        {
            // The cache starts unprotected: until this flag is set, CleanUp and
            // UnRegisterCacheObject remove cached objects even when force is false.
            this.UseObjectCache = false;
            InitSetSection();
            InitPropertySection();
            InitMaterialSection();
        }

        #region ICpiObjectSection Members

        #region ICpiRootContainerSection members
        private List<IRootContainer> _rootContainers = new List<IRootContainer>();

        public void AddRootContainer(IRootContainer rootContainer)
        {
            _rootContainers.Add(rootContainer);
        }

        /// <summary>
        /// Each top-level container counts itself once, plus the number Common.CountContainers
        /// returns for it; roots themselves are not counted. For example, two roots with one
        /// top-level container each, where the helper returns 2 for each, give 1+2+1+2 = 6.
        /// </summary>
        public int CountContainers()
        {
            int count = 0;
            foreach (IRootContainer rootContainer in _rootContainers)
            {
                foreach (IContainer cont in rootContainer.Containers)
                {
                    count++;
                    count += Common.CountContainers(cont);
                }
            }
            return count;
        }
        public int CountObjects()
        {
            int count = 0;
            foreach (IRootContainer rootContainer in _rootContainers)
            {
                foreach (IContainer cont in rootContainer.Containers)
                {
                    count += Common.CountObjects(cont);
                }

            }
            return count;
        }

        public List<IGeometryObject> GetGeometryObjects()
        {
            List<IGeometryObject> retList = new List<IGeometryObject>();
            foreach (IRootContainer rootContainer in _rootContainers)
            {
                foreach (IContainer cont in rootContainer.Containers)
                {
                    Common.GetGeometryObjects(cont, retList);
                }
            }
            return retList;
        }

        public Dictionary<string, IGeometryObject> GetGeometryObjectsWithIds()
        {
            Dictionary<string, IGeometryObject> retMap = new Dictionary<string, IGeometryObject>();
            foreach (IRootContainer rootContainer in _rootContainers)
            {
                foreach (IContainer cont in rootContainer.Containers)
                {
                    Common.GetGeometryObjects(cont, retMap);
                }
            }
            return retMap;
        }

        public Dictionary<string, ICpiObject> GetObjectsWithIds()
        {
            Dictionary<string, ICpiObject> retMap = new Dictionary<string, ICpiObject>();
            foreach (IRootContainer rootContainer in _rootContainers)
            {
                foreach (IContainer cont in rootContainer.Containers)
                {
                    Common.GetObjectsIncludingComposites(cont, retMap);
                }
            }
            return retMap;
        }

        public Dictionary<string, ICpiObject> GetGeometryObjectsWithIds(bool withComposites)
        {
            Dictionary<string, ICpiObject> retMap = new Dictionary<string, ICpiObject>();
            foreach (IRootContainer rootContainer in _rootContainers)
            {
                foreach (IContainer cont in rootContainer.Containers)
                {
                    Common.GetGeometryObjects(cont, retMap, withComposites);
                }
            }
            return retMap;
        }

        /// <summary>
        /// With hasAll true the result is true only if every requested ID is in the map; with
        /// hasAll false it is true as soon as one is. For example, with map keys {a, b} and ids [a,
        /// c], hasAll true returns false on reaching c, while hasAll false returns true on reaching
        /// a. An empty map gives false in both modes, and empty ids with a non-empty map give the
        /// value of hasAll.
        /// </summary>
        public bool HasGeometryObjects(IEnumerable<string> objectIds, bool withComposites, bool hasAll)
        {
            // The whole map is rebuilt on each call, so every check costs a full tree walk.
            Dictionary<string, ICpiObject> geomMap = this.GetGeometryObjectsWithIds(withComposites);
            if (geomMap.Count == 0)
            {
                return false;
            }
            foreach (string objId in objectIds)
            {
                if (hasAll)
                {
                    if (!geomMap.ContainsKey(objId))
                    {
                        return false;
                    }
                }
                else
                {
                    if (geomMap.ContainsKey(objId))
                    {
                        return true;
                    }
                }
            }
            return hasAll;
        }

        public List<IContainer> GetContainers()
        {
            List<IContainer> retList = new List<IContainer>();
            foreach (IRootContainer rootContainer in _rootContainers)
            {
                foreach (IContainer cont in rootContainer.Containers)
                {
                    Common.GetContainers(cont, retList);
                }
            }
            return retList;
        }

        /// <summary>
        /// Fills the caller's dictionary instead of returning a new one, so entries already in the
        /// map stay there.
        /// </summary>
        public void GetContainers(Dictionary<string, IContainer> map)
        {
            foreach (IRootContainer rootContainer in _rootContainers)
            {
                foreach (IContainer cont in rootContainer.Containers)
                {
                    Common.GetContainers(cont, map);
                }
            }
        }

        /// <summary>
        /// Cached objects count as geometry only while UseObjectCache is set, whatever those cached
        /// objects are.
        /// </summary>
        public bool ContainsGeometry()
        {
            foreach (IRootContainer rootContainer in _rootContainers)
            {
                foreach (IContainer cont in rootContainer.Containers)
                {
                    if (Common.ContainsGeometry(cont))
                    {
                        return true;
                    }
                }
            }
            if (this.UseObjectCache && _objectCache != null && _objectCache.Count > 0)
            {
                return true;
            }
            return false;
        }

        public string Unit
        {
            get;
            set;
        }

        public IEnumerable<IRootContainer> RootContainers
        {
            get
            {
                // Reflects the live list, so adding a root while a caller is enumerating this
                // sequence makes the enumeration fail.
                return _rootContainers.Cast<IRootContainer>();
            }
        }

        public int RootContainersCount
        {
            get 
            {
                return _rootContainers.Count;
            }
        }
        #endregion

        #endregion

        #region CpiSection implementation

        /// <summary>
        /// A root counts only if it holds at least one container, so empty roots alone leave the
        /// section empty.
        /// </summary>
        public override bool IsEmpty()
        {
            foreach (IRootContainer rootContainer in _rootContainers)
            {
                if (rootContainer.ContainersCount > 0)
                {
                    return false;
                }
            }
            if (this.UseObjectCache && _objectCache != null && _objectCache.Count > 0)
            {
                return false;
            }
            return base.IsEmpty();
        }

        #endregion

        #region ICpiObjectSection members
        /// <summary>
        /// Keeps the cache while UseObjectCache is set unless force is true; otherwise drops all
        /// cached entries at once.
        /// </summary>
        public void CleanUp(bool force)
        {
            if (force || !this.UseObjectCache)
            {
                _objectCache = null;
            }
        }

        public int CachedObjectsCount
        {
            get 
            {
                if (_objectCache == null) 
                {
                    return 0;
                }
                return _objectCache.Count;
            }
        }

        /// <summary>
        /// Returns null rather than an empty sequence when no cache exists, including after the
        /// last object has been unregistered.
        /// </summary>
        public IEnumerable<ICpiObject> CachedObjects
        {
            get 
            {
                if (_objectCache != null)
                {
                    return _objectCache.Values;
                }
                return null;
            }
        }

        public ICpiObject FindCachedObject(string objId)
        {
            if (_objectCache != null)
            {
                ICpiObject retObj = null;
                if (_objectCache.TryGetValue(objId, out retObj))
                {
                    return retObj;
                }
            }
            return null;
        }

        /// <summary>
        /// The cache is keyed by object ID, and Dictionary.Add throws if an object with the same ID
        /// is already registered.
        /// </summary>
        public void RegisterCacheObject(ICpiObject cpiObj)
        {
            if (_objectCache == null)
            {
                _objectCache = new Dictionary<string, ICpiObject>();
            }
            _objectCache.Add(cpiObj.ID, cpiObj);
        }

        public ICpiObject UnRegisterCacheObject(string id)
        {
            return this.UnRegisterCacheObject(id, false);
        }

        /// <summary>
        /// The found object is returned even when it is kept, which happens when UseObjectCache is
        /// set and force is false, so a non-null result does not mean it was removed. Emptying the
        /// cache resets it to null.
        /// </summary>
        public ICpiObject UnRegisterCacheObject(string id, bool force)
        {
            if (_objectCache == null)
            {
                return null;
            }
            ICpiObject cpiObj = null;
            if (_objectCache.TryGetValue(id, out cpiObj))
            {
                if (force || !this.UseObjectCache)
                {
                    _objectCache.Remove(id);
                    if (_objectCache.Count == 0)
                    {
                        _objectCache = null;
                    }
                }
            }
            return cpiObj;
        }
        #endregion



        #region ICpiValidator members

        /// <summary>
        /// Beyond the inherited subsection checks, only root containers are validated here; the
        /// cache is not.
        /// </summary>
        public override bool IsValid(ValidationContext context)
        {
            bool isValid = true;
            isValid &= base.IsValid(context);
            foreach (IRootContainer rc in RootContainers)
            {
                isValid &= rc.IsValid(context);
            }
            return isValid;
        }

        #endregion     
   
    }
}
