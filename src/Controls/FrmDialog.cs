/*
 * Builds a fixed-size, centred dialog with a text label and one or two buttons, chosen by
 * MyDialogType. Each button carries a DialogResult, so clicking it closes a modally shown dialog
 * with that result. Change2FirmwareStyle changes only the title.
 */
using System.Drawing;
using System.Windows.Forms;
using ZenneVio.KidCool.MiddleWare.Resources;
using ZenneVio.KidCool.Utils.Common;

namespace ZenneVio.KidCool.Controls
{
    /// <summary>
    /// The program's message box: One shows an OK button, Two Yes and No.
    /// </summary>
    public class FrmDialog : Form
    {
        public FrmDialog(string title, string text, MyDialogType type)
        {
            Text = title;
            ClientSize = new Size(360, 110);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            Label label = new Label();
            label.Text = text;
            label.SetBounds(12, 12, 336, 56);
            // The label is added before any button, so it is Controls[0], which TestEnv reads as
            // the dialog's text.
            Controls.Add(label);
            // Every type other than One, Two included, gets the Yes and No pair.
            if (type == MyDialogType.One)
            {
                AddButton("OK", DialogResult.OK, 273);
            }
            else
            {
                AddButton("Yes", DialogResult.Yes, 192);
                AddButton("No", DialogResult.No, 273);
            }
        }

        private void AddButton(string text, DialogResult result, int left)
        {
            Button button = new Button();
            button.Text = text;
            button.DialogResult = result;
            // Buttons share the row at y 76. OK and No sit at 273, so their right edge at 348
            // lines up with the label's. Yes at 192 ends at 267, 6 pixels left of No.
            button.SetBounds(left, 76, 75, 23);
            Controls.Add(button);
        }

        /// <summary>
        /// Shows the dialog as a firmware message, under the firmware title.
        /// </summary>
        public void Change2FirmwareStyle()
        {
            Text = Strings.notifyIconMiddleTextFW;
        }
    }
}
