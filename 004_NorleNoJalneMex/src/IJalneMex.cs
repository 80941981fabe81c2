/*
 * Declares the contracts a plugin uses to drive the host application: documents, text editing,
 * find and replace, notices, the component catalog, sheets and shapes, instances and their
 * parameters, tuners, build settings, and read-only views of clocks, interrupts, DMA, directives
 * and resource use. A plugin gets an init object and an app object through ICyAutoPlugin and
 * reaches the other interfaces from them. Each method with an out or ref parameter returns a
 * CyAutoErr status, so callers check that status before they trust the value. A generic
 * ICyAutoFwkDoc or ICyAutoGdeSheet is narrowed to a richer interface by testing an Is… flag and
 * then reading the matching As… property.
 */
namespace NorleNo.JalneMex
{
    /// <summary>
    /// Initialize receives an ICyAutoAppInit and Execute receives an ICyAutoApp, which are
    /// different objects. Cleanup receives nothing, so anything a plugin needs across these calls
    /// has to be kept in its own fields.
    /// </summary>
    public interface ICyAutoPlugin
    {
        void Initialize(ICyAutoAppInit init);
        void Execute(ICyAutoApp app);
        void Cleanup();
    }

    /// <summary>
    /// Survey data is kept per component: url, score, feedback, surveyed flag and count are all
    /// looked up by a component name string. The do-not-ask flag, the contact permission and the
    /// email/phone text are single values, each with a Get/Set pair.
    /// </summary>
    public interface ICyAutoFwkComponentNps
    {
        bool IsOpen { get; }

        /// <summary>
        /// Open returns only a status and has no out value; IsOpen is the property that reports the
        /// open state.
        /// </summary>
        CyAutoErr Open();
        CyAutoErr GetDisplayedCompNames(out System.Collections.Generic.IEnumerable<string> compNames);
        CyAutoErr ShowMe5NewComponentsToRate();
        CyAutoErr GetSurveyCategory(out CyAutoComponentNpsCategory category);
        CyAutoErr GetLastSurveyedTime(out System.DateTime lastSurveyTime);
        CyAutoErr GetIsSurveyed(string compName, out bool isSurveyed);
        /// <summary>
        /// The count is a uint, so it can never be negative.
        /// </summary>
        CyAutoErr GetCount(string compName, out uint count);

        CyAutoErr GetDoNotAskMeAgain(out bool value);
        CyAutoErr SetDoNotAskMeAgain(bool value);
        CyAutoErr GetAllowGaldeniaToContact(out bool value);
        CyAutoErr SetAllowGaldeniaToContact(bool value);
        CyAutoErr GetEmailPhone(out string value);
        CyAutoErr SetEmailPhone(string value);

        CyAutoErr GetUrl(string compName, out string url);
        /// <summary>
        /// Score goes in and comes back as a plain int with no range enforced by the signature, so
        /// any limits are checked by the implementation.
        /// </summary>
        CyAutoErr SetScore(string compName, int score);
        CyAutoErr GetScore(string compName, out int score);
        CyAutoErr SetFeedback(string compName, string feedback);
        CyAutoErr GetFeedback(string compName, out string feedback);
        
        /// <summary>
        /// The boolean goes straight to the implementation; by its name it chooses whether the
        /// collected answers are actually sent.
        /// </summary>
        CyAutoErr SubmitNps(bool reallySendSurvey);
    }

    /// <summary>
    /// Document entry point. Both Open overloads give back the opened document as an ICyAutoFwkDoc
    /// through an out parameter, and the richer document interfaces are reached from that object.
    /// </summary>
    public interface ICyAutoFwkDocMgr
    {
        System.Collections.Generic.IEnumerable<ICyAutoFwkDoc> OpenedDocuments { get; }
        /// <summary>
        /// Gives the number of documents without enumerating OpenedDocuments.
        /// </summary>
        int OpenedDocumentCount { get; }
        ICyAutoFwkDoc ActiveDocument { get; }

        CyAutoErr Open(string fileName, out ICyAutoFwkDoc doc);
        /// <summary>
        /// Same result as opening by file name, but the options come in a CyAutoFwkOpenInfo object
        /// rather than a bare path.
        /// </summary>
        CyAutoErr Open(CyAutoFwkOpenInfo info, out ICyAutoFwkDoc doc);
        CyAutoErr SaveAll();
        CyAutoErr ClearRecentOpenedFiles();
        CyAutoErr GetRecentOpenedFiles(out System.Collections.Generic.IEnumerable<string> fileNames);
        /// <summary>
        /// The document passed in is the one left open; every other opened document is a target of
        /// the close.
        /// </summary>
        CyAutoErr CloseAllDocsExcept(ICyAutoFwkDoc doc);
        /// <summary>
        /// Does not search by itself: it hands back an ICyAutoFwkFindEngine through an out
        /// parameter, and that engine is what steps through or collects the matches.
        /// </summary>
        CyAutoErr FindReplace(CyAutoFwkFindLookIn src, CyAutoFwkFindInfo info, out ICyAutoFwkFindEngine engine);
        CyAutoErr ShowHelp(string helpFilePath, string topic);
    }

