/*
 * Core gathers the string and character constants of the CPI XML format: section version numbers,
 * element and attribute names, XSD type names, reserved property names, component type values,
 * default material IDs and file extensions. Common holds static helpers that write CPI objects
 * through a CpiXmlWriter and read or write one cpixml file through a model reader or writer. The
 * WriteToFile overloads lowercase the context file name and look for buildingstructure.cpixml in
 * it; for such a file they write only when writeBsSection is true, and they pass the test result
 * on to WriteCpiFile. The single-file helpers work in a fixed order: ReInitialize, set
 * GeometryOption on the shared project, attach project and file name, then Read or Write. Both
 * helpers leave GeometryOption changed on the caller's project after they return.
 */
using System;
using System.Linq;
using CALBETO.Visual.Components.CPI.Common;

namespace CALBETO.Visual.Components.CPI.Xml {
	/// <summary>
	/// Core Constants
	/// </summary>
	public class Core {
		
        /// <summary>
        /// One version string per section kind. SECTION_ATTR_VERSION below names the "version"
        /// attribute that a section tag carries. Because these are const, their values are compiled
        /// into any assembly that uses them.
        /// </summary>
        public const string VERSION_OBJECTS = "1.4";		//VERSION_OBJECTS, changed from 1.3 to 1.4
        public const string VERSION_CONTENT = "1.2";		//VERSION_CONTENT, unchanged from 1.1 to 1.2
        public const string VERSION_IDMAPPING = "1.4";		//VERSION_IDMAPPING, changed from 1.3 to 1.4
        public const string VERSION_OBJECTSECTION = "1.4";		//VERSION_OBJECTSECTION, changed from 1.3 to 1.4
        public const string VERSION_TOPOLOGYSECTION = "1.3";		//VERSION_TOPOLOGYSECTION, unchanged from 1.2 to 1.3
        public const string VERSION_FITSECTION = "1.4";		//VERSION_FITSECTION, changed from 1.3 to 1.4
        public const string VERSION_CURRENCYSECTION = "1.3";		//VERSION_CURRENCYSECTION, unchanged from 1.2 to 1.3
        public const string VERSION_UNITSECTION = "1.4";		//VERSION_UNITSECTION, changed from 1.3 to 1.4
        public const string VERSION_PROPERTYSECTION = "1.3";		//VERSION_PROPERTYSECTION, unchanged 
        public const string VERSION_VISUALISATIONSECTION = "1.4";		//VERSION_VISUALISATIONSECTION, unchanged 
        public const string VERSION_BSSECTION = "1.4";		//VERSION_BSSECTION
        public const string VERSION_SETSECTION = "1.4";		//VERSION_SETSECTION
        public const string VERSION_CLASHSECTION = "1.4";		//VERSION_CLASHSECTION, changed from 1.3 to 1.4
        public const string VERSION_ACTIVITYSECTION = "1.4";		//VERSION_ACTIVITYSECTION
        public const string VERSION_WBSSECTION = "1.4";		//VERSION_WBSSECTION
        public const string VERSION_SIM4DSECTION = "1.4";		//VERSION_SIM4DSECTION
        public const string VERSION_PERFFACTORSECTION = "1.4";		//VERSION_PERFFACTORSECTION
        public const string VERSION_MATERIALSECTION = "1.4";		//VERSION_MATERIALSECTION, changed from 1.3 to 1.4
        public const string VERSION_LOGGINGSECTION = "1.4";		//VERSION_LOGGINGSECTION, changed from 1.3 to 1.4
        public const string VERSION_WORKINGSPACESECTION = "1.4";		//VERSION_WORKINGSPACESECTION, changed from 1.3 to 1.4

        /// <summary>
        /// Declared as a char, not a string, so it can be handed straight to string.Split or
        /// IndexOf(char). Text that itself contains '|' would split into extra parts.
        /// </summary>
        public const char CPI_LIST_SEPARATOR = '|';
		/// <summary>
		/// In .NET custom formats 'T' is not a specifier and is copied literally. ':' is the
		/// culture's time separator unless an invariant culture is passed. "HH" is the 24-hour
		/// clock. The pattern has no fraction of seconds and no offset, so milliseconds and
		/// time-zone information are dropped on output.
		/// </summary>
		public const string CPI_DATETIME_FORMAT = "yyyy-MM-ddTHH:mm:ss";

		//xml file-names with special meanings
		public const string BUILDINGSTRUCTURE_CPIXML = "buildingstructure.cpixml";
		/// <summary>
		/// MODELEXTENSIONS is the same name as MODELEXTENSIONS_CPIXML without the ".cpixml"
		/// extension, so it can be compared against a file name stripped of its extension.
		/// </summary>
		public const string MODELEXTENSIONS_CPIXML = "modelextensions.cpixml";
		public const string MODELEXTENSIONS = "modelextensions";
		/// <summary>
		/// Unlike the two names above, this one starts with '$'.
		/// </summary>
		public const string MERGEDCPIDATA_CPIXML = "$mergedCpiData.cpixml";
		
		//some generic strings
		public const string VALUE_TRUE = "true";
		public const string VALUE_FALSE = "false";

		//common sectionTag attributes
		public const string SECTION_ATTR_VERSION = "version";

		//common tag attributes
		public const string ID_ATTR = "ID";
		/// <summary>
		/// NAME_ATTR and UNIT_ATTR hold the same text as several section-specific constants further
		/// down, for example UNIT and CONTACTS_ATTR_UNIT. Any of these names produces the same
		/// attribute.
		/// </summary>
		public const string NAME_ATTR = "name";
		public const string UNIT_ATTR = "unit";
		
		//common xsd DataTypes
		public const string XSSTRING_VALUE = "xs:string";
		public const string XSIDREF_VALUE = "xs:IDREF";
		public const string XSID_VALUE = "xs:ID";
		public const string XSDATETIME_VALUE = "xs:dateTime";
		public const string XSDATE_VALUE = "xs:date";
		public const string XSTIME_VALUE = "xs:time";
		public const string XSDOUBLE_VALUE = "xs:double";
		public const string XSLONG_VALUE = "xs:long";
		public const string XSBASE64BINARY_VALUE = "xs:base64Binary";
		public const string XSBOOLEAN_VALUE = "xs:boolean";
		/// <summary>
		/// COORDS3D_VALUE has no "xs:" prefix, so it is not an XML Schema built-in type, unlike the
		/// others in this group.
		/// </summary>
		public const string COORDS3D_VALUE = "coords3D";

