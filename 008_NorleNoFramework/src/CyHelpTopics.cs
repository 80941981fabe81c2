/*
 * Collects help-topic locations as public string constants, each a relative .htm path grouped by
 * folder prefix such as understanding_norleno/framework, build, GDE, Debugger and export, and
 * exposes the class as one shared object. Because the members are const, their values are copied
 * into calling code at compile time, so editing a path only reaches other assemblies once they are
 * rebuilt. Several constants share one path, so moving a shared page means editing each constant
 * that holds it. The single instance, built by a static initializer through a private constructor,
 * adds one instance property that returns the clock-configuration path.
 */
using System;
using NorleNo.Common;

namespace NorleNo.Framework
{
    /// <summary>
    /// The class is an instance class only for Instance and ConfigureClock; the constants
    /// themselves are read as CyHelpTopics.Name without any object.
    /// </summary>
    public class CyHelpTopics
    {
        /************************************************************************
        * begin constants
        ***********************************************************************/
        public const String Default = "Welcome.htm";
        /// <summary>
        /// All paths here are relative and use forward slashes; the @ prefix changes nothing
        /// because none of them contains a backslash or escape sequence.
        /// </summary>
        public const String About = @"about_help.htm";
        /// <summary>
        /// Feedback and FeedbackPage point to two different files, Provide_Feedback.htm and
        /// Feedback.htm, so they are not interchangeable.
        /// </summary>
        public const String Feedback = @"Provide_Feedback.htm";
        public const String Registration = @"understanding_norleno/framework/Registration.htm";
        /// <summary>
        /// The basic_tasks pages for new and opened projects and files share one folder with
        /// SaveProjectAs and ArchiverTopic; moving that folder means editing each of these strings.
        /// </summary>
        public const String NewProject = @"understanding_norleno/basic_tasks/Creating_a_New_Project.htm";
        public const String NewFile = @"understanding_norleno/basic_tasks/Creating_a_New_File.htm";
        public const String OpenFile = @"understanding_norleno/basic_tasks/Opening_an_Existing_File.htm";
        public const String OpenProject = @"understanding_norleno/basic_tasks/Opening_an_Existing_Project.htm";
        public const String TunerCommSetupDialog = @"understanding_norleno/framework/Tuner_Communication.htm";
        /// <summary>
        /// Resolves to the same page as Default, Welcome.htm, rather than a page of its own.
        /// </summary>
        public const String DatasheetSelection = "Welcome.htm";
        public const String SaveProjectAs = @"understanding_norleno/basic_tasks/Saving_a_Project_As.htm";
        public const String Properties = @"understanding_norleno/framework/Properties_window.htm";
        public const String OutputWindow = @"understanding_norleno/framework/Output_Window.htm";
        /// <summary>
        /// ComponentCatalog and RubberBanding live under GDE rather than
        /// understanding_norleno/framework, although they are declared among the framework topics.
        /// </summary>
        public const String ComponentCatalog = @"GDE/Component_Catalog.htm";
        public const String RubberBanding = "GDE/Rubber-Banding.htm";
        public const String WorkspaceExplorer = @"understanding_norleno/framework/Workspace_Explorer.htm";
        public const String StartPage = @"understanding_norleno/framework/Framework_Description.htm";
        public const String FeedbackPage = @"Feedback.htm";
        public const String ResourceMeter = @"understanding_norleno/framework/Resource_Meter.htm";
        public const String ArchiverTopic = @"understanding_norleno/basic_tasks/Archiving_a_Project.htm";
        public const String NewItem = @"understanding_norleno/framework/New_Item.htm";
        public const String NewComponentItem = @"understanding_norleno/framework/New_Component_Item.htm";
        /// <summary>
        /// Same path as FR_Results declared further down; the two are separate constants, so
        /// changing one does not change the other.
        /// </summary>
        public const String SearchResult = @"understanding_norleno/framework/Search_Result.htm";
        public const String ProjectDependencies = @"build/Project_Dependencies.htm";
        public const String EnumerationTypeEditor = @"understanding_norleno/framework/Enumeration_Type_Editor.htm";
        public const String DeviceSelector = @"understanding_norleno/framework/device_selector.htm";
        public const String GeneralToolchainProperties = "build/General_Properties.htm";
        public const String CodeGenerationProjectProperties = "build/Code_Generation_Properties.htm";
        public const String CompilerProjectProperties = "build/Compiler_Properties.htm";
        public const String AssemblerProjectProperties = "build/Assembler_Properties.htm";
        public const String LinkerProjectProperties = "build/Linker_Properties.htm";
        public const String DebugProjectProperties = "build/Debug_Properties.htm";
        public const String LibraryGenerationProjectProperties = "build/Library_Generation_Properties.htm";
        public const String LibraryDependencies = @"understanding_norleno/framework/Library_Dependencies.htm";
        public const String CustomizerProjectProperties = "build/Customizer_Properties.htm";
        public const String ComponentUpdate = @"understanding_norleno/framework/Component_Update.htm";
        public const String IdeExport = @"export/Export_Design_3rd_Party_IDE.htm";
        /// <summary>
        /// OptionsDialog and OptionsProjectManagement both give project_management_options.htm, so
        /// the general options entry and its project-management entry yield the same path.
        /// </summary>
        public const String OptionsDialog = @"understanding_norleno/framework/project_management_options.htm";
        /// <summary>
        /// Each Options* constant maps one options section to its own lower-case page name, except
        /// OptionsLanguages, which keeps mixed case in Language_Support_Options.htm.
        /// </summary>
        public const String OptionsEnvironment = @"understanding_norleno/framework/environment_options.htm";
        public const String OptionsFindAndReplace = @"understanding_norleno/framework/find_and_replace_options.htm";
        public const String OptionsTextEditor = @"understanding_norleno/framework/text_editor_options.htm";
        public const String OptionsSourceControl = @"understanding_norleno/framework/source_control_options.htm";
        public const String OptionsGDE = @"understanding_norleno/framework/gde_options.htm";
        public const String OptionsDebugging = @"understanding_norleno/framework/debugging_options.htm";
        public const String OptionsProjectManagement = @"understanding_norleno/framework/project_management_options.htm";
        public const String OptionsLanguages = @"understanding_norleno/framework/Language_Support_Options.htm";
        public const String ModifiedFiles = @"understanding_norleno/framework/modified_files.htm";
        public const String GenerateVerilog = @"understanding_norleno/framework/Generate_Verilog.htm";

