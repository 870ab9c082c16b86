using System.Windows;
using System.Windows.Controls;

namespace eldevia.silverlight.controls.children
{
  /// <summary>
  /// ChildWindow for adding new Catalog Items
  /// </summary>
  public partial class ChildAddNewCatalog : ChildWindow
  {
    /// <summary>
    /// Default Constructor to build ChildAddNewCatalg ChildWindow
    /// </summary>
    public ChildAddNewCatalog()
    {
      // Modal dialog; the caller reads DialogResult to learn which button closed it.
      InitializeComponent();
    }

    /// <summary>
    /// Method that initializes when the user hits OK.
    /// </summary>
    /// <param name="sender">Event Sender</param>
    /// <param name="e">Event Handler Arguments</param>
    private void OKButton_Click(object sender, RoutedEventArgs e)
    {
      // Setting DialogResult also closes the ChildWindow.
      this.DialogResult = true;
    }

    /// <summary>
    /// Method that initializes when the user hits Cancel.
    /// </summary>
    /// <param name="sender">Event Sender</param>
    /// <param name="e">Event Handler Arguments</param>
    private void CancelButton_Click(object sender, RoutedEventArgs e)
    {
      // false lets the caller tell an explicit cancel from an OK.
      this.DialogResult = false;
    }
  }
}