		//complextypes in the objects section
		//<objects  version="1.0">
		public const string OBJECTS_TAG = "objects";
		/// <summary>
		/// Attribute names on the objects root tag, all in camelCase. OBJECTS_ATTR_PROJECTID ends
		/// in an uppercase "ID", so case-sensitive comparisons must match it exactly.
		/// </summary>
		public const string OBJECTS_ATTR_CPIVERSION = "cpiversion";
		public const string OBJECTS_ATTR_CREATEDBY = "createdBy";
		public const string OBJECTS_ATTR_CREATIONDATE = "created";
		public const string OBJECTS_ATTR_CHANGEDBY = "changedBy";
		public const string OBJECTS_ATTR_CHANGEDATE = "changed";
		public const string OBJECTS_ATTR_PROJECTID = "projectID";
		public const string OBJECTS_ATTR_SOURCEAPP = "sourceApp";
		public const string OBJECTS_ATTR_SOURCEFORMAT = "sourceFormat";
		public const string OBJECTS_ATTR_SOURCEFILENAME = "sourceFileName";

		//complextypes in the content section
		//<content  version="1.0">
		public const string CONTENT_TAG = "content";

		//Complextypes in the 2 sections
		//<section>
		public const string SECTION_TAG = "section";

		//complextypes in the idMapping section
		//<IDMapping  version="1.0">
		public const string IDMAPPING_TAG = "IDMapping";
		/// <summary>
		/// The mapping entry element is "ID", the same text as ID_ATTR. One is an element name and
		/// the other an attribute name, so in XML they do not collide.
		/// </summary>
		public const string MAPPEDID_TAG = "ID";
		/// <summary>
		/// Each mapping entry stores its pair in single-letter attributes: "k" for the key and "v"
		/// for the value.
		/// </summary>
		public const string MAPPEDID_ATTR_KEY = "k";
		public const string MAPPEDID_ATTR_VALUE = "v";
		
		//complextypes in the objectSection section

		//<objectSection  version="1.0">
		public const string OBJECTSECTION_TAG = "objectSection";

		//<rootContainer>
		public const string ROOTCONTAINER_TAG = "rootContainer";

		//<container>
		public const string CONTAINER_TAG = "container";
		/// <summary>
		/// "composite" is an attribute of the container tag, not an element of its own.
		/// </summary>
		public const string CONTAINER_COMPOSITE_ATTR = "composite";

		//<object3D>
		public const string OBJECT3D_TAG = "object3D";
	
		//<object2D>
		public const string OBJECT2D_TAG = "object2D";
		public const string GENERICOBJECT_TAG = "genericObject";

		//<material>
		public const string MATERIAL_TAG = "material";

		public const string MROT_ATTR = "mRot";
		public const string VTRANS_ATTR = "vTrans";

		
		//complex types in the fit section

		//unitSection version =1.2
		public const string UNITSECTION_TAG = "unitSection";
		/// <summary>
		/// FRAGDIGITS and FRACDIGITS both hold "fracDigits", so either constant produces the same
		/// attribute name.
		/// </summary>
		public const string CONVFACTOR = "convFactor";
		public const string FRAGDIGITS = "fracDigits";
		public const string DIM = "dim";
		public const string BASEUNIT = "baseUnit";
		/// <summary>
		/// "m" is the value used for baseUnit when no other is given.
		/// </summary>
		public const string BASEUNIT_DEFAULTVALUE = "m"; 
		/// <summary>
		/// Same text as UNIT_ATTR.
		/// </summary>
		public const string UNIT = "unit";  //used also in VisualisationSection
		public const string DESC = "desc";
		public const string ROUNDMODE = "roundMode";
		public const string DIGITS = "digits";
		public const string DIGITSMODE = "digitsMode";
		public const string DEFAULTUNITLENGTH = "defaultUnitLength";
		public const string DEFAULTUNITWEIGHT = "defaultUnitWeight";
		public const string DEFAULTUNITTIME = "defaultUnitTime";
		public const string LINEARBASEUNIT = "linearBaseUnit";

		//currencySection  version="1.2"
		public const string CURRENCYSECTION_TAG = "currencySection";
		/// <summary>
		/// CURR, CURRENCY and WBS_ATTR_CURRENCY all hold "curr".
		/// </summary>
		public const string BASECURR = "baseCurr";
		public const string CURR = "curr";
		public const string RATE = "rate";
		/// <summary>
		/// The same value as FRAGDIGITS above.
		/// </summary>
		public const string FRACDIGITS = "fracDigits";  //used also in UnitSection
		public const string ISOCODE = "isoCode";

		//fitSection  version =1.2
		public const string FITSECTION_TAG = "fitSection";
		/// <summary>
		/// ITEMS_TAG wraps ITEM_TAG entries, and QTOINSTANCES_TAG wraps QTOINSTANCE_TAG entries.
		/// The container names are the plural of the entry names.
		/// </summary>
		public const string ITEMS_TAG = "items";
		public const string ITEM_TAG = "item";
		public const string QTO_TAG = "qto";
		public const string ITEMDATA_TAG = "itemData";
		public const string ITEMID = "itemID";
		public const string MATCHKEY = "matchKey";
		public const string FORMULA_TAG = "formula";
		public const string RESULT_TAG = "result";
		public const string ORIG = "orig";
		public const string TEXT = "text";
		public const string VAR = "var";
		/// <summary>
		/// The same text as PROPERTY_ATTR_DATATYPE.
		/// </summary>
		public const string DATATYPE = "datatype";  //used also in Property- and VisualisationSection
		public const string VALUE = "value";
		public const string QUALITY = "quality";
		/// <summary>
		/// KEY is the full word "key", while MAPPEDID_ATTR_KEY uses "k". They name different
		/// attributes.
		/// </summary>
		public const string KEY = "key"; 
		public const string QTOINSTANCE_TAG = "qtoInstance";
		public const string QTOINSTANCES_TAG = "qtoInstances";
		public const string OBJID = "objID";
		public const string POSID = "posID";