        /************************************************************************
        * CY Debugger help topics START 
        ***********************************************************************/
        public const String BreakpointsWindow                                      = @"Debugger/Breakpoints_Window.htm";
        /// <summary>
        /// The debugger entries all sit under Debugger/; names mostly follow file names, but
        /// VariableWatchpoint maps to the plural Variable_Watchpoints.htm and RegisterWindow to
        /// Registers_Window.htm.
        /// </summary>
        public const String FunctionBreakpoint                                     = @"Debugger/Function_Breakpoint.htm";
        public const String AddressBreakpoint                                      = @"Debugger/Address_Breakpoint.htm";
        public const String VariableWatchpoint                                     = @"Debugger/Variable_Watchpoints.htm";   
        public const String MemoryWatchpoint                                       = @"Debugger/Memory_Watchpoint.htm";   
        public const String BreakpointCondition                                    = @"Debugger/Breakpoint_Condition.htm";       
        public const String BreakpointHitCount                                     = @"Debugger/Breakpoint_Hit_Count.htm";       
        public const String FileLineBreakpoint                                     = @"Debugger/File_Line_Breakpoint.htm";            
        public const String MemoryWindow                                           = @"Debugger/Memory_Window.htm";               
        public const String SwvWindow                                              = @"Debugger/SWV_Window.htm";           
        public const String WatchWindow                                            = @"Debugger/Watch_Window.htm";        
        public const String LocalsWindow                                           = @"Debugger/Locals_Window.htm";           
        public const String CallStackWindow                                        = @"Debugger/Call_Stack_Window.htm";       
        /// <summary>
        /// The constant says View while the page says Window; search by path, not by constant name,
        /// when tracing which constant uses a page.
        /// </summary>
        public const String DisassemblyView                                        = @"Debugger/Disassembly_Window.htm";              
        public const String RegisterWindow                                         = @"Debugger/Registers_Window.htm";        
        public const String RegisterDetails                                        = @"Debugger/Register_Details.htm";            
        public const String SelectDebugTarget                                      = @"Debugger/Select_Debug_Target.htm";
        public const String AttachTarget                                           = @"Debugger/Attach_to_Target.htm";
        public const String ComponentWindowSelector                                = @"Debugger/Component_Window_Selector.htm";               
        public const String ComponentToolWindows                                   = @"Debugger/Component_Tool_Windows.htm";                
        public const String Debugger                                               = @"Debugger/Debugger_Overview.htm";