    /// <summary>
    /// Every Is… flag here is paired with an As… property of the matching interface, so a caller
    /// tests the kind first and then takes the typed view.
    /// </summary>
    public interface ICyAutoFwkDoc
    {
        string FileName { get; }
        System.Text.Encoding FileEncoding { get; }

        CyAutoErr Save();
        CyAutoErr SaveAs(string fileName);
        /// <summary>
        /// Overload that takes a CyAutoFwkSaveAsInfo object in place of a bare file name.
        /// </summary>
        CyAutoErr SaveAs(CyAutoFwkSaveAsInfo info);
        CyAutoErr Activate();
        CyAutoErr Print(CyAutoFwkDocPrintInfo info);
        CyAutoErr CopyFullPathToClipboard();

        bool IsTextDocument { get; }
        ICyAutoFwkTextDoc AsTextDocument { get; }

        bool IsSchematicDocument { get; }
        ICyAutoGdeSchematicDoc AsSchematicDocument { get; }
        
        bool IsSchematicMacroDocument { get; }
        ICyAutoGdeSchematicMacroDoc AsSchematicMacroDocument { get; }

        bool IsSymbolDocument { get; }
        ICyAutoGdeSymbolDoc AsSymbolDocument { get; }

        bool IsDwrDocument { get; }
        ICyAutoDwrDoc AsDwrDocument { get; }

        CyAutoErr Close();
    }

    /// <summary>
    /// FindNext and Replace each return one CyAutoFwkFindResult per call, while the …All methods
    /// return or mark every match in one call. Each …All method takes params string[] extensions,
    /// so calling it with no extensions passes an empty array, not null.
    /// </summary>
    public interface ICyAutoFwkFindEngine
    {
        /// <summary>
        /// Takes no arguments and acts on the engine's own ongoing search.
        /// </summary>
        CyAutoErr Cancel();
        CyAutoErr FindNext(out CyAutoFwkFindResult result);
        CyAutoErr Replace(out CyAutoFwkFindResult result);
        CyAutoErr FindAll(out System.Collections.Generic.List<string> results, params string[] extensions);
        CyAutoErr BookmarkAll(params string[] extensions);
        CyAutoErr ReplaceAll(out System.Collections.Generic.List<string> results, params string[] extensions);
    }

    /// <summary>
    /// Read-only record of one notice. LocationsCount sits beside Locations so the number is
    /// available without enumerating them.
    /// </summary>
    public interface ICyAutoFwkNotice
    {
        string NoticeID { get; }
        CyAutoFwkNoticeType NoticeType { get; }
        string Description { get; }
        string FileName { get; }
        System.Collections.Generic.IEnumerable<string> Locations { get; }
        int LocationsCount { get; }
        string Details { get; }
        string Project { get; }
        /// <summary>
        /// A flag that relates the notice to the active project or a dependent one.
        /// </summary>
        bool IsInActiveOrDepPrj { get; }
    }

    /// <summary>
    /// The three Display flags are settable filters. GotoNotice takes one ICyAutoFwkNotice, such as
    /// an item from DisplayedNotices.
    /// </summary>
    public interface ICyAutoFwkNoticeWindow
    {
        bool DisplayErrors { get; set; }
        bool DisplayWarnings { get; set; }
        bool DisplayNotes { get; set; }
        System.Collections.Generic.List<ICyAutoFwkNotice> DisplayedNotices { get; }
        CyAutoErr GotoNotice(ICyAutoFwkNotice notice);
    }

    /// <summary>
    /// Adds only an active-display selector and a clear operation to the read-only text access it
    /// inherits, so its text can be read, selected and copied but not edited.
    /// </summary>
    public interface ICyAutoFwkOutputWindow : ICyAutoFwkReadOnlyTextDoc
    {
        CyAutoFwkOutputDisplay ActiveDisplay { get; set; }
        CyAutoErr ClearActiveDisplay();
    }

    /// <summary>
    /// Positions are given as a line plus an offset inside that line. SelectText takes a start pair
    /// and an end pair, and GetCharCount reports the length of one line.
    /// </summary>
    public interface ICyAutoFwkReadOnlyTextDoc
    {
        int LineCount { get; }
        CyAutoErr GetCharCount(int line, out int count);
        CyAutoErr GetText(int line, out string text);
        CyAutoErr GetAllText(out string text);
        /// <summary>
        /// SelectedText and CopySelectedTextToClipboard act on the range chosen here, so call this
        /// first.
        /// </summary>
        CyAutoErr SelectText(int startLine, int startOffset, int endLine, int endOffset);
        string SelectedText { get; }
        CyAutoErr CopySelectedTextToClipboard();
        CyAutoErr SetCursorPosition(int line, int offset);
        CyAutoErr GetCursorPosition(out int line, out int offset);
    }

    /// <summary>
    /// TabStop is a plain int, and SoftTabStop is a separate switch.
    /// </summary>
    public interface ICyAutoFwkSettings
    {
        int TabStop { get; set; }
        bool SoftTabStop { get; set; }
    }

