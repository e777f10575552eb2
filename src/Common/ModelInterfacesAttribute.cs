using System;

namespace CALBETO.Visual.Components.CPI.Common
{
    /// <summary>
    /// ModelInterfacesAttribute
    /// </summary>
    [AttributeUsage(AttributeTargets.Interface)]
    public class ModelInterfacesAttribute : Attribute
    {
        /// <summary>
        /// constructor
        /// </summary>
        public ModelInterfacesAttribute()
        {
            // All three flags start false, so an interface marked with the parameterless form opts
            // into nothing until a named property sets it.
            Persistence = false;
            PersistenceData = false;
            PostInit = false;
        }

        /// <summary>
        /// constructor with persistence
        /// </summary>
        /// <param name="persistence">if support persistence</param>
        public ModelInterfacesAttribute(bool persistence) : this()
        {
            // Chaining to this() resets every flag to false first, so only Persistence differs;
            // PersistenceData and PostInit still need named arguments.
            Persistence = persistence;
        }

        /// <summary>
        /// Model Object discription
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// If support persistence
        /// </summary>
        public bool Persistence { get; set; }

        /// <summary>
        /// If support persistence data
        /// </summary>
        public bool PersistenceData { get; set; }

        /// <summary>
        /// Indicate if need to be post initialized
        /// </summary>
        public bool PostInit { get; set; }
    }
}
