/*
 * Sets up a wizard that takes its button height and widths from CyButton.ButtonSize and its button
 * captions from the shared resources.
 */
namespace NorleNo.Common.Base.Controls
{
    public class CyWizard : ActiproSoftware.Wizard.Wizard
    {
        public CyWizard()
        {
            // All five buttons (back, next, help, finish and cancel) get the same width, and every
            // button uses the shared height.
            ButtonHeight                    = CyButton.ButtonSize.Height;

            // Captions for back, next, help and finish come from the resources.
            BackButtonText                  = CyCmBaseResources.BackButtonText;
            BackButtonWidth                 = CyButton.ButtonSize.Width;

            NextButtonText                  = CyCmBaseResources.NextButtonText;
            NextButtonWidth                 = CyButton.ButtonSize.Width;

            HelpButtonText                  = CyCmBaseResources.HelpButtonText;
            HelpButtonWidth                 = CyButton.ButtonSize.Width;

            FinishButtonText                = CyCmBaseResources.FinishButtonText;
            FinishButtonWidth               = CyButton.ButtonSize.Width;

            CancelButtonWidth               = CyButton.ButtonSize.Width;

            // Both the form's accept and cancel buttons use the Custom setting.
            FormAcceptButton                = ActiproSoftware.Wizard.WizardAcceptButtonDefault.Custom;
            FormCancelButton                = ActiproSoftware.Wizard.WizardCancelButtonDefault.Custom;            
        }
    }
}