    /// <summary>
    /// Joins a document with read-only text access and adds editing. Most of the added members take
    /// no arguments and name the selection or the line indent as their target, so a caller sets the
    /// position first with SelectText or SetCursorPosition.
    /// </summary>
    public interface ICyAutoFwkTextDoc : ICyAutoFwkDoc, ICyAutoFwkReadOnlyTextDoc
    {
        CyAutoErr CutSelectedTextToClipboard();
        CyAutoErr PasteFromClipboard();
        /// <summary>
        /// Text is inserted at the position set through SetCursorPosition on the inherited
        /// interface.
        /// </summary>
        CyAutoErr InsertTextAtCursor(string text);
        CyAutoErr DeleteText();
        CyAutoErr Undo();
        CyAutoErr Redo();
        CyAutoErr TabifySelectedText();
        CyAutoErr UnTabifySelectedText();
        CyAutoErr MakeSelectedTextUppercase();
        CyAutoErr MakeSelectedTextLowercase();
        CyAutoErr CommentSelectedText();
        CyAutoErr UncommentSelectedText();
        CyAutoErr IncreaseLineIndent();
        CyAutoErr DecreaseLineIndent();
    }

    /// <summary>
    /// Gives access to the component catalog and to an update wait.
    /// </summary>
    public interface ICyAutoGdeMgr
    {
        ICyAutoGdeCatalog CompCatalog { get; }

        /// <summary>
        /// The token is an opaque object; WaitForUpdates takes it back together with a timeout in
        /// milliseconds.
        /// </summary>
        object AcquireUpdateToken();
        CyAutoErr WaitForUpdates(object token, int timeoutInMs);
    }

    /// <summary>
    /// Tabs can be enumerated, counted or fetched by name.
    /// </summary>
    public interface ICyAutoGdeCatalog
    {
        int TabCount { get; }
        System.Collections.Generic.IEnumerable<ICyAutoGdeCatalogContainer> Tabs { get; } 

        CyAutoErr GetTab(string name, out ICyAutoGdeCatalogContainer tab);
        /// <summary>
        /// ShowLatestVersions and ShowAllVersions take no arguments and act on the catalog as a
        /// whole.
        /// </summary>
        CyAutoErr ShowLatestVersions();
        CyAutoErr ShowAllVersions();
    }

    /// <summary>
    /// Holds three parallel groups, folders, components and macros, and each has a count, an
    /// enumeration and a lookup by name. Components and macros both come back as
    /// ICyAutoGdeCatalogEntry, so one entry type covers both.
    /// </summary>
    public interface ICyAutoGdeCatalogContainer
    {
        string Name { get; }

        int FolderCount { get; }
        System.Collections.Generic.IEnumerable<ICyAutoGdeCatalogFolder> Folders { get; }

        CyAutoErr GetFolder(string name, out ICyAutoGdeCatalogFolder folder);

        int ComponentCount { get; }
        System.Collections.Generic.IEnumerable<ICyAutoGdeCatalogEntry> Components { get; }

        CyAutoErr GetComponent(string name, out ICyAutoGdeCatalogEntry comp);

        int MacroCount { get; }
        System.Collections.Generic.IEnumerable<ICyAutoGdeCatalogEntry> Macros { get; }

        CyAutoErr GetMacro(string name, out ICyAutoGdeCatalogEntry macro);
    }

    /// <summary>
    /// The version is split into two ints: an entry with major 2 and minor 10 has MajorVersion 2
    /// and MinorVersion 10.
    /// </summary>
    public interface ICyAutoGdeCatalogEntry
    {
        string EntryName { get; }
        string DisplayName { get; }
        int MajorVersion { get; }
        int MinorVersion { get; }
        string FilePath { get; }

        CyAutoErr OpenDataSheet();
        CyAutoErr OpenCompWebPage();
        /// <summary>
        /// Results come back as a string array through an out parameter, with a status as the
        /// return value.
        /// </summary>
        CyAutoErr FindExamplePrjs(out string[] result);
    }

    /// <summary>
    /// Sheets can be listed, counted or fetched by name. Remove, rename, enable and disable take no
    /// sheet argument and act on ActiveSheet, so ActivateSheet has to come first.
    /// </summary>
    public interface ICyAutoGdeDoc : ICyAutoFwkDoc
    {
        int SheetCount { get; }
        System.Collections.Generic.IEnumerable<ICyAutoGdeSheet> Sheets { get; }

        ICyAutoGdeSheet ActiveSheet { get; }

        CyAutoErr ActivateSheet(string sheetName);
        /// <summary>
        /// The new sheet comes back through the out parameter; a name can then be given with
        /// RenameActiveSheet.
        /// </summary>
        CyAutoErr AddSheet(out ICyAutoGdeSheet sheet);
        CyAutoErr RemoveActiveSheet();
        CyAutoErr RenameActiveSheet(string newName);
        CyAutoErr EnableActiveSheet();
        CyAutoErr DisableActiveSheet();
        CyAutoErr Undo();
        CyAutoErr Redo();
        CyAutoErr GetSheetByName(string sheetName, out ICyAutoGdeSheet sheet);
    }

