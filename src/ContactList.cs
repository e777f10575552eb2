using System;

namespace CALBETO.Visual.Components.CPI
{
    /// <summary>
    /// ContactList properties
    /// </summary>
    public class ContactListProperties
    {
        // -----------------------------------------------------
        // Name:    Eps
        // Type:    System.double
        // -----------------------------------------------------
        public double? Eps = null;
        // -----------------------------------------------------
        // Name:    Unit
        // Type:    System.string
        // -----------------------------------------------------
        public string Unit = null;
        // -----------------------------------------------------
        // Name:    Sym
        // Type:    System.bool
        // -----------------------------------------------------
        public bool? Sym = null;

    }

    /// <summary>
    /// Implements default values for ContactList
    /// </summary>
    public class DefaultContactList
    {

        /// <summary>
        /// Defaults used for ContactList values that are left null.
        /// </summary>
        public const double EPS = 0.0001;
        public const string UINT = "m";
        public const bool SYM = true;
    }

    public class ContactListMaxLength
    {
        public const int Unit = 50;
    }
}
