/*
 * Declares a view with a current flag, a thumbnail, a camera and a background colour. Its lights
 * and IClpPlane planes are each kept as collections with add and remove methods.
 */
using System;
using System.Collections.Generic;
using CALBETO.Visual.Components.CPI.Common;

namespace CALBETO.Visual.Components.CPI
{
	[ModelInterfaces(true)]
	public interface IView : ICpiObject
	{
		Boolean Current { get; set; }
		String Thumbnail { get; set; }
		ICamera Camera { get; set; }

		IEnumerable<ILight> Lights { get; }
		void AddLight(ILight light);
		void RemoveLight(ILight light);

		IColor BgColor { get; set; }

		IEnumerable<IClpPlane> Planes { get; }
		void AddPlane(IClpPlane plane);
		void RemovePlane(IClpPlane plane);

	}
}