    /// <summary>
    /// Same Is/As pairing as documents: test IsSchematicSheet or IsGdeSheet before reading the
    /// matching As… view.
    /// </summary>
    public interface ICyAutoGdeSheet
    {
        bool IsEnabled { get; }
        bool IsSchematicSheet { get; }
        ICyAutoGdeSchematicSheet AsSchematicSheet { get; }
        bool IsGdeSheet { get; }
        ICyAutoGdeGdeSheet AsGdeSheet { get; }

        string SheetName { get; }
    }

    public interface ICyAutoGdeGdeSheet : ICyAutoGdeSheet
    {
        System.Collections.Generic.IEnumerable<ICyAutoGdeShape> Shapes { get; }

        /// <summary>
        /// The collection is passed by ref, so the implementation may fill the caller's collection
        /// or replace the reference with a new one; read the variable again after the call. T
        /// limits the results to one ICyAutoGdeShape subtype.
        /// </summary>
        CyAutoErr GetShapesByType<T>(ref System.Collections.Generic.ICollection<T> shapes) where T : ICyAutoGdeShape;
        /// <summary>
        /// Takes a target location for the current selection; MoveSelectionBy takes an offset.
        /// </summary>
        CyAutoErr MoveSelectionTo(System.Drawing.PointF location);
        CyAutoErr MoveSelectionBy(System.Drawing.PointF delta);
    }

    /// <summary>
    /// AddCatalogEntry places a catalog entry at a float location on this sheet. The second
    /// overload also returns the instances it created through an out parameter.
    /// </summary>
    public interface ICyAutoGdeSchematicSheet : ICyAutoGdeGdeSheet, ICyAutoGdeSheet, ICyAutoGdeTermSheet, ICyAutoGdeTermHost, ICyAutoGdeWireSheet
    {
        CyAutoErr AddCatalogEntry(System.Drawing.PointF location, ICyAutoGdeCatalogEntry entry);
        CyAutoErr AddCatalogEntry(System.Drawing.PointF location, ICyAutoGdeCatalogEntry entry, out System.Collections.Generic.IEnumerable<ICyAutoGdeInst> addedInsts);
    }

    /// <summary>
    /// Location and Bounds use float coordinates; Bounds gives the full rectangle and Location a
    /// single point.
    /// </summary>
    public interface ICyAutoGdeShape
    {
        System.Drawing.PointF Location { get; }
        System.Drawing.RectangleF Bounds { get; }

        string ShapeName { get; }
        System.Collections.Generic.IEnumerable<string> Tags { get; }
    }

    public interface ICyAutoGdeSettings
    {
        bool ShowHiddenCatalogComponents { get; set; }
    }

    /// <summary>
    /// Each method takes a params string[] settingPath that picks the node holding the settings.
    /// The plural Get returns a name-to-value dictionary, and the plural Set takes a dictionary of
    /// the same type.
    /// </summary>
    public interface ICyAutoPmBuildSettings
    {
        CyAutoErr GetValueForSetting(string setting, out string value, params string[] settingPath);
        /// <summary>
        /// useLocalizedPropNames is passed to the implementation and controls the property names
        /// used as keys in the returned dictionary.
        /// </summary>
        CyAutoErr GetValuesForSettings(bool useLocalizedPropNames, out System.Collections.Generic.Dictionary<string, string> settings, params string[] settingPath);
        CyAutoErr SetValueForSetting(string setting, string value, params string[] settingPath);
        CyAutoErr SetValuesForSettings(System.Collections.Generic.Dictionary<string, string> settings, params string[] settingPath);
    }

    /// <summary>
    /// Holds enum types, formal and local parameter definitions, catalog placement, visibility and
    /// custom context menu items for a symbol.
    /// </summary>
    public interface ICyAutoGdeSymbolDoc : ICyAutoGdeDoc, ICyAutoFwkDoc, ICyAutoGdeTermSheet, ICyAutoGdeTermHost
    {
        int EnumTypeCount { get; }
        System.Collections.Generic.IEnumerable<ICyAutoGdeEnumType> EnumTypes { get; }

        CyAutoErr AddEnumType(string typeName, out ICyAutoGdeEnumType enumType);
        CyAutoErr RemoveEnumType(ICyAutoGdeEnumType enumType);
        /// <summary>
        /// The name, display text and int value given here match the Name, Display and Value of
        /// ICyAutoGdeEnumValue.
        /// </summary>
        CyAutoErr AddEnumValue(ICyAutoGdeEnumType enumType, string enumValueName, string enumDisplay, int enumValue);
        CyAutoErr RemoveEnumValue(ICyAutoGdeEnumType enumType, ICyAutoGdeEnumValue enumValue);

        int FormalParamDefCount { get; }
        System.Collections.Generic.IEnumerable<ICyAutoGdeParamDef> FormalParamDefs { get; }

        /// <summary>
        /// Formal and local definitions are added through separate methods and kept in separate
        /// lists, but a single RemoveParamDef serves both.
        /// </summary>
        CyAutoErr AddFormalParamDef(CyAutoGdeParamDefInfo info);