		//also used in WbsSection 
		public const string CURRENCY = "curr";

		//complextypes in the visualisation section

		//<visualisationSection version="1.0">
		public const string VISUALISATIONSECTION_TAG = "visualisationSection";
		/// <summary>
		/// Element and attribute names for stored views, camera settings, lights and clipping
		/// planes in the visualisation section.
		/// </summary>
		public const string VIEWCONTAINER = "viewContainer";
		public const string VIEW = "view";
		public const string CURRENT = "current";
		public const string THUMBNAIL = "thumbnail";
		public const string CAMERA = "camera";
		public const string EYE = "eye";
		public const string LOOKAT = "lookat";
		public const string UP = "up";
		public const string NEARPLANE = "nearPlane";
		public const string FARPLANE = "farPlane";
		public const string VIEWANGLE = "viewAngle";
		public const string ASPECTRATIO = "aspectRatio";
		public const string PROJTYPE = "projType";

		public const string BGCOLOR = "bgColor";
		public const string LIGHT = "light";
		public const string OFF = "off";
		public const string NR = "nr";

		public const string SPOT = "spot";
		public const string POS = "pos";
		public const string CUTOFF = "cutoff";
		public const string DIR = "dir";

		/// <summary>
		/// POSITIONAL and DIRECTIONAL are values, not element names.
		/// </summary>
		public const string POSITIONAL = "positional";
		public const string DIRECTIONAL = "directional";

		public const string CLPPLANE = "clpPlane";
		public const string N = "n";
		public const string D = "d";

		//also used in VisosSection
		public const string VISUALISATIONTYPES_TAG = "visualisationTypes";
		/// <summary>
		/// The tag is the short "visType", while the constant keeps the long name.
		/// </summary>
		public const string VISUALISATIONTYPE_TAG = "visType";
		public const string VISUALISATIONTYPE_TYPE_ATTR = "type";

		/// <summary>
		/// The constants keep the spelling VISUALISATIONTATE while their values use "visState",
		/// "state", "matID" and "visible".
		/// </summary>
		public const string VISUALISATIONTATE_TAG = "visState";
		public const string VISUALISATIONTATE_STATE_ATTR = "state";
		/// <summary>
		/// Holds the same "matID" as OBJECT_ATTR_MATID.
		/// </summary>
		public const string VISUALISATIONTATE_MATID_ATTR = "matID";
		public const string VISUALISATIONTATE_VISIBLE_ATTR = "visible";
	
		public const string OPTIONSCONTAINER = "optionsContainer";
		public const string VISUALISATIONOPTIONS = "visualisationOptions";
		public const string WINDOWCOLOR = "windowColor";
		public const string RGBTOP = "rgbTop";
		public const string RGBBOTTOM = "rgbBottom";
		public const string TRANSPARENCY = "transparency";
		public const string RENDERMODE = "renderMode";
		public const string BLOOM = "bloom";
		public const string SHADOW = "shadow";
		public const string SHOWAXIS = "showAxis";
		public const string MULTISELECTION = "multiSelection";
		public const string PERFORMANCE = "performance";
		public const string SILHOUETTE = "silhouette";

		//sub-sub-elemts are like fit section
		
		public const string IDX_SECTION_OBJPROPERTIES_XML_TAG = "<objProp/>";
		public const string IDX_SECTION_OBJGEOMETRY_XML_TAG = "<objGeo/>";

		//complextypes in the property section
		//<propertySection version="1.0">
		public const string PROPERTYSECTION_TAG = "propertySection";

		//  <property name="..." unit="..." datatype="...">...</property>
		public const string PROPERTY_TAG = "property";
		/// <summary>
		/// The same as DATATYPE in the fit section.
		/// </summary>
		public const string PROPERTY_ATTR_DATATYPE = "datatype";

