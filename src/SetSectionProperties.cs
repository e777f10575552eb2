/*
 * Data holder carrying only a version string for a set section.
 */
using System;

namespace CALBETO.Visual.Components.CPI
{
    public class SetSectionProperties
    {
        public string Version;
    }
}
