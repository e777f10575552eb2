using CALBETO.Visual.Components.CPI.Common;
using CALBETO.Visual.Components.CPI.Core;

namespace CALBETO.Visual.Components.CPI
{
	/// <summary>
	/// Represents the material node of the class diagram
	/// </summary>
	[ModelInterfaces(true)]
	public interface IMaterial : ICpiObject
	{
		/// <summary>
		/// Represents the ambient property.
		/// </summary>
		/// <returns>Gets or sets the value of the ambient property.</returns>
		IColor Ambient { get; set; }

		/// <summary>
		/// Represents the diffuse property.
		/// </summary>
		/// <returns>Gets or sets the value of the diffuse property.</returns>
		IColor Diffuse { get; set; }

		/// <summary>
		/// Represents the specular property.
		/// </summary>
		/// <returns>Gets or sets the value of the specular property.</returns>
		IColor Specular { get; set; }

		/// <summary>
		/// Represents the transparency property. The value should be in the range of 0 to 1, but due to
		/// some error's, this attribute gets the value 10 if only a few porgrams use the material element.
		/// </summary>
		/// <returns>Gets or sets the value of the transparency property, as a floating point value.</returns>
		float Transparency { get; set; }

		/// <summary>
		/// Represents the shininess property.
		/// </summary>
		/// <returns>Gets or sets the value of the shininess property, as a floating point value.</returns>
		float Shininess { get; set; }

        /// <summary>
        /// Represents the texture filename property.
        /// </summary>
        /// <returns>Gets or sets the value of the texture filename property, as a string value.</returns>
        string TextureFilename { get; set; }
	}
}