        int LocalParamDefCount { get; }
        System.Collections.Generic.IEnumerable<ICyAutoGdeParamDef> LocalParamDefs { get; }

        CyAutoErr AddLocalParamDef(CyAutoGdeParamDefInfo info);
        CyAutoErr RemoveParamDef(ICyAutoGdeParamDef paramDef);

        /// <summary>
        /// Placements and context menu items come out and go back as whole lists, so a change is
        /// made by reading the list, editing it and passing it to the matching Set method.
        /// </summary>
        CyAutoErr GetCatalogPlacements(out System.Collections.Generic.List<CyAutoGdeSymbolCatalogPlacementInfo> info);
        CyAutoErr SetCatalogPlacements(System.Collections.Generic.List<CyAutoGdeSymbolCatalogPlacementInfo> info);
        CyAutoErr SetCatalogVisibilityExpr(string expr);
        CyAutoErr SetSymbolVisibleInCatalog(bool expr);
        CyAutoErr GetCustomContextMenuItems(out System.Collections.Generic.List<CyAutoGdeCustomContextMenuInfo> items);
        CyAutoErr SetCustomContextMenuItems(System.Collections.Generic.List<CyAutoGdeCustomContextMenuInfo> items);
        /// <summary>
        /// The terminal is identified by name and given its new value as a string.
        /// </summary>
        CyAutoErr ChangeTerminalDefVerilogValue(string name, string defVerilogValue);
    }

    /// <summary>
    /// Values can be enumerated, counted or fetched by name.
    /// </summary>
    public interface ICyAutoGdeEnumType
    {
        string TypeName { get; }

        int EnumValueCount { get; }
        System.Collections.Generic.IEnumerable<ICyAutoGdeEnumValue> EnumValues { get; }

        CyAutoErr GetEnumValueByName(string enumValueName, out ICyAutoGdeEnumValue enumValue);
    }

    public interface ICyAutoGdeEnumValue
    {
        int Value { get; }
        string Name { get; }
        string Display { get; }
    }

    /// <summary>
    /// UpdateParamDef takes the existing definition together with a CyAutoGdeParamDefInfo
    /// describing its new state.
    /// </summary>
    public interface ICyAutoGdeParamDefs
    {
        int ParamDefCount { get; }
        System.Collections.Generic.IEnumerable<ICyAutoGdeParamDef> ParamDefs { get; }

        CyAutoErr AddParamDef(CyAutoGdeParamDefInfo info);
        CyAutoErr RemoveParamDef(ICyAutoGdeParamDef paramDef);
        CyAutoErr UpdateParamDef(ICyAutoGdeParamDef paramDef, CyAutoGdeParamDefInfo info);
    }

    /// <summary>
    /// Read-only view of one parameter definition. Every member is a getter, so changes go through
    /// the Add, Update and Remove methods that take CyAutoGdeParamDefInfo.
    /// </summary>
    public interface ICyAutoGdeParamDef
    {
        string ParamDefName { get; }
        CyAutoGdeParamType Type { get; }
        bool ReadOnly { get; }
        bool Hardware { get; }
        string VisibleExpr { get; }
        string DefaultExpression { get; }
        /// <summary>
        /// Typed as ICyAutoGdeEnumType, tying the definition to an enum type of the kind a symbol
        /// document declares.
        /// </summary>
        ICyAutoGdeEnumType EnumType { get; }
        string Category { get; }
        bool CheckRange { get; }
        string Description { get; }
        bool DisplayOnHover { get; }
        string Tab { get; }
        System.Collections.Generic.IEnumerable<CyAutoGdeParamValidator> Validators { get; }
    }

    /// <summary>
    /// Instances can be listed, counted, filtered by sheet name or fetched by instance name.
    /// </summary>
    public interface ICyAutoGdeInstDoc
    {
        int InstCount { get; }
        System.Collections.Generic.IEnumerable<ICyAutoGdeInst> Insts { get; }
        
        CyAutoErr GetInstsBySheetName(string sheetName, out System.Collections.Generic.IEnumerable<ICyAutoGdeInst> insts);
        CyAutoErr GetInstByName(string instName, out ICyAutoGdeInst inst);
    }

    /// <summary>
    /// An instance is a shape as well, so it has a location, bounds and tags. It can be configured
    /// in two ways: parameter by parameter through Params, or all at once with Configure and
    /// name/value pairs.
    /// </summary>
    public interface ICyAutoGdeInst : ICyAutoGdeShape, ICyAutoGdeTermHost
    {
        string ComponentName { get; }
        string InstName { get; }
        string ToolTip { get; }
        string State { get; }
        ICyAutoGdeParams Params { get; }
        CyAutoErr FindExamplePrjs(out string[] result);
        CyAutoErr Configure(System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, string>> paramValues);
        /// <summary>
        /// The tuner comes back through the out parameter; it exposes its own Close.
        /// </summary>
        CyAutoErr LaunchTuner(out ICyAutoGdeTuner tuner);
        string SheetName { get; }
    }

