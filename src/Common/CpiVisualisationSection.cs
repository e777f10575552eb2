/*
 * Collects the parts of a visualisation section: view containers, visualisation options and
 * visualisation types in lists, plus an object section created with the instance. These parts are
 * added to the base section's emptiness and validity checks. Each kind of part has its own add and
 * remove pair and an enumerable property that returns the list itself.
 */
using System.Collections.Generic;

using CALBETO.Visual.Components.CPI.Xml;
using CALBETO.Visual.Components.Localization.Properties;

namespace CALBETO.Visual.Components.CPI.Common
{
    public class CpiVisualisationSection : CpiSection, ICpiVisualisationSection
    {
        /// <summary>
        /// Created together with this section, and no member here replaces it.
        /// </summary>
        public ICpiObjectSection ObjectSection
        {
            get
            {
                return _objectSection;
            }
        }

        #region Private fields

        private List<IViewContainer> _viewContainers = new List<IViewContainer>();
        private List<IVisualisationType> _types = new List<IVisualisationType>();
        private List<IVisualisationOptions> _visualisationOptions = new List<IVisualisationOptions>();
        private ICpiObjectSection _objectSection = new CpiObjectSection();

        #endregion

        #region Constructors

        public CpiVisualisationSection() { }

        #endregion

        #region ICpiVisualisationSection Members

        #region ViewContainer

        public IEnumerable<IViewContainer> ViewContainers { get { return _viewContainers; } }

        /// <summary>
        /// Duplicates are kept. Remove drops only the first equal entry. The options and types
        /// lists behave the same way.
        /// </summary>
        public void AddViewContainer(IViewContainer viewContainer)
        {
            _viewContainers.Add(viewContainer);
        }

        public void RemoveViewContainer(IViewContainer viewContainer)
        {
            _viewContainers.Remove(viewContainer);
        }

        #endregion

        #region VisualisationOptions

        public IEnumerable<IVisualisationOptions> VisualisationOptions { get { return _visualisationOptions; } }

        public void AddVisualisationOptions(IVisualisationOptions visualisationOptions)
        {
            _visualisationOptions.Add(visualisationOptions);
        }

        public void RemoveVisualisationOptions(IVisualisationOptions visualisationOptions)
        {
            _visualisationOptions.Remove(visualisationOptions);
        }

        #endregion

        #endregion

        #region ICpiSection Members

        /// <summary>
        /// The section is not empty as soon as there is a view container, or any root container of
        /// the object section holds containers. Only after that does the base section decide.
        /// Visualisation types and options are not counted.
        /// </summary>
        public override bool IsEmpty()
        {
            if (_viewContainers.Count > 0)
                return false;

            if (_objectSection != null)
            {
                foreach (IRootContainer rootContainer in _objectSection.RootContainers)
                {
                    if (rootContainer.ContainersCount > 0)
                        return false;
                }
            }

            return base.IsEmpty();
        }

        /// <summary>
        /// &amp;= keeps going after a failure, so every view container and every type is checked.
        /// Visualisation options are not validated here.
        /// </summary>
        public override bool IsValid(ValidationContext context)
        {
            bool isValid = true;

            isValid &= base.IsValid(context);

            foreach (IViewContainer viewContainer in _viewContainers)
            {
                isValid &= viewContainer.IsValid(context);
            }

            foreach (IVisualisationType type in _types)
            {
                isValid &= type.IsValid(context);
            }

            return isValid;
        }

        #endregion

        #region Types (types are the same as abstracts in viewcontainer)

        public IEnumerable<IVisualisationType> VisualisationTypes { get { return _types; } }

        public void AddVisualisationType(IVisualisationType type)
        {
            _types.Add(type);
        }

        public void RemoveVisualisationType(IVisualisationType type)
        {
            _types.Remove(type);
        }

        #endregion
    }
}
