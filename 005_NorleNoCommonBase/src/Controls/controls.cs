/*
 * Declares the shared enums, flag sets, delegates and interfaces used by the tree view and table
 * view controls. The flag enums give each option its own bit, so several options can be combined
 * in one value. The plain enums name single choices such as sort direction, size mode or selection
 * mode. The interfaces set out what a cell and its hosted Windows Forms editing control must
 * provide for in-place editing, and what a data source must offer for filtering and grouping. None
 * of these types holds state or logic.
 */
using System;
            using System.Collections.Generic;
            using System.Windows.Forms;

            namespace NorleNo.Common.Base.Controls
            {
			    /// <summary>
			    /// Bit 0x1 is unused, and a hit can report several areas at once; for example,
			    /// Image | Label is 0x6.
			    /// </summary>
			    [Flags]
			    public enum CyTreeViewHitTestLocation
			    {
				    None = 0x00000000,
				    Image = 0x00000002,
				    Label = 0x00000004,
				    PlusMinus = 0x00000008,
				    CheckBox = 0x00000010,
			    }
			
			    [Flags]
			    public enum CyTreeNodeState
			    {
				    Checked = 0x0000000,
				    Default = 0x0000002,
				    Focused = 0x0000004,
				    Grayed = 0x0000008,
				    Hot = 0x0000010,
				    Indeterminate = 0x0000020,
				    Marked = 0x0000040,
				    Selected = 0x0000080,
				    ShowKeyboardCues = 0x0000100,
			    }

			    public enum CyTreeViewDrawMode
			    {
				    Normal,
				    OwnerDraw,
				    OwnerDrawAll,
			    }

			    public enum CyTableViewSortDirection
			    {
				    None,
				    Ascending,
				    Descending
			    }
			
			    /// <summary>
			    /// Pairs enumeration of the items with a ListChanged event that carries the
			    /// standard System.ComponentModel change details.
			    /// </summary>
			    public interface ICyBindableList<T> : IEnumerable<T>
			    {
				    event EventHandler<System.ComponentModel.ListChangedEventArgs> ListChanged;
			    }
			
				public enum CyTreeViewAction
				{
					Unknown,
					ByKeyboard,
					ByMouse,
					Collapse,
					Expand,
				}
			
				public enum CyNodeLabelEditResult
				{
					Cancel,
					Commit,
					CancelAndResumeEditing
				}
			
				/// <summary>
				/// Called with the button cell that was clicked; the radio button delegate below
				/// does the same for radio button cells.
				/// </summary>
				public delegate void CyTableViewButtonClickedDelegate(CyTableViewButtonCell cellClicked);
				public delegate void CyTableViewRadioButtonClickedDelegate(CyTableViewRadioButtonCell cellClicked);

				public enum CyColumnType
				{
					TextBox,
					ComboBox,
				}
	
				public enum CyErrorIconAlignment
				{
					Left,
					Right,
				}
			
				public enum CyFilterHeaderType
				{
					TextBox,
					ComboBox,
					None,
				}
			
				public enum CyScrollPosition
				{
					None,
					TopLeft,
					TopRight,
					BottomLeft,
					BottomRight,
					Left,
					Right,
					Top,
					Bottom
				}
	
				/// <summary>
				/// Edit triggers combine as bits; for example, OnEnter | OnF2 | OnDoubleClick is
				/// 0x7, and Programmatically has its own bit, 0x10.
				/// </summary>
				[Flags]
				public enum CyTableViewEditMode
				{
					OnEnter = 0x1,
					OnF2 = 0x2,
					OnDoubleClick = 0x4,
					OnKeyStroke = 0x8,
					Programmatically = 0x10,
				}
	
				public enum CyTableViewComboBoxDisplayStyle
				{
					Nothing,
					ComboBox,
					DropDown
				}
	
				public enum CyTableViewSizeMode
				{
					AutoSizeAllCells,
					AutoSizeAllCellsExceptHeader,
					Fill,
					Fixed,
					AutoSizeAllCellsOrFill,
					AutoSizeAllCellsExceptHeaderOrFill,
					AutoSizeBasedOnHeaders
				}
	
				public enum CyTableViewSelectionMode
				{
					Cell,
					Row,
					Column,
				}

				public interface ICyRelativePathInfoProvider
				{
					bool CreateRelativeData { get; }
					string AnchorDir { get; }
				}
			
				/// <summary>
				/// A cell that supports in-place editing holds the value being edited and builds
				/// its editing control. It also decides which keys start editing or stay with the
				/// control, and it positions the control.
				/// </summary>
				public interface ICyTableViewEditingCell
				{
					object CellEditValue { get; set; }
					ICyTabelViewEditingControl CreateEditingControl();
					bool KeyEntersEditMode(KeyEventArgs e);
					void PositionEditingControl();
					bool EditingControlWantsKey(Keys keyData);
					void EditingControlShowing();
				}
			
				/// <summary>
				/// Exposes the hosted Windows Forms control and its formatted value, along with
				/// clipboard and select-all operations, each paired with a Can property for copy,
				/// cut and paste.
				/// </summary>
				public interface ICyTabelViewEditingControl
				{
					System.Windows.Forms.Control EditingControl { get; }
					object EditingControlFormattedValue { get; set; }
					void ApplyCellStyleToEditingControl(CyTableViewStyle style);
					void PrepareEditingControlForEdit(bool selectAll);
					bool CanCopy { get; }
					bool CanCut { get; }
					bool CanPaste { get; }
					void SelectAll();
					void Copy();
					void Cut();
					void Paste();
				}
			
				/// <summary>
				/// None is zero and every other member is a distinct power of two up to 0x0200, so
				/// any mix of states fits in one value.
				/// </summary>
				[Flags]
				public enum CyTableViewState
				{
				    None =             0x0000,
				    AncestorCollapsed =	0x0001,
				    Displayed =         0x0002,
				    Frozen =            0x0004,
				    Readonly =          0x0008,
				    Selected =          0x0010,
				    Visible =           0x0020,
				    Resizable =         0x0040,
				    Reorderable =       0x0080,
				    Selectable =        0x0100,
				    IsPlaceholder =     0x0200,
				}
	
				/// <summary>
				/// Right and Bottom combine as 0x06, and no bit is defined for the left or top
				/// side.
				/// </summary>
				[Flags]
				public enum CyTableViewBorderSides
				{
					None   = 0x00,
					Right  = 0x02,
					Bottom = 0x04,
				}

				/// <summary>
				/// Gives the item counts before and after filtering, and manages filters that are
				/// cleared by property name; GetFilterOptions is also keyed by a property name.
				/// </summary>
				public interface ICyFilterDataSource
				{
					int UnfilteredCount { get; }
					int FilteredCount { get; }
					void ReplaceFilters(CyFilter filter);
					void AddFilter(CyFilter filter);
					void ClearFilters(string propertyName);
					void ClearAllFilters();
					IEnumerable<string> GetFilterOptions(string propertyName);
				}
	
				public interface ICyGroupDataSource
				{
					string GroupText(object groupMember);
				}
			}
