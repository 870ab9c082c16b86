/*
 * Dialog for enlarging the application's isolated storage quota. It opens the user store, shows
 * the quota and free space in units of 1,000,000 bytes, and on OK adds the entered number of those
 * units to the quota. Errors while opening the store are reported through Warning dialogs, with
 * messages chosen by ProcessISOException. Both OKButton_Click and the OK button's mouse-up handler
 * call IncreaseQuotaTo. The mouse-up handler uses whatever Requestedamount holds at that moment.
 */
using System;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace HD_Media_Upload_Manager.Controls
{
    public partial class UpdateStorage : ChildWindow
    {
        /// <summary>
        /// Bytes to add to the quota. It stays 0 until OKButton_Click accepts a size.
        /// </summary>
        private long Requestedamount = 0;
        private IsolatedStorageFile isoStore ;
        private Warning warning;

        public UpdateStorage()
        {
            InitializeComponent();

            // This extra handler sends a second quota request. IncreaseQuotaTo asks the user and
            // only works from a user-initiated event such as this one.
            OKButton.MouseLeftButtonUp += new MouseButtonEventHandler(OKButton_MouseLeftButtonUp);
            
            try
            {
                // If opening the store fails, a warning is shown and isoStore stays null, so the
                // sizes are left blank and OK asks for nothing.
                isoStore = IsolatedStorageFile.GetUserStoreForApplication();
            }
            catch (IsolatedStorageException isoe)
            {
                ProcessISOException(isoe, "Update Storage Dialog");

            }
            catch (Exception ex)
            {
                warning = new Warning( ex.Message);
                warning.Show();
                
            }
            if (isoStore == null)
                return;
            // Dividing by 1,000,000 as decimal keeps the fraction. A quota of 1,048,576 bytes
            // shows as "1.048576 Meg".
            decimal SpaceLeft =  (decimal)isoStore.AvailableFreeSpace/1000000;
            decimal Size = (decimal)isoStore.Quota / 1000000;
            txtCurrent.Text = "Current Size:   " + Size.ToString() + " Meg";
            txtSpaceLeft.Text = "Space Left:   " + SpaceLeft.ToString()  + " Meg";
             

        }

        void OKButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            
            // Requests the current quota plus Requestedamount bytes.
            isoStore.IncreaseQuotaTo(isoStore.Quota + Requestedamount); 

        }
      
        
        
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // A blank, non-numeric or non-positive size leaves the dialog open to be corrected.
            long size;
            // TryParse rejects blank and non-numeric text. Zero or negative sizes also return
            // early, so the dialog stays open.
            if (!long.TryParse(edtSize.Text, out size) || size <= 0)
                return;
            this.DialogResult = true;
            // Megabytes convert to bytes at 1,000,000 each. An entry of 50 adds 50,000,000 bytes
            // to the quota.
            Requestedamount =  (size * 1000000 );
            if (isoStore != null)
                isoStore.IncreaseQuotaTo(isoStore.Quota + Requestedamount); 

        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
        /// <summary>
        /// Chooses the advice by exact match on the exception message. Only the free-space message
        /// suggests the Add Storage button. The listed cases and any unmatched text all give the
        /// advice to delete isolated storage.
        /// </summary>
        private void ProcessISOException(IsolatedStorageException ex, string sender)
        {

            switch (ex.Message)
            {
                case "Unable to delete the file.":
                    warning = new Warning(sender + ": " + ex.Message + " - There may be a problem with your Isolated Storage files. Please delete isolated storage for this application before running it again.");
                    break;
                case "The store has been removed.":
                    warning = new Warning(sender + ": " + ex.Message + " - There may be a problem with your Isolated Storage files. Please delete isolated storage for this application before running it again.");
                    break;
                case "Isolated storage is disabled.":
                    warning = new Warning(sender + ": " + ex.Message + " - There may be a problem with your Isolated Storage files. Please delete isolated storage for this application before running it again.");
                    break;
                case "Store must be open for this operation.":
                    warning = new Warning(sender + ": " + ex.Message + " - There may be a problem with your Isolated Storage files. Please delete isolated storage for this application before running it again.");
                    break;
                case "Operation not permitted on IsolatedStorageFileStream.":
                    warning = new Warning(sender + ": " + ex.Message + " - There may be a problem with your Isolated Storage files. Please delete isolated storage for this application before running it again.");
                    break;
                case "There is not enough free space to perform the operation.":
                    warning = new Warning(sender + ": " + ex.Message + " - You may not have enough storage allocated for this operation. Please use the Add Storage button to make sure you have enough allocated disk space to edit these videos.");
                    break;
                default:
                    warning = new Warning(sender + ": " + ex.Message + " - There may be a problem with your Isolated Storage files. Please delete isolated storage for this application before running it again.");
                    break;
            }
            warning.Show();

        }

    }
}