		/// <summary>
		/// A hidden name starts with "$cpi" and a visible one with "cpi". For example,
		/// "$cpiComponentType.Orig".StartsWith("cpi") is false because its first character is '$'.
		/// A prefix test for visible names therefore does not pick up hidden ones.
		/// </summary>
		public const string HIDDEN_PROPERTY_NAME_CPIPREFIX = "$cpi";
		public const string PROPERTY_NAME_CPIPREFIX = "cpi";
		public const string PROPERTY_NAME_CPIID = "cpiID";
		public const string PROPERTY_NAME_CPISOURCEID = "cpiSourceID";
		public const string PROPERTY_NAME_CPISOURCELEVELNAME = "cpiSourceLevelName";
		public const string PROPERTY_NAME_CPICOMPONENTTYPE_ORIG = "$cpiComponentType.Orig";
		public const string PROPERTY_NAME_CPICOMPONENTTYPE = "cpiComponentType";
		public const string PROPERTY_NAME_CPIWARNING = "cpiWarning";
		/// <summary>
		/// These names extend PROPERTY_NAME_CPIWARNING with a dot and a suffix.
		/// "cpiWarning.Geometry".StartsWith("cpiWarning") is true, so a prefix test matches every
		/// warning variant, and only an exact comparison tells them apart.
		/// </summary>
		public const string PROPERTY_NAME_CPIWARNING_GEOMETRY = "cpiWarning.Geometry";
        /// <summary>
        /// Like the warning names, this one is dotted: "cpiGeometry" plus ".Reduced".
        /// </summary>
        public const string PROPERTY_NAME_CPIGEOMETRY_REDUCED = "cpiGeometry.Reduced";
		public const string PROPERTY_NAME_CPIWARNING_DUPLICATE = "cpiWarning.Duplicated";
		public const string PROPERTY_NAME_CPIWARNINGOPENING = "cpiWarning.Opening";
		public const string PROPERTY_NAME_CPIWARNING_PROPERTYNAME = "cpiWarning.PropertyName";
		/// <summary>
		/// "cpiWarning.PropertyName.Unique" also starts with "cpiWarning.PropertyName". A prefix
		/// test on the shorter name therefore also matches the Unique, ExtendedDuplicate and
		/// Duplicate variants.
		/// </summary>
		public const string PROPERTY_NAME_CPIWARNING_PROPERTYNAME_UNIQUE = "cpiWarning.PropertyName.Unique";
		public const string PROPERTY_NAME_CPIWARNING_PROPERTYNAME_EXTENDEDDUPLICATE = "cpiWarning.PropertyName.ExtendedDuplicate";
		public const string PROPERTY_NAME_CPIWARNING_PROPERTYNAME_DUPLICATE = "cpiWarning.PropertyName.Duplicate";
		public const string PROPERTY_NAME_CPIWARNING_COMPLEX = "cpiWarning.Complex";
		/// <summary>
		/// These four values carry the constant prefix but do not start with "cpi". For example,
		/// "Extended/Duplicate" contains a slash and no cpi prefix, so prefix tests for cpi names
		/// skip them.
		/// </summary>
		public const string PROPERTY_NAME_CPIWARNING_DUPATTDUP = "Duplicate";
		public const string PROPERTY_NAME_CPIWARNING_DUPATTEXTDUP = "Extended/Duplicate";
		public const string PROPERTY_NAME_CPIWARNING_DUPATTUNIQUE = "Unique";
		public const string PROPERTY_NAME_CPIWARNING_DUPATTUNIFIED = "Unified";
		public const string PROPERTY_NAME_CPIPOINTCOUNT = "cpiPointCount";
		public const string PROPERTY_NAME_CPITRIANGLECOUNT = "cpiTriangleCount";
		public const string PROPERTY_NAME_CPIOPENING_MAXEXTENSION = "cpiOpeningMaxExtension";
		public const string PROPERTY_NAME_CPIOPENING_MAXFACEAREA = "cpiOpeningMaxFaceArea";
		/// <summary>
		/// "cpiProcess.RemoveObject" starts with "cpi" but not with "cpiWarning", so warning prefix
		/// tests do not include it.
		/// </summary>
		public const string PROPERTY_NAME_CPIREMOVEOBJECT = "cpiProcess.RemoveObject";
		public const string PROPERTY_NAME_CPIOPTOBBXY = "cpiOptOBBxy";
		public const string PROPERTY_NAME_CPIOPTOBB = "cpiOptOBB";
		public const string PROPERTY_NAME_CPITRADE = "cpiTrade";
		public const string PROPERTY_NAME_CPIRESPONSIBLE = "cpiResponsible";
		public const string PROPERTY_NAME_CPIMATERIAL = "cpiMaterial";
		public const string PROPERTY_NAME_CPIDESCRIPTION = "cpiDescription";
		public const string PROPERTY_NAME_DISABLEOPENING = "cpiDisableOpening";
		public const string PROPERTY_NAME_OPENINGTYPE = "cpiOpeningType";
		public const string PROPERTY_NAME_OPENINGBYUPLIFT = "cpiOpeningByUplift";
		public const string PROPERTY_NAME_DISABLECUTOFF = "cpiDisableCutOff";
		public const string PROPERTY_NAME_FILLTOOPTOBB = "cpiFillToOptOBB";
		public const string PROPERTY_NAME_ADDITIONALOPENINGS = "cpiAdditionalOpenings";
		public const string PROPERTY_NAME_ADDITIONALOPENING = "cpiAdditionalOpening";
		public const string PROPERTY_NAME_MISSINGOPENINGS = "cpiMissingOpenings";
		/// <summary>
		/// MaterialName and MaterialID have no "cpi" prefix, so a "cpi" prefix test treats them
		/// like ordinary properties.
		/// </summary>
		public const string PROPERTY_NAME_MATERIALNAME = "MaterialName";
		public const string PROPERTY_NAME_MATERIALID = "MaterialID";
		public const string PROPERTY_NAME_CPIWARNINGCOMPONENTTYPE = "cpiWarning.ComponentType";
		public const string PROPERTY_NAME_CPIWARNING_LARGECOORDINATE = "cpiWarning.LargeCoordinate";
		public const string PROPERTY_NAME_CPISPACEBOUNDING = "cpiSpaceBounding";
		public const string PROPERTY_NAME_CPILOCATION = "cpiLocation";
		/// <summary>
		/// "cpiLocation.Rotation" starts with PROPERTY_NAME_CPILOCATION, so an exact comparison is
		/// needed to tell the two apart.
		/// </summary>
		public const string PROPERTY_NAME_CPILOCATIONROTATION = "cpiLocation.Rotation";
		public const string PROPERTY_NAME_CPICOMPONENTDIRECTION = "cpiComponentDirection";
		public const string PROPERTY_NAME_CPICOMPONENTAXIS = "cpiComponentAxis";
        /// <summary>
        /// Dotted like the other geometry names. "cpiGeometry.Corrected.Faces" and
        /// "cpiGeometry.Reduced" share the "cpiGeometry." prefix.
        /// </summary>
        public const string PROPERTY_NAME_CPIGEOMETRY_CORRECTED_FACES = "cpiGeometry.Corrected.Faces";
        public const string PROPERTY_NAME_SPLITTING = "cpiSplit";
        public const string PROPERTY_NAME_SPLITPOINT = "cpiSplitPoint";
        public const string PROPERTY_NAME_SPLITNORMAL = "cpiSplitNormal";

        // Element and Attribute names in Topologysection
        public const string TOPOLOGYSECTION_TAG = "topologySection";
        
		public const string CONTACTS_TAG = "contacts";
        /// <summary>
        /// CONTACTS_ATTR_EPS, EXPAND_ATTR_EPS and INTERSECTIONS_ATTR_EPS all hold "eps". The same
        /// goes for the unit and sym constants of the contacts and intersections tags.
        /// </summary>
        public const string CONTACTS_ATTR_EPS = "eps";
        public const string EXPAND_ATTR_EPS = "eps";
		public const string CONTACTS_ATTR_UNIT = "unit";
		public const string CONTACTS_ATTR_SYM = "sym";

		public const string INTERSECTIONS_TAG = "intersections";
        public const string INTERSECTIONS_ATTR_EPS = "eps";
		public const string INTERSECTIONS_ATTR_UNIT = "unit";
		public const string INTERSECTIONS_ATTR_SYM = "sym";


