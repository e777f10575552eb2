/*
 * Plain data holder carrying a Sim4D section's version text.
 */
using System;

namespace CALBETO.Visual.Components.CPI
{
    public class CpiSim4DSectionProperties
    {
        public String Version;
    }
}