        /// <summary>
        /// Uses the framework folder like NewItem and NewComponentItem, though declared after the
        /// debugger block.
        /// </summary>
        public const String ImportComponentItem = @"understanding_norleno/framework/Import_Component_Item.htm";
        /// <summary>
        /// One of the few paths with no folder prefix, like Welcome.htm, about_help.htm and the two
        /// feedback pages.
        /// </summary>
        public const String MapPlaceRoute = @"Mapper_Placer_Router.htm";
        /// <summary>
        /// Every entry from here through PinViewer lives under GDE/.
        /// </summary>
        public const String Gde                                 = @"GDE/GDE.htm";
        public const String CreateSchematic                     = @"GDE/Creating_a_Schematic.htm";
        public const String CreateSymbol                        = @"GDE/Creating_a_Symbol.htm";
        public const String SymbolCreationWizard                = @"GDE/Symbol_Wizard.htm";
        public const String ReuseSymbol                         = @"GDE/Reusing_a_Symbol.htm";
        public const String SaveSchematic                       = @"GDE/Saving_a_Schematic.htm";
        public const String SaveSymbol                          = @"GDE/Saving_a_Symbol.htm";
        public const String SchematicEditToolbar                = @"GDE/Schematic_Edit_Toolbar.htm";
        public const String SchematicViewToolbar                = @"GDE/Schematic_View_Toolbar.htm";
        /// <summary>
        /// Names differ from page names here: ParametersEditor maps to
        /// Creating_Symbol_Parameters.htm and ParameterValidatorsEditor to
        /// Creating_Parameter_Validators.htm.
        /// </summary>
        public const String ParametersEditor                    = @"GDE/Creating_Symbol_Parameters.htm";
        public const String CatalogPlacement                    = @"GDE/Defining_Catalog_Placement.htm";
        public const String ParameterValidatorsEditor           = @"GDE/Creating_Parameter_Validators.htm";
        public const String InstanceParametersEditor            = @"GDE/Editing_Instance_Parameters.htm";
        public const String SymbolEditor                        = @"GDE/Symbol_Editor.htm";
        public const String SchematicEditor                     = @"GDE/Schematic_Editor.htm";
        public const String SchMacroEditor                      = @"GDE/Schematic_Macro_Editor.htm";
        public const String SignalNameDialog                    = @"GDE/Signal_Name_Dialog.htm";
        public const String TerminalNameDialog                  = @"GDE/Terminal_Name_Dialog.htm";
        public const String FormatShape                         = @"GDE/format_shape.htm";
        /// <summary>
        /// Despite the dialog name, the page is Example_Browser.htm; the extra spaces after String
        /// have no effect on the declaration.
        /// </summary>
        public const String   ExampleProjectDialog              = @"GDE/Example_Browser.htm";
        public const String XtalConfigDialog                    = @"GDE/XTAL_Configuration.htm";


