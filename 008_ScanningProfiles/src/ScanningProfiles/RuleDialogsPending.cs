// The rule properties dialog and the new rule wizard are not built yet (a later issue brings DRuleProperties.cs,
// PropertyPages\DRulePropertiesBase.cs and Wizards\NewRuleWizardBase.cs into the build, with their controls).
// Until then these two classes hold only what ScanningProfilesPage calls, so that the page builds: the wizard
// closes at once and creates nothing, the properties dialog shows no tabs. Delete this file when the dialogs join the build.
namespace ScanningProfiles
{
    using CommonUtils.PropertyPage;
    using selmcrmi.RulesConfig;

    public class DRuleProperties : PropertyPageBase
    {
        public Rule Rule
        {
            get { return DataObject as Rule; }
        }

        public void SetMandatoryFormat(string format)
        {
        }

        public void ResetMandatoryFormat()
        {
        }
    }
}

namespace ScanningProfiles.Wizards
{
    using System;
    using System.Windows.Forms;
    using CalvaTro;
    using selmcrmi.RulesConfig;

    public class NewRuleWizard : Form
    {
        public Rule Rule = new Rule();

        public bool IsReadOnly;

        public IFramework Framework;

        public bool CustomLogAdded
        {
            get { return false; }
        }

        public void SetMandatoryFormat(string format)
        {
        }

        public void ResetMandatoryFormat()
        {
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            DialogResult = DialogResult.Cancel;
        }
    }
}
