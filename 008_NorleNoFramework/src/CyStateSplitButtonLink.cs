/*
 * A split-button link that copies its command's current text and image when created and follows
 * later SetLink calls through LinkChanged. Disposing unsubscribes, so the command's event no
 * longer refers to the link.
 */
namespace NorleNo.Framework
{
	using ActiproSoftware.UIStudio.Bar;

	public class CyStateSplitButtonLink : BarSplitButtonLink
	{
		public CyStateSplitButtonLink(CyStateSplitButtonCommand command)
			: base(command)
		{
			this.ImageIndex = command.pvt_imageIndex;
			this.Text = command.pvt_Text;
			command.LinkChanged += new CyStateSplitButtonCommand.LinkChangedEventHandler(command_LinkChanged);
		}

		void command_LinkChanged( string text, int imageIndex )
		{
			this.ImageIndex = imageIndex;
			this.Text = text;
		}

		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
				((CyStateSplitButtonCommand)this.CommandCore).LinkChanged -= new CyStateSplitButtonCommand.LinkChangedEventHandler(command_LinkChanged);
			}
			base.Dispose(disposing);
		}
	}
}