		/// <summary>
		/// Element and attribute names for topology references. The two sides of a pair use the
		/// single-letter names in IDLEFT and IDRIGHT.
		/// </summary>
		public const string HREFS = "hRefs";
		public const string CONTACTING = "contact";
		public const string INTERSECTING = "isect";
		public const string HREF = "hRef";
		public const string HREFREL = "hRefRel";
		public const string Z = "z";
        public const string HREFL = "hRefL";
        public const string HREFU = "hRefU";
		public const string OBJS = "objs";
		/// <summary>
		/// "L" and "R" are also the final steps of STACKLEFTLEAFXPATH and STACKRIGHTLEAFXPATH.
		/// </summary>
		public const string IDLEFT = "L";
		public const string IDRIGHT = "R";

		//Complextypes in the bsSection
		public const string BSSECTION_TAG = "bsSection";

		//<bsTypes>
		public const string BSTYPES_TAG = "bsTypes";
	
		//<bsType>
		public const string BSTYPE_TAG = "bsType";
		/// <summary>
		/// BSTYPE_ATTR_TYPE, SET_ATTR_SETTYPE, TYPE_ATTR and several others all hold "type".
		/// </summary>
		public const string BSTYPE_ATTR_TYPE = "type";

		//<bsItem>
		public const string BSITEM_TAG = "bsItem";
		/// <summary>
		/// BSITEM_ATTR_TYPEID ends in uppercase "ID", like the other ID-named attributes here.
		/// </summary>
		public const string BSITEM_ATTR_TYPEID = "typeID";


		//<bsSet>
		public const string BSSET_TAG = "bsSet";

		//complextypes in the scheduleSection
		public const string SCHEDULE_TAG = "schedule";
	
		//Complextypes in the activitySection
		public const string ACTIVITYSECTION_TAG = "activitySection";
		//<activity>
		public const string ACTIVITY_TAG = "activity";
		/// <summary>
		/// ACTIVITY_ATTR_WBS holds "wbs", the same text as WBSSECTION_WBS.
		/// </summary>
		public const string ACTIVITY_ATTR_WBS = "wbs";
		public const string ACTIVITY_ATTR_REFFILE = "ref";
		public const string ACTIVITY_ATTR_DURATION = "duration";
		public const string ACTIVITY_ATTR_VISTYPE = "visType";

		/// <summary>
		/// Start and end tags each carry separate "time" and "date" attributes, matching the
		/// xs:time and xs:date names above.
		/// </summary>
		public const string DATETIME_START_TAG = "start";
		public const string DATETIME_END_TAG= "end";
		public const string DATETIME_ATTR_TIME = "time";
		public const string DATETIME_ATTR_DATE = "date"; 

		public const string ACTIVITY_DESC_TAG = "desc";

		//Complextypes in the wbsSection
		public const string WBSSECTION_TAG = "wbsSection";
		/// <summary>
		/// WBSSECTION_POSITION is "pos", the same as POS in the visualisation section.
		/// </summary>
		public const string WBSSECTION_WBS = "wbs";
		public const string WBSSECTION_CATEGORY = "ctgy";
		public const string WBSSECTION_POSITION = "pos";
		public const string WBS_ATTR_RNOPART = "rNoPart";
		/// <summary>
		/// WBS_ATTR_UP is uppercase "UP", while UP in the visualisation section is lowercase "up".
		/// XML names are case-sensitive, so these are two distinct attributes.
		/// </summary>
		public const string WBS_ATTR_UP = "UP";
		public const string WBS_ATTR_UNIT = "unit";
		public const string WBS_ATTR_CURRENCY = "curr";

		//Complextypes in the sim4DSection
		public const string SIM4DSECTION_TAG = "sim4DSection";
		/// <summary>
		/// Names used by the sim4D section. The three attribute names end in "ID".
		/// </summary>
		public const string SIM4DSECTION_ACT2QTO = "act2qto";
		public const string SIM4DSECTION_SETREF = "setRef";
		public const string SIM4DSECTION_ATTR_ACTID = "actID";
		public const string SIM4DSECTION_ATTR_REFID = "refID";
		public const string SIM4DSECTION_ATTR_VTID = "vtID";
	
		//complexTypes in performanceFactor Section
		public const string PERFEFACTORSECTION_TAG = "performanceFactorSection";
		/// <summary>
		/// PERFEFACTORSECTION_TAG keeps that spelling in its constant name, while
		/// VERSION_PERFFACTORSECTION above does not.
		/// </summary>
		public const string PERFFACTORSECTION_PERFFACTORGROUP = "perfFactorGroup";
		public const string PERFFACTORSECTION_PERFFACTOR = "perfFactor";
		public const string PERFFACTORSECTION_EFFORT = "effort";
		public const string PERFFACTORSECTION_CREWSIZE = "crewSize";
		public const string PERFFACTORSECTION_EQUIPMENT = "equipment";
		public const string PERFFACTORSECTION_ATTR_DESCRIPTION = "desc";
		public const string PERFFACTORSECTION_ATTR_UNIT = "unit";
		public const string PERFFACTORSECTION_ATTR_MAX = "max";
		public const string PERFFACTORSECTION_ATTR_MIN = "min";
	
		//Complextypes in the setSection
		public const string SETSECTION_TAG = "setSection";  

		//<set>
		public const string SET_TAG = "set";
		/// <summary>
		/// SET_ATTR_CTYPE and LOGGING_ATTR_CTYPE both hold "ctype".
		/// </summary>
		public const string SET_ATTR_CTYPE = "ctype";
		public const string SET_ATTR_SETTYPE = "type";
		/// <summary>
		/// The set kind is stored as the text "1" or "0". Comparing it as a string means a value
		/// such as "01" or " 1" matches neither constant.
		/// </summary>
		public const string SET_VALUE_SMARTSET = "1";
		public const string SET_VALUE_OBJECTSET = "0";

		//<geometryObject>
		public const string GEOMETRYOBJECT_TAG = "geometryObject";

		//<cpiObject>
		public const string CPIOBJECT_TAG = "cpiObject";


		//complextypes in the clashSection   version 1.3
		public const string CLASHSECTION_TAG = "clashSection";

		//<report>
		public const string CLASHREPORT_TAG = "report";
		
