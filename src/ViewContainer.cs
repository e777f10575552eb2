using System;

namespace CALBETO.Visual.Components.CPI
{
    /// <summary>
    /// Defines all view container properties. Use this class as storage for intermediate values.
    /// </summary>
    public class ViewContainerProperties
    {
        /// <summary>
        /// Unique name of the view container. The name was used as look up.
        /// </summary>
        public string ID;
        /// <summary>
        /// Name of the view container.
        /// </summary>
        public string Name;
    }

    /// <summary>
    /// Defines properties of default camera values. 
    /// </summary>
    public class DefaultCamera
    {
        /// <summary>
        /// The aspectratio value of the camera.
        /// </summary>
        public const double ASPECTRATIO = 1;
        /// <summary>
        /// String literal to represent the value of perspective projection.
        /// </summary>
        public const string PROJTYPE = "perspective";
    }
}
