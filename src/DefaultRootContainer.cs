/*
 * Carries a root container's identifier, name, rotation matrix, translation vector and unit. It
 * also supplies the neutral transform defaults: the 3x3 identity rotation and a zero translation,
 * which together leave coordinates unchanged.
 */
using System;
namespace CALBETO.Visual.Components.CPI
{
    public class RootContainerProperties
    {
        public String ExternalId;
        public String Name;
        public double[,] mRotation;
        public double[] vTranslation;
        public String UoM;
    }


    public class DefaultRootContainer
    {
        // no direct access to defaults, use RootContainer at runtime!
        public static readonly double[,] MATRIXROTATION = new double[,] { { 1, 0, 0 }, { 0, 1, 0 }, { 0, 0, 1 } };
        public static readonly double[] TRANSLATION = new double[] { 0, 0, 0 };
    }
}