		//<run>
		public const string CLASHRUN_TAG = "run";
		/// <summary>
		/// CLASHRUN_ATTR_CREATEDBY holds "createdBy", the same as OBJECTS_ATTR_CREATEDBY.
		/// </summary>
		public const string CLASHRUN_ATTR_CREATEDBY = "createdBy";
		public const string CLASHRUN_ATTR_CALCDATE = "calcDate";

		//<clashGrp>
		public const string CLASHGROUP_TAG = "clashGrp";
		/// <summary>
		/// These two attribute names are declared under the clashGrp tag but are named as report
		/// attributes.
		/// </summary>
		public const string CLASHREPORT_ATTR_PLDATE = "plDate";
		public const string CLASHREPORT_ATTR_ACTDATE = "actDate";

		//<clash>
		public const string CLASH_TAG = "clash";
		/// <summary>
		/// Clash state, classification and review state use short names. "cs" is also the value of
		/// CIRCLESEGMENT_TAG, but one is an attribute and the other an element, so they do not
		/// collide.
		/// </summary>
		public const string CLASH_ATTR_CLASHSTATE = "cs";
		public const string CLASH_ATTR_CLASSIFICATION = "cl";
		public const string CLASH_ATTR_DETECTED = "detected";
		public const string CLASH_ATTR_REVIEWSTATE = "rs";
		public const string CLASH_ATTR_AUTHOR = "author";

		/// <summary>
		/// Relative XPath paths. "stack/R" selects the R children of the stack children of the
		/// current node, so they must be evaluated against a clash element, not against the
		/// document root.
		/// </summary>
		public const string STACKRIGHTLEAFXPATH = "stack/R";
		public const string STACKLEFTLEAFXPATH = "stack/L";

		public const string CLASH_ATTR_CREATED = "created";
		public const string CLASH_ATTR_TYPE = "type";
		public const string CLASH_ATTR_PRIO = "prio";
		
		//<note>
		public const string CLASH_NOTE_TAG = "note";

		//<epsIsect> not documented
		public const string CLASH_EPSISECT_TAG = "epsIsect";
		
		/// <summary>
		/// "p1" and "p2" here equal POINT1 and POINT2 below.
		/// </summary>
		public const string CLASH_ATTR_UNIT = "unit";
		public const string CLASH_ATTR_P1= "p1";
		public const string CLASH_ATTR_P2= "p2";
		
		//<stack>
		public const string CLASH_STACK_TAG = "stack";
		
		//<l>, length, symmetric measure 
		public const string CLASH_LINE_TAG = "l";
		/// <summary>
		/// CLASH_STATE_ATTR is the full word "state", unlike the short "cs" of
		/// CLASH_ATTR_CLASHSTATE.
		/// </summary>
		public const string CLASH_STATE_ATTR = "state";

		public const string CLASH_GROUPS_TAG = "groups";
		public const string CLASH_CLASHES_TAG = "clashes";

		/// <summary>
		/// "pixmap" is the clash element name. Object data uses the shorter PIXMAP_TAG "pm".
		/// </summary>
		public const string CLASH_PIXMAP_TAG = "pixmap";

		//Complextypes in the materialsection  version 1.1
		public const string MATERIALSECTION_TAG = "materialSection";

		//<diff>        
		public const string DIFFUSE_TAG = "diff";
		//<spec>
		public const string SPECULAR_TAG = "spec";
		//<amb>
		public const string AMBIENT_TAG = "amb";
		//<trans>
		public const string TRANSPARENCY_TAG = "trans";
		/// <summary>
		/// Holds "v", the same as MAPPEDID_ATTR_VALUE.
		/// </summary>
		public const string TRANSPARENCY_ATTR_VALUE = "v";
		
		//alpha is from diffuse, spec or amb!
		//<a,r,g,b>
		public const string ALPHA_ATTR = "a";
		public const string RED = "r";
		public const string GREEN ="g";
		public const string BLUE = "b";
	
		//<tex>
		public const string TEXTURE = "tex";
		/// <summary>
		/// TEXTURE is the element and TEXTUREFILE and COORDS are its attribute names.
		/// </summary>
		public const string TEXTUREFILE = "file";
		public const string COORDS = "coords";

		//complextypes in the objectdata section  version 1.4
		
		//<objectDataSection>
		public const string OBJECTDATASECTION_TAG = "objectDataSection";
	
		//<data3D>
		public const string OBJECTDATA3D_TAG = "data3D";

		//<data2D>
		public const string OBJECTDATA2D_TAG = "data2D";

		//<p>
		public const string POINT_TAG = "p";

		//<t>
		public const string TRIANGLE_TAG = "t";

		//<pl>
		public const string POLYLINE_TAG = "pl";

		//<face>
		public const string FACE_TAG= "face";
		/// <summary>
		/// "shape" is an attribute of the face tag.
		/// </summary>
		public const string FACE_ATTR_SHAPE = "shape";

		//<solid>
		public const string SOLID_TAG = "solid";

		//<tess>
		public const string TESSELLATION_TAG = "tess";

		//<pm>
		public const string PIXMAP_TAG = "pm";

		//<a>
		public const string ARC_TAG = "a";

		//<c>
		public const string CIRCLE_TAG = "c";

		//<cs>
		public const string CIRCLESEGMENT_TAG = "cs";
		
		//attributes only valid for polyline	
		public const string PL_ATTR_TYPE = "type";
		/// <summary>
		/// These attribute names apply only to the pl tag. Its "type" is the same text as the other
		/// type attributes.
		/// </summary>
		public const string PL_ATTR_POINTS = "points";
		public const string PL_ATTR_LENGTH = "length";
		
		public const string X = "x";
		public const string Y = "y";
		/// <summary>
		/// POINTINDEX holds "nr", the same as NR in the visualisation section.
		/// </summary>
		public const string POINTINDEX = "nr";

        //complextypes in the WorkingSpaceSection
        //<workingSpaceSection>
        public const string WORKINGSPACESECTION_TAG = "workingSpaceSection";
        //<workingSpace>
        public const string WORKINGSPACE_TAG = "workingSpace";

