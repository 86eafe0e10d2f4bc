/*
 * Shows a message dialog set up entirely through its Tag string, which is read once when the form
 * loads. The Tag is split on '|' into message text, an optional title and a comma list of button
 * words. The load handler shows the matching designer buttons and adds extra Yes and No buttons
 * when both kinds are asked for. It also grows the form for long messages, and every button just
 * closes the form.
 */
namespace WelraLix.MachineConnect
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;

    public partial class Message_Box : Form
    {
        public Message_Box()
        {
            this.InitializeComponent();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void Message_Box_Load(object sender, EventArgs e)
        {
            // With no Tag the form keeps its designer text, title and button visibility.
            if (this.Tag == null)
                return;
            string[] strArray1 = this.Tag.ToString().Split('|');
            // The first part may hold several lines separated by CRLF, and each becomes a line of
            // the text box.
            this.txtMessage.Lines = strArray1[0].Split(new string[1] { "\r\n" }, StringSplitOptions.None);
            string str2 = strArray1.Length <= 1 ? (string)null : strArray1[1];
            if (!string.IsNullOrEmpty(str2))
                this.Text = str2;
            bool flag1 = false;
            bool flag2 = false;
            if (strArray1.Length > 2)
            {
                // Words match without regard to case: "y", "yes" and "ok" show btnOK, while "n",
                // "no" and "cancel" show btnCancel; other words are ignored.
                foreach (string str3 in ((IEnumerable<string>)strArray1[2].Split(',')).ToArray<string>())
                {
                    if (str3.ToLower() == "y" || str3.ToLower() == "yes")
                        this.btnOK.Visible = flag1 = true;
                    if (str3.ToLower() == "n" || str3.ToLower() == "no")
                        this.btnCancel.Visible = flag2 = true;
                    if (str3.ToLower() == "ok")
                        this.btnOK.Visible = flag1 = true;
                    if (str3.ToLower() == "cancel")
                        this.btnCancel.Visible = flag2 = true;
                }
                // When both buttons are requested, each moves outward by half its width plus 23
                // px, for example 52 + 23 = 75 px for a 105 px button. A new Yes and No button are
                // then placed a further such step beyond them.
                if (flag1 && flag2)
                {
                    int num = 23;
                    this.btnOK.Left = this.btnOK.Left - (this.btnOK.Width / 2 + num);
                    this.btnCancel.Left = this.btnCancel.Left + (this.btnCancel.Width / 2 + num);
                    int x = this.btnOK.Left - (this.btnOK.Width / 2 + num);
                    int y = this.btnOK.Top;
                    Button button = new Button();
                    button.Text = "Yes";
                    // Setting DialogResult lets a caller of ShowDialog read OK or Cancel from
                    // these added buttons.
                    button.DialogResult = DialogResult.OK;
                    button.Width = 105;
                    button.Height = 29;
                    button.Anchor = AnchorStyles.Bottom;
                    button.Top = y;
                    button.Left = x;
                    button.Click += new EventHandler(this.btn_Click);
                    this.Controls.Add((Control)button);
                    int num1 = this.btnCancel.Left + (this.btnCancel.Width / 2 + num);
                    int top = this.btnCancel.Top;
                    Button button1 = new Button();
                    button1.Text = "No";
                    button1.DialogResult = DialogResult.Cancel;
                    button1.Width = 105;
                    button1.Height = 29;
                    button1.Anchor = AnchorStyles.Bottom;
                    button1.Top = top;
                    button1.Left = num1;
                    button1.Click += new EventHandler(this.btn_Click);
                    this.Controls.Add((Control)button1);
                }
            }
            // Makes sure at least one button shows, including when the Tag had no button list.
            if (!flag1 && !flag2)
                this.btnOK.Visible = true;
            int num2;
            using (Graphics graphics = this.CreateGraphics())
            {
                graphics.PageUnit = GraphicsUnit.Pixel;
                // For example, with a 29 px high btnOK and 300 px of text, 300 + 40 + 29 - 190 =
                // 179, which exceeds 150, so the form grows by 179 px; 200 px of text gives 79 and
                // no change.
                num2 = (int)graphics.MeasureString(this.txtMessage.Text, this.txtMessage.Font).Height + 40 + (this.btnOK.Height - 190);
            }
            if (num2 <= 150)
                return;
            this.Height += num2;
        }

        private void btn_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