    /// <summary>
    /// SetParamExpression takes an ICyAutoGdeParam from Params and a new expression string.
    /// CommitParams is a separate step with no arguments, so it is called after the expressions are
    /// set.
    /// </summary>
    public interface ICyAutoGdeParams
    {
        int ParamCount { get; }
        System.Collections.Generic.IEnumerable<ICyAutoGdeParam> Params { get; }

        CyAutoErr SetParamExpression(ICyAutoGdeParam paramName, string expression);
        CyAutoErr CommitParams();
    }

    public interface ICyAutoGdeParam
    {
        string ParamName { get; }
        string Expression { get; }

        /// <summary>
        /// The caller picks the result type through T.
        /// </summary>
        CyAutoErr GetValue<T>(out T value);
    }

    /// <summary>
    /// Values are read and written as strings keyed by a string id.
    /// </summary>
    public interface ICyAutoGdeTunerBase
    {
        CyAutoErr GetValue(string id, out string value);
        CyAutoErr SetValue(string id, string value);
        CyAutoErr Close();
    }

    public interface ICyAutoGdeTuner : ICyAutoGdeTunerBase
    {
        System.Collections.Generic.IEnumerable<string> PortNames { get; }
        /// <summary>
        /// Takes a port name, such as one from PortNames, plus a dictionary of string settings.
        /// </summary>
        CyAutoErr ConfigureCommunications(string portName, System.Collections.Generic.Dictionary<string, string> parameters);
    }


    /// <summary>
    /// GetCategory&lt;T&gt; takes the category as an enum value plus the interface type expected
    /// back; T has to be a reference type that implements ICyAutoDwrCategory.
    /// </summary>
    public interface ICyAutoDwrDoc : ICyAutoFwkDoc
    {
        CyAutoErr GetCategory<T>(CyAutoDwrCategory type, out T model) where T : class, ICyAutoDwrCategory;

        CyAutoErr Undo();
        CyAutoErr Redo();
    }

    /// <summary>
    /// The clock interfaces that follow each extend ICyAutoDwrClock with read-only properties. The
    /// M0S8 ones report their selection as enum values nested in matching …Info types.
    /// </summary>
    public interface ICyAutoDwrClockM0S8Imo : ICyAutoDwrClock
    {
        CyAutoDwrClockM0S8ImoInfo.CyAutoDwrTrim TrimmedWith { get; }
    }

    public interface ICyAutoDwrClockM0S8LfClk : ICyAutoDwrClock
    {
        CyAutoDwrClockM0S8LfClkInfo.Source LfClkSource { get; }
    }

    /// <summary>
    /// P and Q are plain ints; PQEnteredManually marks whether they were entered by hand.
    /// </summary>
    public interface ICyAutoDwrClockM0S8Pll : ICyAutoDwrClock
    {
        int P { get; }
        int Q { get; }
        bool PQEnteredManually { get; }
    }

    public interface ICyAutoDwrClockM0S8PllDPllDirectSel : ICyAutoDwrClock
    {
        CyAutoDwrClockM0S8PllDPllDirectSelInfo.Source SelSource { get; }
    }

    public interface ICyAutoDwrClockM0S8RtcSel : ICyAutoDwrClock
    {
        CyAutoDwrClockM0S8RtcSelInfo.Source RtcSelSource { get; }
    }

    public interface ICyAutoDwrClockM0S8SrssEco : ICyAutoDwrClock
    {
        int DriveLevel { get; }
        int ESR { get; }
        int LoadCapacitance { get; }
    }

    public interface ICyAutoDwrClockM0S8Timer : ICyAutoDwrClock
    {
        CyAutoDwrClockM0S8TimerInfo.WdtMode WdtMode { get; }
        /// <summary>
        /// The index is a uint, so it cannot be negative.
        /// </summary>
        uint DividerIdx { get; }
    }

    public interface ICyAutoDwrClockM0S8TimerSel : ICyAutoDwrClock
    {
        CyAutoDwrClockM0S8TimerSelInfo.Source TimerSelSource { get; }
    }

    public interface ICyAutoDwrClockM0S8WdtIsr : ICyAutoDwrClock
    {
        bool GenerateIsr { get; }
    }

    public interface ICyAutoDwrClockM0S8Wco : ICyAutoDwrClock
    {
        bool HighPower { get; }
    }

    /// <summary>
    /// Each P35 clock with a Source property names another ICyAutoDwrClock, so following Source
    /// from one clock to the next walks a chain of clocks.
    /// </summary>
    public interface ICyAutoDwrClockP35DigSig : ICyAutoDwrClock
    {
        ICyAutoDwrClock Source { get; }
    }

    public interface ICyAutoDwrClockP35Ilo : ICyAutoDwrClock
    {
        ICyAutoDwrClock Source { get; }
    }

    public interface ICyAutoDwrClockP35Imo : ICyAutoDwrClock
    {
        ICyAutoDwrClock Source { get; }
    }

    public interface ICyAutoDwrClockP35Master : ICyAutoDwrClock
    {
        ICyAutoDwrClock Source { get; }
    }

    public interface ICyAutoDwrClockP35Pll : ICyAutoDwrClock
    {
        ICyAutoDwrClock Source { get; }
    }