        /// <summary>
        /// Most UDB entries have their own page, but several share one, as the state-machine and
        /// datapath lines below show.
        /// </summary>
        public const String UdbControlReg                       = @"GDE/UDB_Control_Register.htm";
        public const String UdbStatusReg                        = @"GDE/UDB_Status_Register.htm";
        public const String UdbStatusIntReg                     = @"GDE/UDB_Status_Register_Interrupt.htm";
        public const String UdbCount7                           = @"GDE/UDB_Count7.htm";
        /// <summary>
        /// UdbState and UdbTransition both give UDB_State_Machine.htm, so states and transitions
        /// lead to one shared page.
        /// </summary>
        public const String UdbState                            = @"GDE/UDB_State_Machine.htm";
        public const String UdbTransition                       = @"GDE/UDB_State_Machine.htm";
        /// <summary>
        /// All four datapath entries, inputs, outputs, registers and instruction, resolve to
        /// UDB_Datapath.htm; giving one of them its own page means changing only that constant.
        /// </summary>
        public const String UdbDpInputs                         = @"GDE/UDB_Datapath.htm";
        public const String UdbDpOutputs                        = @"GDE/UDB_Datapath.htm";
        public const String UdbDpRegisters                      = @"GDE/UDB_Datapath.htm";
        public const String UdbDpInstruction                    = @"GDE/UDB_Datapath.htm";
        public const String UdbEditor                           = @"GDE/UDB_Editor.htm";
        public const String UdbProperties                       = @"GDE/UDB_Properties.htm";
        public const String MergeDialog                         = @"GDE/Merge_Dialog.htm";
        public const String CodeExplorerWindow                  = @"GDE/Code_Outline_Tool_Window.htm";
        /// <summary>
        /// Maps to Design-Wide_Resources.htm; the hyphen is part of the file name, as in
        /// Built-in_Clock_Editor.htm and Rubber-Banding.htm.
        /// </summary>
        public const String DWREditor                           = @"GDE/Design-Wide_Resources.htm";
        public const String InterruptEditor                     = @"GDE/Interrupt_Editor.htm";
        public const String PinEditor                           = @"GDE/Pin_Editor.htm";
        public const String DeviceEditor                        = @"GDE/Device_Editor.htm";
        public const String DeviceMFT                           = @"GDE/MFT_Editor.htm";
        public const String OhmMeter                            = @"GDE/Ohm_Meter.htm";
        public const String LockedRouteCleanup                  = @"GDE/Locked_Route_Cleanup.htm";
        public const String FlashSecurityEditor                 = @"GDE/Flash_Security.htm";
        public const String EepromEditor                        = @"GDE/EEPROM_Editor.htm";
        public const String DMAEditor                           = @"GDE/DMA_Editor.htm";
        /// <summary>
        /// The getting-started, analyzing-design and no-design-with-DMA wizard entries all resolve
        /// to DMA_Wizard.htm, while the global settings, transaction descriptors and generated code
        /// entries each have their own file.
        /// </summary>
        public const String DMAWizardGettingStartedPage         = @"GDE/DMA_Wizard.htm";
        public const String DMAWizardAnalyzingDesignPage        = @"GDE/DMA_Wizard.htm";
        public const String DMAWizardNoDesignWithDMAPage        = @"GDE/DMA_Wizard.htm";
        public const String DMAWizardGlobalSettingsPage         = @"GDE/DMA_Wizard_Global_Settings.htm";
        public const String DMAWizardTransactionDescriptorsPage = @"GDE/DMA_Wizard_Transaction_Descriptors.htm";
        public const String DMAWizardGeneratedCodePage          = @"GDE/DMA_Wizard_Generated_Code.htm";
        public const String SystemEditor                        = @"GDE/System_Editor.htm";
        public const String DirectiveEditor                     = @"GDE/Directives_Editor.htm";
        public const String ClockEditor                         = @"GDE/Clock_Editor.htm";
        /// <summary>
        /// Also returned by the ConfigureClock instance property; since that getter is compiled
        /// into this class, callers reading the property see a changed value once this assembly is
        /// rebuilt, while callers reading the const directly need rebuilding too.
        /// </summary>
        public const String ClockConfigure = @"GDE/Configure_Clock.htm";
        /// <summary>
        /// Same path as SystemClocksEditorM0S8 near the end of the list; both constants give
        /// Built-in_Clock_Editor.htm.
        /// </summary>
        public const String SystemClocksEditorLeopardBaseDie    = @"GDE/Built-in_Clock_Editor.htm";
        public const String DesignWideClockEditor               = @"GDE/Global_Clock_Editor.htm";
        public const String SignalViewer                        = @"GDE/Signal_Viewer.htm";
        public const String PinViewer                           = @"GDE/Select_Source_Clock_from_Pin.htm";
        /// <summary>
        /// From here through ErrorListWindow the entries point into build/, apart from
        /// ProjectComponentSelection, which uses the framework folder.
        /// </summary>
        public const String BuildTypes                          = @"build/Build_Types.htm";
        /// <summary>
        /// The constant says toolchain while the page says platform; PlatformPropertyEditor below
        /// follows the page name.
        /// </summary>
        public const String ToolchainLocationBrowser            = @"build/Platform_Location_Browser.htm";
        public const String PlatformPropertyEditor              = @"build/Platform_Property_Editor.htm";
        public const String ProjectComponentSelection           = @"understanding_norleno/framework/Project_Component_Selection.htm";
        public const String ProjectGeneralPropEditor            = @"build/Project_General_Property_Editor.htm";
        /// <summary>
        /// Each of these four editors has its own page under build/, with the file name spelled out
        /// in full where the constant name is shortened.
        /// </summary>
        public const String AddIncDirEditor                     = @"build/Additional_Include_Directories.htm";
        public const String AddLibraryEditor                    = @"build/Additional_Libraries.htm";
        public const String AddLibDirEditor                     = @"build/Additional_Library_Directories.htm";
        public const String AddLinkFilesEditor                  = @"build/Additional_Link_Files.htm";
        public const String PreprocessorDefsEditor              = @"build/Preprocessor_Definitions.htm";
        public const String CustomizerAssemblyRefsEditor        = @"build/Assembly_References.htm";
        public const String CustomizerCommandLineOptions        = @"build/Command_Line_Options.htm";
        public const String ProjectNameValueListEditor          = @"build/Name_Value_List_Editor.htm";
        public const String ErrorListWindow                     = @"build/Error_List_Window.htm";
        /// <summary>
        /// The details page lives in understanding_norleno/framework as Notice_Details.htm, not
        /// under build/ beside ErrorListWindow.
        /// </summary>
        public const String ErrorListWindowDetails              = @"understanding_norleno/framework/Notice_Details.htm";
        public const String FamilyMigrationDialogInfo           = @"understanding_norleno/framework/Family_Migration_Information.htm";
        public const String GoToDialog                          = @"understanding_norleno/framework/GoTo.htm";
        public const String SheetTemplatePageSetup              = @"understanding_norleno/framework/Sheet_Template_Page_Setup.htm";
        public const String SheetTemplatePicker                 = @"understanding_norleno/framework/Select_Sheet_Template.htm";
        public const String SheetTemplateEditor                 = @"understanding_norleno/framework/Sheet_Template_Editor.htm";
        public const String TextEditor                          = @"understanding_norleno/framework/Text_Editor.htm";
        /// <summary>
        /// The FR_ entries map to find and replace pages; FR_Results repeats SearchResult's path,
        /// while FR_ResultWindow uses a different page, Find_Results.htm.
        /// </summary>
        public const String FR_Results                          = @"understanding_norleno/framework/Search_Result.htm";
        public const String FR_Default                          = @"understanding_norleno/framework/Find_and_Replace.htm";
        public const String FR_FindInFiles                      = @"understanding_norleno/framework/Find_in_Files.htm";
        public const String FR_Symbol                           = @"understanding_norleno/framework/Find_Symbol.htm";
        public const String FR_ReplaceInFiles                   = @"understanding_norleno/framework/Replace_in_Files.htm";
        public const String FR_ResultWindow                     = @"understanding_norleno/framework/Find_Results.htm";
        public const String ToolbarCustomizer                   = @"understanding_norleno/framework/Customize.htm";
        public const String AddDocumentationFile                = @"understanding_norleno/framework/Add_Documentation_File.htm";
        /// <summary>
        /// The file name has no underscore, unlike most framework pages, so it cannot be derived
        /// from the constant name by a naming rule.
        /// </summary>
        public const String ReloadingFiles                      = @"understanding_norleno/framework/ReloadingFiles.htm";
        public const String PrintPreview                        = @"understanding_norleno/framework/Print_Preview.htm";
        public const String ObsoleteDevice                      = @"understanding_norleno/framework/Obsolete_Device.htm";
        public const String KeyboardShortcuts                   = @"understanding_norleno/framework/Keyboard_Shortcuts.htm";
        /// <summary>
        /// The export pages sit under export/ together with IdeExport declared near the top; each
        /// export target has its own page.
        /// </summary>
        public const String IDEExportIAR                        = @"export/Steps_IAR_Project.htm";
        /// <summary>
        /// PrivoNo appears in both the constant and the file name, and the three UVision entries
        /// point to three different pages.
        /// </summary>
        public const String IDEExportUVisionPrivoNo3               = @"export/Exporting_a_Design_to_Keil_uVision_IDE_PrivoNo_3.htm";
        public const String IDEExportUVision4                   = @"export/Using_Keil_MicroVision_IDE.htm";
        public const String IDEExportUVision5                   = @"export/Exporting_a_Design_to_Keil_uVision_5_IDE_PrivoNo_4_PRoC_BLE_PrivoNo_5LP.htm";
        public const String IDEExportEclipse                    = @"export/Export_a_Design_to_Eclipse_IDE.htm";
        public const String IDEExportMakefile                   = @"export/Export_a_Design_to_Makefile.htm";
        public const String SystemClocksEditorM0S8              = @"GDE/Built-in_Clock_Editor.htm";
        /// <summary>
        /// The only entry under getting_started/.
        /// </summary>
        public const String DesignTutorials                     = @"getting_started/Design_Tutorials.htm";

        /************************************************************************
        * end constants
        ***********************************************************************/

        private CyHelpTopics(){}
        /// <summary>
        /// Never reassigned after initialization, so Instance always yields this same object and
        /// never null.
        /// </summary>
        private static CyHelpTopics m_instance = new CyHelpTopics();

        /// <summary>
        /// Returns the single instance
        /// </summary>
        public static CyHelpTopics Instance =>
            m_instance;

        /// <summary>
        /// Const members can only be reached through the type name, so this property lets code
        /// holding Instance read the ClockConfigure path; it is the only topic offered this way.
        /// </summary>
        public string ConfigureClock => ClockConfigure;
    }
}
