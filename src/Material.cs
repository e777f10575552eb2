namespace CALBETO.Visual.Components.CPI
{
    /// <summary>
    /// Defines all texture coordinates. Use this class as storage for intermediate values.
    /// </summary>
    public class TextureCoordinates
    {
        /// <summary>
        /// U and V follow the usual texture mapping axes; no range is checked here.
        /// </summary>
        public float U;
        public float V;
    }

    /// <summary>
    /// Describes all material properties. Use this class as storage for intermediate values.
    /// </summary>
    public class MaterialProperties
    {
        public string TextureFileName;
        public string ExternalId;
        public string Name;
        public string Ambient;
        public string Diffuse;
        public string Specular;
        /// <summary>
        /// Stored as given; no range check on transparency or shininess here.
        /// </summary>
        public float Transparency;
        public float Shininess;
    }

    /// <summary>
    /// Defines all text element max lengths for a material object. 
    /// </summary>
    public class MaterialMaxLength
    {
        /// <summary>
        /// Maximal length of name property.
        /// </summary>
        public const int Name = 255;
        /// <summary>
        /// Maximal length of texture filename property.
        /// </summary>
        public const int TextureFilename = 255;
    }
}