        /// <summary>
        /// PARENTID_ATTR follows the uppercase "ID" ending used by ID_ATTR and REFID_ATTR.
        /// </summary>
        public const string PARENTID_ATTR = "parentID";

		//3D and 2D common complextypes
		public const string TYPE_ATTR = "type";
		/// <summary>
		/// OBJECT_ATTR_MATID holds the same "matID" as VISUALISATIONTATE_MATID_ATTR.
		/// </summary>
		public const string OBJECT_ATTR_MATID = "matID";
		public const string OBJECT_ATTR_NEGATIVE = "negative";
		public const string REFID_ATTR = "refID";

		//optimalOBB
		public const string OPTOBB_TAG = "optOBB";
		/// <summary>
		/// OPTOBB_TAG and OPTOBBXY_TAG share "ref", "vx" and "vy". The first adds "vz" and the
		/// second adds "h".
		/// </summary>
		public const string OPTOBB_ATTR_REF = "ref";
		public const string OPTOBB_ATTR_VX = "vx";
		public const string OPTOBB_ATTR_VY = "vy";
		public const string OPTOBB_ATTR_VZ = "vz";

	
		//optimalOBBxy
		public const string OPTOBBXY_TAG = "optOBBxy"; 
		public const string OPTOBBXY_ATTR_REF = "ref";
		public const string OPTOBBXY_ATTR_VX = "vx";
		public const string OPTOBBXY_ATTR_VY = "vy";
		public const string OPTOBBXY_ATTR_H = "h";

		/// <summary>
		/// POINT1 and POINT2 match CLASH_ATTR_P1 and CLASH_ATTR_P2.
		/// </summary>
		public const string POINT1 = "p1";
		public const string POINT2 = "p2";
		public const string POINT3 = "p3";

		//logging  version 1.1
		public const string LOGGINGSECTION_TAG = "loggingSection";
		public const string MSGGRP_TAG = "msgGrp";
		public const string MSGINFO_TAG = "msgInfo";
		public const string MSGTXT_TAG = "msgTxt";
		public const string MSGSET_TAG = "msgSet";
		public const string LEVELDEF_TAG = "levelDef";
		public const string LEVEL_TAG = "level"; 
		/// <summary>
		/// LOGGING_ATTR_REFID is "refID", the same as REFID_ATTR, while LOGGING_ATTR_LEVELID uses
		/// "levelRefID".
		/// </summary>
		public const string LOGGING_ATTR_REFID = "refID";
		public const string LOGGING_ATTR_TYPE = "type";
		public const string LOGGING_ATTR_MODULE = "module";
		public const string LOGGING_ATTR_LEVELID = "levelRefID";
		public const string LOGGING_ATTR_NAME = "name";
		public const string LOGGING_ATTR_VERSION = "version";
		public const string LOGGING_ATTR_DESCRIPTION = "description";
		public const string LOGGING_ATTR_CTYPE = "ctype";
		public const string LOGGING_ATTR_TIMESTAMP = "timeStamp";


		/// <summary>
		/// Values use underscores for multi-word types such as "Face_Formwork". C# string equality
		/// is ordinal and case-sensitive, so "wall" does not equal COMPONENT_TYPE_Wall.
		/// </summary>
		public const string COMPONENT_TYPE_DEFAULT =              "Default";
		public const string COMPONENT_TYPE_ALCOVE =               "Alcove";
		public const string COMPONENT_TYPE_BEAM	=                 "Beam";
		public const string COMPONENT_TYPE_COLUMN =               "Column";
		public const string COMPONENT_TYPE_DOOR =                 "Door";
		public const string COMPONENT_TYPE_FACE_FORMWORK =        "Face_Formwork";
		public const string COMPONENT_TYPE_FOUNDATION_SLAB =      "Foundation_Slab";
		public const string COMPONENT_TYPE_FOUNDATION =           "Foundation";
		public const string COMPONENT_TYPE_LINTEL =               "Lintel";
        public const string COMPONENT_TYPE_CHIMNEY =              "Chimney";
        public const string COMPONENT_TYPE_SHUTTER_CASE =         "Shutter_Case";
		public const string COMPONENT_TYPE_SLAB =                 "Slab";
		public const string COMPONENT_TYPE_SPACE =                "Space";
		public const string COMPONENT_TYPE_SURFACE =              "Surface";
		public const string COMPONENT_TYPE_Wall =                 "Wall";
		public const string COMPONENT_TYPE_OPENING =              "Opening";
		public const string COMPONENT_TYPE_MULTI_WALL =           "Multi_Wall";
		public const string COMPONENT_TYPE_WINDOW =               "Window";
		public const string COMPONENT_TYPE_ATTRIBUTE =            "Attribute";
		public const string COMPONENT_TYPE_POINT =                "Point";
		public const string COMPONENT_TYPE_LINE =                 "Line";

		/// <summary>
		/// The first three IDs begin with "default-cpimat". Only DEFAULT_MAT_SYMBOL_ID begins with
		/// DEFAULT_MAT_ID_PREFIX, so a "cpiMat-" prefix test does not match them.
		/// </summary>
		public const string DEFAULT_MAT_ID = "default-cpimat";
		public const string DEFAULT_MAT_NEGATIVE_ID = "default-cpimat-negative";
		public const string DEFAULT_MAT_SPACE_ID = "default-cpimat-space";
		public const string DEFAULT_MAT_SYMBOL_ID     = "cpiMat-FFFF00FF";
		public const string DEFAULT_MAT_ID_PREFIX     = "cpiMat-";                  // Some objects stored in the cpixml
					// got such a material if they had no originale material


        // CPI Format

        public const string CPI_SOURCE_FORMAT			        = "cpi";
		public const string CPI_FILE_EXTENSION			        = ".cpi";
		public const string CPIXML_FILE_EXTENSION		        = ".cpixml";
        public const string XML_FILE_EXTENSION                  = ".xml";
        public const string ZIP_FILE_EXTENSION                  = ".zip";
		/// <summary>
		/// Const concatenation is done at compile time, giving "*.cpixml" and "*.zip".
		/// </summary>
		public const string CPIXML_SEARCH_PATTERN		        = "*" + CPIXML_FILE_EXTENSION;
        public const string ZIP_SEARCH_PATTERN                  = "*" + ZIP_FILE_EXTENSION;

