
/*
 * Holds two colours, RgbTop and RgbBottom, for the top and bottom of the window.
 */
namespace CALBETO.Visual.Components.CPI
{
	public interface IWindowColor
	{
		IColor RgbTop { get; set; }
		IColor RgbBottom { get; set; }
	};
}
