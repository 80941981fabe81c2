/*
 * A split-button command whose displayed text and image can be switched at run time. SetLink
 * stores the new pair and raises LinkChanged, which each CyStateSplitButtonLink made by
 * CreateCommandLink uses to update itself. Obtain reuses a command already registered in the
 * framework under the id's FullName. Otherwise it builds one with the private constructor, which
 * offsets the image index and adds the command to framework.Commands. The CreateCommandLink
 * overloads all start from the override and then set text, grouping or merge settings.
 */
namespace NorleNo.Framework
{
	using System;
	using System.Diagnostics;
	using ActiproSoftware.UIStudio.Bar;

	public class CyStateSplitButtonCommand : BarSplitButtonCommand
	{
		public delegate void LinkChangedEventHandler( string text, int imageIndex );

		int m_imageIndex;
		string m_text;
		
		private readonly object m_lock = new object();

		/// <summary>
		/// This constructor neither registers the command with a framework nor sets CommandID or
		/// ImageID.
		/// </summary>
		public CyStateSplitButtonCommand(string category, string name, string text, int imageIndex)
			: base(category, name, text, imageIndex)
		{
		}

		CyStateSplitButtonCommand(NorleNoFramework framework, CyCommandID id, string text, int imageIndex, CyUniqueID imageID)
			: base(id.Category, id.Name, text, imageIndex)
		{
			this.m_id = id;
			this.m_imageID = imageID;

			// An index of -1 means no image. Any other index is local to the image set registered
			// under imageID, so the framework's offset for that set is added; for example, offset
			// 40 plus index 3 gives 43.
			if (this.ImageIndex != -1)
			{
				Trace.Assert(framework.pvt_ContainsImageKey(imageID), "Image key " + imageID.ToString() + " has not been registered with an image in the framework.");
				this.ImageIndex += framework.pvt_GetOffset(imageID);
			}

			framework.Commands.Add(this);
		}

		private event LinkChangedEventHandler m_linkChanged;
		public event LinkChangedEventHandler LinkChanged
		{
			add
			{
				lock (m_lock)
				{
					this.m_linkChanged += value;
				}
			}
			remove
			{
				lock (m_lock)
				{
					this.m_linkChanged -= value;
				}
			}
		}

		/// <summary>
		/// Until the first SetLink call these hold their defaults, 0 and null, and new links copy
		/// them.
		/// </summary>
		public int pvt_imageIndex
		{
			get { return m_imageIndex; }
		}

		public string pvt_Text
		{
			get { return m_text; }
		}

		public void SetLink( string text, int imageIndex )
		{
			m_imageIndex = imageIndex;
			m_text = text;
			this.OnLinkChanged(text, imageIndex);
		}

		protected virtual void OnLinkChanged( string text, int imageIndex )
		{
			LinkChangedEventHandler linkChanged;

			// The handler list is copied under the lock and invoked outside it. A concurrent
			// unsubscribe then cannot null it between the check and the call, and handlers do not
			// run while the lock is held.
			lock (m_lock)
			{
				linkChanged = this.m_linkChanged;
			}

			if (linkChanged != null)
				linkChanged(text, imageIndex);
		}

		public override BarCommandLink CreateCommandLink()
		{
			CyStateSplitButtonLink splitButtonLink = new CyStateSplitButtonLink(this);
			// Each link receives its own copy of the default drop-down links.
			splitButtonLink.CommandLinks.AddRange(this.DefaultCommandLinks.CloneToArray());
			return splitButtonLink;
		}

		public BarCommandLink CreateCommandLink( string text )
		{
			BarCommandLink link = this.CreateCommandLink();
			link.Text = text;
			return link;
		}

		public BarCommandLink CreateCommandLink(bool beginGroup, string text)
		{
			BarCommandLink link = this.CreateCommandLink(beginGroup);
			link.Text = text;
			return link;
		}

		public BarCommandLink CreateCommandLink(bool beginGroup, CyCommandID mergeKey, BarMergeAction mergeAction, string text)
		{
			BarCommandLink link = this.CreateCommandLink(beginGroup, mergeKey, mergeAction);
			link.Text = text;
			return link;
		}

		public BarCommandLink CreateCommandLink(bool beginGroup)
		{
			BarCommandLink link = this.CreateCommandLink();
			link.BeginAGroup = beginGroup;
			return link;
		}

		public BarCommandLink CreateCommandLink(bool beginGroup, CyCommandID mergeKey, BarMergeAction mergeAction)
		{
			BarCommandLink link = this.CreateCommandLink();
			link.BeginAGroup = beginGroup;
			link.MergeAction = mergeAction;
			link.MergeKey = mergeKey.FullName;
			return link;
		}

		public static CyStateSplitButtonCommand Obtain( NorleNoFramework framework, CyCommandID id, string text, int imageIndex, CyUniqueID imageID )
		{
			BarCommand cmd;
			int comIdx = framework.Commands.IndexOf(id.FullName);
			if (-1 != comIdx)
			{
				cmd = framework.Commands[comIdx];
				Trace.Assert(cmd as CyStateSplitButtonCommand != null, "Cannot create CyStateSplitButtonCommand with id " + id.ToString() + ". A command with that id already exists of a different type.");
				// An existing command keeps its image unless it has none and the caller supplies
				// one; in that case the constructor's offset rule applies.
				if (cmd.ImageIndex == -1 && imageIndex != -1)
				{
					cmd.ImageIndex = framework.pvt_GetOffset(imageID) + imageIndex;
				}
				return cmd as CyStateSplitButtonCommand;
			}
			CyStateSplitButtonCommand c = new CyStateSplitButtonCommand(framework, id, text, imageIndex, imageID);
			return c;
		}

		public static CyStateSplitButtonCommand Obtain( NorleNoFramework framework, CyCommandID id, string text, int imageIndex, CyUniqueID imageID,
													bool checkable, bool isChecked, string checkGroupName)
		{
			CyStateSplitButtonCommand c = Obtain( framework, id, text, imageIndex, imageID);
			c.Checkable = checkable;
			c.Checked = isChecked;
			c.CheckGroupName = checkGroupName;
			return c;	
		}

		CyCommandID m_id;
		public CyCommandID CommandID { get { return m_id; } }

		CyUniqueID m_imageID;
		public CyUniqueID ImageID { get { return m_imageID; } }
	}
}
