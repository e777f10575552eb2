/*
 * Visualisation constants and data: visible by default, type text limited to 20 characters.
 */
using System;
namespace CALBETO.Visual.Components.CPI
{
	public class DefaultVisualisationState
	{
		public const Boolean VISIBLE = true;
	}

	public class VisualisationTypeProperties
	{
		public String ID;
		public EVisualisationType Type;

		public String visStateData;

	}

	public class VisualisationTypeMaxLength
	{
		public const int Type = 20;
	}
}
