/*
 * Opens the About dialog twice, closing it once with the accept button and once with the cancel
 * button, and checks the result and the labels it shows. The labels are read in the Shown handler
 * while the modal dialog is still open, before the click ends ShowDialog.
 */
using System.Windows.Forms;
using Xunit;

namespace MineRia.Tests
{
    /// <summary>Needs a display (xvfb-run).</summary>
    public class FormAboutTests
    {
        [Fact]
        public void AboutDialogShowsProductAndClosesWithItsButtons()
        {
            foreach (DialogResult expected in new[] { DialogResult.OK, DialogResult.Cancel })
            {
                using (FormAbout form = new FormAbout())
                {
                    string product = null, version = null;
                    form.ProductName = "Test Product";
                    form.Shown += (s, e) =>
                    {
                        product = form.Controls["labelProductName"].Text;
                        version = form.Controls["labelVersion"].Text;
                        (expected == DialogResult.OK ? form.AcceptButton : form.CancelButton).PerformClick();
                    };
                    Assert.Equal(expected, form.ShowDialog());
                    Assert.Equal("Test Product", product);
                    // The version label reads VER followed by the application's product version.
                    Assert.Equal("VER " + Application.ProductVersion, version);
                }
            }
        }
    }
}
