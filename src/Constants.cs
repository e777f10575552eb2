/*
 * IntersectionListProperties holds optional intersection-list settings as nullable fields,
 * DefaultIntersectionList offers constant default values for the same three settings, and
 * IntersectionListMaxLength bounds the length of the unit string.
 */
namespace CALBETO.Visual.Components.CPI
{
    public class IntersectionListProperties
    {
        public double? Eps;
        public string Unit;
        public bool? Sym;
        public IntersectionListProperties()
        {
        }
    }

    public class DefaultIntersectionList
    {
        public const double EPS = 1e-4;
        public const string UINT = "m";
        public const bool SYM = true;
        public DefaultIntersectionList()
        {
        }
    }

    public class IntersectionListMaxLength
    {
        public const int Unit = 50; // must equals to value in DB table RR_IL
        public IntersectionListMaxLength()
        {
        }
    }
}