        /// <summary>
        /// INDEXEDCPI_FILE_EXTENSION and INDEX_FILE_EXTENSION are further extensions with a leading
        /// dot, like ".cpi" above.
        /// </summary>
        public const string INDEXEDCPI_FILE_EXTENSION		    = ".icpi";
        public const string INDEX_FILE_EXTENSION		        = ".idx";
    }
	
	/// <summary>
	/// A collection of common code for read/write files.
	/// </summary>
	public class Common {
		
		//Write the contents of ICpiObjects to a xmlfile.
		public static void WriteToFile( ICpiObjects cpiobjects, string fileName, bool writeBsSection ) {
	        
            // The whole path is lowercased so the lowercase BUILDINGSTRUCTURE_CPIXML matches any
            // casing. For example, "D:\Proj\BuildingStructure.cpixml" becomes
            // "d:\proj\buildingstructure.cpixml", and IndexOf returns a position of zero or more.
            // This is a substring test, so the name may appear anywhere in the path.
            string fullFileName = cpiobjects.Context.CpiFileName.ToLower();
	        // Write Section only by BuildingStructureFileName or by ForeignFile without bs
	        bool bIsBuildingStructureFile = fullFileName.IndexOf( Core.BUILDINGSTRUCTURE_CPIXML ) >= 0;
	        // The outcomes are: a building-structure file with writeBsSection false returns
	        // without writing; with true it is written with the flag true; any other file is
	        // written with the flag false, whatever writeBsSection says.
	        if ( bIsBuildingStructureFile && !writeBsSection ) {
			    return;
		    }

            // A new writer is created for every call. The overload below lets a caller reuse one.
            CpiXmlWriter cpiXmlWriter = new CpiXmlWriter();
            cpiXmlWriter.WriteCpiFile( cpiobjects, fileName, bIsBuildingStructureFile );
		}

        /// <summary>
        /// Same name test and early return as the overload above, but it writes through a writer
        /// the caller supplies, so the two overloads must keep the same logic.
        /// </summary>
        public static void WriteToFile( CpiXmlWriter cpiXmlWriter, ICpiObjects cpiobjects, string fileName, bool writeBsSection ) {

            string fullFileName = cpiobjects.Context.CpiFileName.ToLower();
            // Write Section only by BuildingStructureFileName or by ForeignFile without bs
            bool bIsBuildingStructureFile = fullFileName.IndexOf( Core.BUILDINGSTRUCTURE_CPIXML ) >= 0;
            if ( bIsBuildingStructureFile && !writeBsSection ) {
                return;
            }
            cpiXmlWriter.WriteCpiFile( cpiobjects, fileName, bIsBuildingStructureFile );
        }


        /// <summary>
        /// Creates a writer and hands over to the overload below.
        /// </summary>
        public static void WriteBuildingStructureToFile( CALBETO.Visual.Components.CPI.Common.CpiObjects cpiobjects, string fileName ){
            CpiXmlWriter cpiXmlWriter = new CpiXmlWriter();
            WriteBuildingStructureToFile( cpiXmlWriter, cpiobjects, fileName );
        }

		/// <summary>
		/// Passes true without the name test or a writeBsSection check. It also takes the concrete
		/// CpiObjects class instead of ICpiObjects.
		/// </summary>
		public static void WriteBuildingStructureToFile( CpiXmlWriter cpiXmlWriter, CALBETO.Visual.Components.CPI.Common.CpiObjects cpiobjects, string fileName ){
			cpiXmlWriter.WriteCpiFile( cpiobjects, fileName, true );
		}

        /// <summary>
        /// Reads one file and returns the objects from the reader's model. The reader is changed,
        /// so a reused reader holds the data of the last file read.
        /// </summary>
        public static ICpiObjects ReadSingleCpiXmlFile( ICpiModelReader modelReader , string fileNameAndPath, ICpiProject project ) {
            // ReInitialize runs before project and file name are assigned, so whatever it resets
            // cannot undo those two assignments.
            modelReader.ReInitialize();

            // This writes to the caller's project, so the setting stays after the method returns.
            // A later WriteSingleCpiXmlFile on the same project switches it to ReadToCache.
            project.GeometryOption = CpiXmlReaderBase.EGeometryOption.ReadExpanded;

            modelReader.CpiModel.Project = project;
            modelReader.CpiXmlFileName = fileNameAndPath;

            // Read takes the file name and project assigned just above. Calling it before those
            // assignments would use whatever the reader held before.
            modelReader.Read();
            return modelReader.CpiModel.Objects;

        }

        /// <summary>
        /// Writes modelPart to fileNameAndPath through modelWriter, filling missing application
        /// details from the project first. It mutates modelPart.Context, project.GeometryOption and
        /// the writer's model.
        /// </summary>
        public static void WriteSingleCpiXmlFile( ICpiModelWriter modelWriter , ICpiObjects modelPart, string fileNameAndPath, ICpiProject project ) {
            

            // Empty or null name and version are filled from the project, while existing values
            // are kept. For example, ApplicationName "" with project.ApplicationName "Tool"
            // becomes "Tool". Name and version are checked separately, so only one of them may be
            // replaced.
            if ( string.IsNullOrEmpty( modelPart.Context.ApplicationName ) ) {
                modelPart.Context.ApplicationName = project.ApplicationName;
            }
            if ( string.IsNullOrEmpty( modelPart.Context.ApplicationVersion ) ) {
                modelPart.Context.ApplicationVersion = project.ApplicationVersion;    
            }
            
            // ReInitialize comes after the context is filled but before the model is attached, so
            // it cannot drop the objects or file name set below.
            modelWriter.ReInitialize();

            // The write path sets ReadToCache on the shared project, while the read path above
            // sets ReadExpanded.
            project.GeometryOption = CpiXmlReaderBase.EGeometryOption.ReadToCache;

            modelWriter.CpiModel.Project = project;
            // modelPart becomes the writer model's Objects, so Write outputs exactly this part and
            // not objects left from an earlier call.
            modelWriter.CpiModel.Objects = modelPart;
            modelWriter.CpiXmlFileName = fileNameAndPath;

            modelWriter.Write();
        }
    }
}