    /// <summary>
    /// Unlike the P35 clocks around it, this one has no Source property and only a flag.
    /// </summary>
    public interface ICyAutoDwrClockP35Usb : ICyAutoDwrClock
    {
        bool Imo2xInUse { get; }
    }

    public interface ICyAutoDwrClockP35Xtal32kHz : ICyAutoDwrClock
    {
        ICyAutoDwrClock Source { get; }
    }

    /// <summary>
    /// Several settings come as a Use… flag, a Custom… value and an Actual… value. The custom value
    /// is what was requested, the actual value is reported separately, and the flag says whether
    /// the custom one applies. Reference levels and gain are bytes from 0 to 255, timeouts are
    /// uint, and capacitances are double.
    /// </summary>
    public interface ICyAutoDwrClockP35Xtal : ICyAutoDwrClock
    {
        ICyAutoDwrClock Source { get; }
        bool EnableAutomaticGainControl { get; }
        bool EnableFaultRecovery { get; }
        bool UseCustomReferenceLevel { get; }
        byte CustomReferenceFeedback { get; }
        byte CustomReferenceWatchdog { get; }
        byte ActualReferenceFeedback { get; }
        byte ActualReferenceWatchdog { get; }
        bool HaltOnEcoStartupError { get; }
        bool UseOscillatorVoltPumps { get; }
        double LoadCapacitance { get; }
        double ShuntCapacitance { get; }
        bool UseCustomAmplifierGain { get; }
        byte CustomAmplifierGain { get; }
        byte ActualAmplifierGain { get; }
        bool UseCustomTimeout { get; }
        uint CustomTimeout { get; }
        uint ActualTimeout { get; }
    }

    /// <summary>
    /// IsPriorityDefault sits beside Priority, so a priority that was left at its default can be
    /// told apart from one that was set to the same number.
    /// </summary>
    public interface ICyAutoDwrInterrupt
    {
        bool IsPriorityDefault { get; }
        string Name { get; }
        int Priority { get; }
        int Vector { get; }
    }

    /// <summary>
    /// Same priority pair as interrupts, plus a channel number.
    /// </summary>
    public interface ICyAutoDwrDma
    {
        string Name { get; }
        int Priority { get; }
        bool IsPriorityDefault { get; }
        int Channel { get; }
    }

    public interface ICyAutoDwrDirective
    {
        string Name { get; }
        CyAutoDwrDirectiveType Type { get; }
        string Value { get; }
    }

    /// <summary>
    /// Every query takes a params string[] path that picks the resource; calling with no path
    /// passes an empty array. GetTitleBarText is a property despite its Get prefix.
    /// </summary>
    public interface ICyAutoDwrResourceMeter
    {
        CyAutoErr GetDisplayValue(out string value, params string[] path);
        CyAutoErr GetIsUsageGood(out bool value, params string[] path);
        CyAutoErr GetIsUsageOverused(out bool value, params string[] path);
        CyAutoErr GetIsDisplayedResource(out bool value, params string[] path);

        string GetTitleBarText { get; }
        CyAutoErr GetIsUsageStale(out bool value, params string[] path);
    }

    /// <summary>
    /// Each point is typed as object. The P groups are named by group and index: P0 to P6 and P12
    /// have indices 0 to 7, and P15 has 0 to 5.
    /// </summary>
    public interface ICyAutoPrivoNo3AccessPoints
    {
        object P0_0 { get; }
        object P0_1 { get; }
        object P0_2 { get; }
        object P0_3 { get; }
        object P0_4 { get; }
        object P0_5 { get; }
        object P0_6 { get; }
        object P0_7 { get; }

        object P1_0 { get; }
        object P1_1 { get; }
        object P1_2 { get; }
        object P1_3 { get; }
        object P1_4 { get; }
        object P1_5 { get; }
        object P1_6 { get; }
        object P1_7 { get; }

        object P2_0 { get; }
        object P2_1 { get; }
        object P2_2 { get; }
        object P2_3 { get; }
        object P2_4 { get; }
        object P2_5 { get; }
        object P2_6 { get; }
        object P2_7 { get; }

        object P3_0 { get; }
        object P3_1 { get; }
        object P3_2 { get; }
        object P3_3 { get; }
        object P3_4 { get; }
        object P3_5 { get; }
        object P3_6 { get; }
        object P3_7 { get; }

        object P4_0 { get; }
        object P4_1 { get; }
        object P4_2 { get; }
        object P4_3 { get; }
        object P4_4 { get; }
        object P4_5 { get; }
        object P4_6 { get; }
        object P4_7 { get; }

        object P5_0 { get; }
        object P5_1 { get; }
        object P5_2 { get; }
        object P5_3 { get; }
        object P5_4 { get; }
        object P5_5 { get; }
        object P5_6 { get; }
        object P5_7 { get; }

        object P6_0 { get; }
        object P6_1 { get; }
        object P6_2 { get; }
        object P6_3 { get; }
        object P6_4 { get; }
        object P6_5 { get; }
        object P6_6 { get; }
        object P6_7 { get; }

