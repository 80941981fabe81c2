/*
 * Defines a context-menu entry record, a parameter definition and its validators. A parameter
 * definition is built from a name, a type and a default expression with fixed display defaults, or
 * by copying every setting and validator of an ICyAutoGdeParamDef. The Type and EnumType setters
 * keep the two consistent, so the order in which they are assigned matters.
 */
#region Using statements
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
#endregion

namespace NorleNo.JalneMex {
    #region Class CyAutoGdeCustomContextMenuInfo

    /// <summary>
    /// A plain holder with no InitializeLifetimeService override, so remoted instances use the
    /// default lease.
    /// </summary>
    public class CyAutoGdeCustomContextMenuInfo : System.MarshalByRefObject {

        public readonly string Text;

        public readonly string FileOrURL;

        public readonly string ImagePath;

        public readonly string VisibiltyExpr;

        public readonly string EnabledExpr;

        public CyAutoGdeCustomContextMenuInfo(string text, string fileOrURL, string imgPath, string visibilityExpr, string enabledExpr) {
            Text = text; FileOrURL = fileOrURL; ImagePath = imgPath; VisibiltyExpr = visibilityExpr; EnabledExpr = enabledExpr;
        }
    }//class CyAutoGdeCustomContextMenuInfo

    #endregion

    #region Class CyAutoGdeParamDefInfo
    [System.Serializable]
    public class CyAutoGdeParamDefInfo : System.MarshalByRefObject {

	    #region internals

	    private string m_paramDefName;
	    private CyAutoGdeParamType m_type;
	    private ICyAutoGdeEnumType m_enumType;

	    public override object InitializeLifetimeService() {
		    return null;
	    }

        /// <summary>
        /// Validators exposes this live list, not a copy, so a reader sees later additions.
        /// </summary>
        private readonly List<CyAutoGdeParamValidator> m_validators = new List<CyAutoGdeParamValidator>();

	    #endregion

	    public CyAutoGdeParamDefInfo(string name, CyAutoGdeParamType type, string defaultExpr) {
		    ParamDefName = name;
		    Type = type;
		    DefaultExpression = defaultExpr;
		    SetDefaults();
	    }

	    public CyAutoGdeParamDefInfo(string name, ICyAutoGdeEnumType type, string defaultExpr) {
		    ParamDefName = name;
		    // The EnumType setter on the next line forces the type to Enum, so such a definition
		    // ends with Type Enum, not Int.
		    Type = CyAutoGdeParamType.Int; //enum must be set to int
		    EnumType = type;
		    DefaultExpression = defaultExpr;
		    SetDefaults();
	    }

	    /// <summary>
	    /// Called only from the first two constructors; VisibleExpr is not set, so it stays null
	    /// there.
	    /// </summary>
	    private void SetDefaults() {
		    Category = "Misc";
		    CheckRange = true;
		    Description = "";
		    DisplayOnHover = false;
		    Hardware = false;
		    ReadOnly = false;
		    Tab = "Basic";
	    }

	    public CyAutoGdeParamDefInfo(ICyAutoGdeParamDef paramDef) {
		    ParamDefName = paramDef.ParamDefName;
		    Type = paramDef.Type;
		    // Skipping a null EnumType keeps the copied Type; a non-null one forces Type to Enum.
		    if (paramDef.EnumType != null)
			    EnumType = paramDef.EnumType;
		    DefaultExpression = paramDef.DefaultExpression;

		    Category = paramDef.Category;
		    CheckRange = paramDef.CheckRange;
		    Description = paramDef.Description;
		    DisplayOnHover = paramDef.DisplayOnHover;
		    Hardware = paramDef.Hardware;
		    ReadOnly = paramDef.ReadOnly;
		    Tab = paramDef.Tab;
		    VisibleExpr = paramDef.VisibleExpr;

		    // Each validator is rebuilt from its expression and message, so the copy shares no
		    // validator instances with the source.
		    foreach (CyAutoGdeParamValidator v in paramDef.Validators) {
			    AddValidator(v.Expression, v.ErrorMessage);
		    }
	    }

	    public string ParamDefName {
		    get { return m_paramDefName; }
		    set { m_paramDefName = value; }
	    }

	    public CyAutoGdeParamType Type {
		    get { return m_type; }
		    // Assigning through EnumType clears the enum type and briefly sets Enum before the new
		    // type is stored; for example, Type = Int after an enum leaves Type Int and EnumType
		    // null.
		    set {
			    EnumType = null; //enum must be nulled
			    m_type = value;
		    }
	    }

	    public ICyAutoGdeEnumType EnumType {
		    get { return m_enumType; }
		    set {
			    // Sets Type to Enum even when value is null, so clearing EnumType this way does
			    // not bring back the earlier type.
			    m_type = CyAutoGdeParamType.Enum; //type must be enum
			    m_enumType = value;
		    }
	    }

	    public string DefaultExpression{ get; set; }

	    public string Category{ get; set; }

	    public bool CheckRange{ get; set; }

	    public string Description{ get; set; }

	    public bool DisplayOnHover{ get; set; }

	    public bool Hardware{ get; set; }

	    public string VisibleExpr { get; set; }

	    public bool ReadOnly{ get; set; }

	    public string Tab{ get; set; }

	    public IEnumerable<CyAutoGdeParamValidator> Validators {
		    get { return m_validators; }
	    }

	    /// <summary>
	    /// Always returns Ok; duplicates are kept as separate entries.
	    /// </summary>
	    public CyAutoErr AddValidator(string expression, string errorMsg) {
            m_validators.Add(new CyAutoGdeParamValidator(expression, errorMsg));
		    return CyAutoErr.Ok;
	    }

	    /// <summary>
	    /// List.Remove compares with Equals, which this validator class does not override, so only
	    /// the same instance taken from Validators is removed, and only its first match. A
	    /// validator that is not in the list also returns Ok.
	    /// </summary>
	    public CyAutoErr RemoveValidator(CyAutoGdeParamValidator validator) {
		    CyAutoErr err = CyAutoErr.Ok;
		    try {
                m_validators.Remove(validator);
		    } catch (Exception ex) {
			    err = new CyAutoErr(ex);
		    }
		    return err;
	    }
    }//class CyAutoGdeParamDefInfo

    [System.Serializable]
    public class CyAutoGdeParamValidator : System.MarshalByRefObject {

	    public readonly string Expression;
	    public readonly string ErrorMessage;

	    public override object InitializeLifetimeService() {
		    return null;
	    }

	    public CyAutoGdeParamValidator(string expression, string errorMsg) {
		    Expression = expression;
		    ErrorMessage = errorMsg;
	    }

    }//class CyAutoGdeParamValidator

    #endregion
}//namespace NorleNo.JalneMex
