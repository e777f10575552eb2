using System.Collections.Generic;

namespace CALBETO.Visual.Components.CPI
{
    /// <summary>
    /// Container Properties implementation class. This is a simple data holder.
    /// </summary>
    public class BsItemProperties
    {
        // -----------------------------------------------------
        // Name:    ExternalID
        // Type:    System.string
        // -----------------------------------------------------
        public string ExternalId = null;
        // -----------------------------------------------------
        // Name:    Name
        // Type:    System.string
        // -----------------------------------------------------
        public string Name = null;
        // -----------------------------------------------------
        // Name:    BsItemTypeID
        // Type:    System.string
        // -----------------------------------------------------
        public string TypeID = null;
        // -----------------------------------------------------
        // Name:    RefID
        // Type:    System.string
        // -----------------------------------------------------
        public string RefID = null;
        // -----------------------------------------------------
        // Name:    SetObjectIDs
        // Type:    List<System.string>
        // Desc:    objectIDs of the assigned sets
        // -----------------------------------------------------
        public List<string> BsSets = null;
    }
}
