/*
 * Plain fields for a performance factor group: ID, Name, Desc.
 */
using System;

namespace CALBETO.Visual.Components.CPI
{
    public class PerformanceFactorGroupProperties
    {
        public String ID;
        public String Name;
        public String Desc;
    }
}
