/*
 * Declares the shared limits, defaults and plain property holders for the CPI components. The
 * constant classes give maximum text lengths and default flag or state values. The field-only
 * classes carry the values for contexts, sets, views and sections as public, mutable fields with
 * no validation.
 */
using System.Collections.Generic;

namespace CALBETO.Visual.Components.CPI
{
    #region EffortMaxLength

    public class EffortMaxLength
    {
        public const int Unit = 50;
    }
    #endregion EffortMaxLength

    #region Sets

    public class SetProperties
    {
        public string ExternalId;
        public string Name;
        public string ContentType;
        public string Type;
        /// <summary>
        /// Both lists start empty rather than null, so a new instance can take ids straight away,
        /// while the string fields start null.
        /// </summary>
        public List<string> Ids = new List<string>();
        public List<string> UnusedIds = new List<string>();
        public string Rule;
    }

    public class SetMaxLength
    {
        public const int Name = 255;
        public const int ContentType = 20;
    }

    #endregion Sets

    #region Formula

    public class FormulaMaxLength
    {
        public const int Var = 50;
    }
    #endregion Formula

    #region Property

    public class PropertySectionProperties
    {
        public string Version;
    }

    #endregion Property

    #region CPI

    public class CpiContextProperties
    {
        public string Description;
        public string ProjectId;
        public string CreatedBy;
        /// <summary>
        /// Kept as a string, like every field in this class; nothing here parses or checks it.
        /// </summary>
        public string CreatedDate;
        public string SourceApp;
        public string SourceFormat;
        public string CPIVersion;
        public string CpiFileName;
        public string OriginFileName;
        public string ChangedBy;
    }
    #endregion CPI

    #region View

    public class ViewProperties
    {
        public string ViewData;
        public string ID;
        public string Name;
        /// <summary>
        /// Defaults to false, the same value DefaultView.CURRENT holds.
        /// </summary>
        public bool Current;
        public string Thumbnail;
    }

    public class DefaultView
    {
        public const bool CURRENT = false;
    }

    public class DefaultLight
    {
        public const bool OFF = false;
    }
    #endregion View

    #region Object2d

    public class DefaultObject2D
    {
        public const bool NEGATIVE = false;
    }
    #endregion Object2d

    #region Clash

    public class ClashMaxLength
    {
        public const int Key = 5;
    }

    public class DefaultClash
    {
        /// <summary>
        /// An enum value is a compile-time constant, so it can be a const; the default state is
        /// New.
        /// </summary>
        public const EClashState CLASHSTATE = EClashState.New;
    }
    #endregion Clash

    #region Activity

    public class ActivitySectionProperties
    {
        public string Version;
    }
    #endregion Activity

    #region Note

    public class NoteMaxLength
    {
        public const int Author = 50;
        public const int Text = 255;
    }
    #endregion Note

    #region Fit

    public class CpiFitSectionProperties
    {
        public string Version;
    }
    #endregion Fit
}
