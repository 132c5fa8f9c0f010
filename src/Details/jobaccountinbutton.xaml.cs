/*
 * A job accounting user control that, through its full constructor, keeps a service aggregator,
 * one feature option set and six feature options in private fields. The parameterless constructor
 * only builds the visual tree and leaves every field null, so code that reads these fields must
 * expect null on instances made that way.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using TouchBasedUI.Common;

namespace TouchBasedUI.Details
{
    /// <summary>
    /// Interaction logic for JobAccountinButton.xaml
    /// </summary>
    public partial class JobAccountinButton : UserControl
    {
        ServiceAggregator aggregator;
        FeatureOptionSetInfo type;
        FeatureOptionInfo pinCode;
        FeatureOptionInfo userID;
        FeatureOptionInfo pswd;
        FeatureOptionInfo permission;
        FeatureOptionInfo encryption;
        FeatureOptionInfo confirm;

        public JobAccountinButton()
        {
            InitializeComponent();
        }

        public JobAccountinButton(
            FeatureOptionSetInfo type,
            FeatureOptionInfo pinCode, 
            FeatureOptionInfo userID,
            FeatureOptionInfo pswd, 
            FeatureOptionInfo permission, 
            FeatureOptionInfo encryption, 
            FeatureOptionInfo confirm, 
            ServiceAggregator aggregator)
        {
            // The visual tree is built before any argument is checked. The checks run in the order
            // aggregator, pinCode, userID, pswd, confirm, permission, encryption, type, and the
            // exception names the first null one. For example, if both userID and type are null,
            // the exception reports userID.
            InitializeComponent();

            if (aggregator == null)
            {
                throw new ArgumentNullException("aggregator");
            }

            if (pinCode == null)
            {
                throw new ArgumentNullException("pinCode");
            }

            if (userID == null)
            {
                throw new ArgumentNullException("userID");
            }

            if (pswd == null)
            {
                throw new ArgumentNullException("pswd");
            }

            if (confirm == null)
            {
                throw new ArgumentNullException("confirm");
            }

            if (permission == null)
            {
                throw new ArgumentNullException("permission");
            }

            if (encryption == null)
            {
                throw new ArgumentNullException("encryption");
            }

            if (type == null)
            {
                throw new ArgumentNullException("type");
            }

            // The fields are assigned only after every check has passed, so an instance built with
            // this constructor holds non-null references in all eight fields.
            this.type = type;
            this.pinCode = pinCode;
            this.userID = userID;
            this.pswd = pswd;
            this.permission = permission;
            this.encryption = encryption;
            this.confirm = confirm;

            this.aggregator = aggregator;
        }
    }
}
