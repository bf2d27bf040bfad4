/*
 * Builds and shows a modal message box with an optional icon, a text label and either Yes/No or OK
 * buttons, then returns which answer was picked. The private constructor creates the form and its
 * three panels. The static Show method then fills them and sizes the window from the measured
 * panel widths and heights. It blocks in ShowDialog until Button_Click records the answer and
 * closes the form.
 */
using ConfigSuite.Internationalization;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using WPFHelpers.Properties;

namespace WPFHelpers
{
    public class PhiMessageBoxHelper : Form
    {
        /// <summary>
        /// No is the first member and so the default value, which is why result reads No unless Yes
        /// is clicked.
        /// </summary>
        public enum MessageResult
        {
            No,
            Yes
        }

        public enum MessageButtons
        {
            YesNo,
            ok
        }

        private FlowLayoutPanel panelPrincipal;
        private FlowLayoutPanel PanelTexto;
        private FlowLayoutPanel panelBotoes;
        private MessageResult result;

        private PhiMessageBoxHelper()
        {
            //*** Formate Main Form
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            MinimumSize = new Size(300, 132);

            Icon = Resources.Quamelin;
            ShowIcon = true;
            ShowInTaskbar = true;
            StartPosition = FormStartPosition.CenterScreen;
            ResumeLayout(false);
            PerformLayout();

            // Runs whenever the form size changes, including when Show sets the final Size,
            // keeping the main panel as wide as the form and 70 pixels shorter.
            SizeChanged += (sender, e) => {
                panelPrincipal.Size = new Size(Convert.ToInt32(((Form)sender).Width), Convert.ToInt32(((Form)sender).Height) - 70);
            };

            PanelTexto = new FlowLayoutPanel();
            PanelTexto.AutoSize = true;
            PanelTexto.Parent = panelPrincipal;
            PanelTexto.Margin = new Padding(0, 15, 2, 3);
            PanelTexto.MaximumSize = new Size(350, 300);
            PanelTexto.MinimumSize = new Size(108, 50);

            panelBotoes = new FlowLayoutPanel();
            panelBotoes.AutoSize = true;
            panelBotoes.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            // With right-to-left flow the first button added sits rightmost, so in the Yes/No case
            // No appears on the right and Yes to its left.
            panelBotoes.FlowDirection = FlowDirection.RightToLeft;
            panelBotoes.Location = new Point(89, 89);
            panelBotoes.Margin = new Padding(0);
            panelBotoes.MaximumSize = new Size(580, 150);
            panelBotoes.MinimumSize = new Size(108, 0);
            panelBotoes.Size = new Size(300, 35);

            panelPrincipal = new FlowLayoutPanel();
            panelPrincipal.AutoSize = true;
            panelPrincipal.Margin = new Padding(0);

            BackColor = Color.White;

            Controls.Add(panelBotoes);
            Controls.Add(panelPrincipal);
        }



        public static MessageResult Show(MessageButtons msgBoxButton, Icon msgBoxImage, string title = "", string text = "")
        {
            // x is the icon width plus its horizontal margin (0 without an icon), k and l are the
            // text panel's width and height, and larg and alt are the button panel's width and
            // height.
            int x = 0, l = 0, k = 0;
            int alt = 0;
            int larg = 0;
            int larg2;

            PhiMessageBoxHelper MsgBoxForm = new PhiMessageBoxHelper();

            MsgBoxForm.Text = title;

            if (msgBoxImage != null)
            {
                Icon i = msgBoxImage;
                PictureBox myPictureBox = MyImage.Set(i, i.Width + 5, i.Height + 5);

                myPictureBox.Parent = MsgBoxForm.panelPrincipal;

                MsgBoxForm.panelPrincipal.Controls.Add(myPictureBox);

                Padding m = myPictureBox.Margin;
                x = myPictureBox.Width + m.Horizontal;
            }

            MsgBoxForm.panelPrincipal.Controls.Add(MsgBoxForm.PanelTexto);

            Label labelt = new Label();
            labelt.AutoSize = true;
            labelt.Text = text;

            MsgBoxForm.PanelTexto.Controls.Add(labelt);

            // The size is read right after the label is added, relying on AutoSize having already
            // grown the text panel within its 108x50 to 350x300 bounds.
            k = MsgBoxForm.PanelTexto.Width;
            l = MsgBoxForm.PanelTexto.Height;

            Button bn;

            if (msgBoxButton.Equals(MessageButtons.YesNo))
            {
                Button[] bs = { MyButton.Set(StringTable.No, 102, 30), MyButton.Set(StringTable.Yes, 102, 30) };

                foreach (Button b in bs)
                {
                    MsgBoxForm.panelBotoes.Controls.Add(b);
                    b.Location = new Point(6, 6);
                    b.Click += new EventHandler(MsgBoxForm.Button_Click);
                }

                larg = MsgBoxForm.panelBotoes.Width;
                alt = MsgBoxForm.panelBotoes.Height;
            }
            else if (msgBoxButton.Equals(MessageButtons.ok))
            {
                bn = MyButton.Set("OK", 102, 30);
                MsgBoxForm.panelBotoes.Controls.Add(bn);
                bn.Location = new Point(6, 6);
                bn.Click += new EventHandler(MsgBoxForm.Button_Click);

                larg = MsgBoxForm.panelBotoes.Width;
                alt = MsgBoxForm.panelBotoes.Height;
            }

            // When the buttons are wider than icon plus text, the text panel height is set to the
            // label height and both measurements are read again.
            if (larg > (x + k))
            {
                MsgBoxForm.PanelTexto.Height = labelt.Height;
                k = MsgBoxForm.PanelTexto.Width;
                l = MsgBoxForm.PanelTexto.Height;
            }

            // Worked example: x=40, k=200, larg=216 gives larg2=240, so the button panel's X is
            // 240-216+9=33 and the form is 265 wide.
            larg2 = x + k;
            int Height = l + alt;

            MsgBoxForm.panelBotoes.Location = new Point(larg2 - larg + 9, MsgBoxForm.PanelTexto.Location.Y + MsgBoxForm.PanelTexto.Height);

            // The extra 25 and 47 pixels add room for the window border and title bar around the
            // measured content.
            MsgBoxForm.Size = new Size(larg2 + 25, Height + 47);

            MsgBoxForm.ShowDialog();

            // Closing the window without clicking a button leaves result at its default, No.
            return MsgBoxForm.result;
        }

        /** <summary>
        * 
        * @description: Adjustar o scrollbar com base na altura da janela (PanelPrincipal)
        * @param: lsbMain
        * @return: ScrollBar Max and Min Height
        */
        private int AdjustHeightScrollBar(List<Label> lsbMain)
        {
            // An empty list sums to 0 and so yields 6. For example, labels of 120, 120 and 120 sum
            // to 360, which is over 300 and yields 23.
            int SumLabelHeigth = lsbMain.Sum(l => l.Height);

            int dimNumber;

            if (SumLabelHeigth <= 300)
            {
                dimNumber = 6;//dimensão das barras de rolagen curtas
            }
            else
            {
                dimNumber = 23; //dimensão das barras de rolagen maiores
            }
            return dimNumber;
        }

        private void Button_Click(object sender, EventArgs e)
        {
            // Only the button whose text matches the localized Yes string sets Yes, so No and OK
            // both leave result as No. Close ends the ShowDialog call in Show.
            if (((Button)sender).Text.Equals(StringTable.Yes))
            {
                result = MessageResult.Yes;
            }

            Close();
        }
    }
}