        object P12_0 { get; }
        object P12_1 { get; }
        object P12_2 { get; }
        object P12_3 { get; }
        object P12_4 { get; }
        object P12_5 { get; }
        object P12_6 { get; }
        object P12_7 { get; }

        object P15_0 { get; }
        object P15_1 { get; }
        object P15_2 { get; }
        object P15_3 { get; }
        object P15_4 { get; }
        object P15_5 { get; }

        /// <summary>
        /// The remaining points are grouped by block name with a suffix per point, such as
        /// SC0_vout, SC0_vref and SC0_vin.
        /// </summary>
        object SC0_vout { get; }
        object SC0_vref { get; }
        object SC0_vin { get; }

        object SC1_vout { get; }
        object SC1_vref { get; }
        object SC1_vin { get; }

        object SC2_vout { get; }
        object SC2_vref { get; }
        object SC2_vin { get; }

        object SC3_vout { get; }
        object SC3_vref { get; }
        object SC3_vin { get; }

        object DAC0_iout { get; }
        object DAC0_vout { get; }

        object DAC1_iout { get; }
        object DAC1_vout { get; }

        object DAC2_iout { get; }
        object DAC2_vout { get; }

        object DAC3_iout { get; }
        object DAC3_vout { get; }

        object COMP0_vminus { get; }
        object COMP0_vplus { get; }

        object COMP1_vminus { get; }
        object COMP1_vplus { get; }

        object COMP2_vminus { get; }
        object COMP2_vplus { get; }

        object COMP3_vminus { get; }
        object COMP3_vplus { get; }

        object OPAMP0_vplus { get; }
        object OPAMP0_vminus { get; }
        object OPAMP0_vout { get; }

        object OPAMP1_vplus { get; }
        object OPAMP1_vminus { get; }
        object OPAMP1_vout { get; }

        object OPAMP2_vplus { get; }
        object OPAMP2_vminus { get; }
        object OPAMP2_vout { get; }

        object OPAMP3_vplus { get; }
        object OPAMP3_vminus { get; }
        object OPAMP3_vout { get; }

        object DSM_vplus { get; }
        object DSM_vminus { get; }
        object DSM_qtz_ref { get; }
        object DSM_ext_vssa { get; }
        object DSM_ext_pin_1 { get; }
        object DSM_ext_pin_2 { get; }

        object CAPS0_vin { get; }
        object CAPS0_vref { get; }
        object CAPS0_vout { get; }

        object CAPS1_vin { get; }
        object CAPS1_vref { get; }
        object CAPS1_vout { get; }

        object LPF0_vin { get; }
        object LPF0_vout { get; }

        object LPF1_vin { get; }
        object LPF1_vout { get; }

        object VREF_Vdda { get; }
        object VREF_half_Vdda { get; }
        object VREF_Vdda_pin { get; }
        object VREF_1_024V { get; }
        object VREF_0_256V { get; }
        object VREF_1_2V { get; }
        object VREF_Vssa { get; }
        object VREF_Vccd { get; }
        object VREF_Vddd_pin { get; }
        object VREF_Vbat_pin { get; }

        object LCD_v0 { get; }
        object LCD_v1 { get; }
        object LCD_v2 { get; }
        object LCD_v3 { get; }
        object LCD_v4 { get; }
    }

    /// <summary>
    /// The PrivoNo 5 set inherits every PrivoNo 3 point and adds only the SAR points.
    /// </summary>
    public interface ICyAutoPrivoNo5AccessPoints : ICyAutoPrivoNo3AccessPoints
    {
        object SAR0_vplus { get; }
        object SAR0_vminus { get; }
        object SAR0_vrefhi_out { get; }
        object SAR0_vref { get; }
        object SAR0_ext_pin { get; }
        object SAR1_vplus { get; }
        object SAR1_vminus { get; }
        object SAR1_vrefhi_out { get; }
        object SAR1_vref { get; }
        object SAR1_ext_pin { get; }
    }

    /// <summary>
    /// One object per block, using the same block names that prefix the access points.
    /// </summary>
    public interface ICyAutoPrivoNo3FfbLocations
    {
        object LPF0 { get; }
        object LPF1 { get; }
        object COMP0 { get; }
        object COMP1 { get; }
        object COMP2 { get; }
        object COMP3 { get; }
        object CAPS0 { get; }
        object CAPS1 { get; }
        object SC0 { get; }
        object SC1 { get; }
        object SC2 { get; }
        object SC3 { get; }
        object DAC0 { get; }
        object DAC1 { get; }
        object DSM { get; }
        object OPAMP0 { get; }
        object OPAMP1 { get; }
        object OPAMP2 { get; }
        object OPAMP3 { get; }
    }

    /// <summary>
    /// As with access points, the PrivoNo 5 set inherits every PrivoNo 3 location and adds only SAR0 and
    /// SAR1.
    /// </summary>
    public interface ICyAutoPrivoNo5FfbLocations : ICyAutoPrivoNo3FfbLocations
    {
        object SAR0 { get; }
        object SAR1 { get; }
    }
}
