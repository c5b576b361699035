/*
 * A modal prompt that shows a question and a pre-filled text box; OK sets DialogResult to true,
 * and the caller reads the trimmed or raw text from Answer.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace DCSMPControls.Components
{
    /// <summary>
    /// Interaction logic for InputDialog.xaml
    /// </summary>
    public partial class InputDialog : Window
    {
        public InputDialog(string question, string defaultAnswer = "")
        {
            InitializeComponent();
            lblQuestion.Content = question;
            txtAnswer.Text = defaultAnswer;
        }

        public string Answer
        {
            get { return txtAnswer.Text; }
        }

        private void btnDialogOk_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a modal window closes it and makes ShowDialog return true.
            this.DialogResult = true;
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // Selecting the default text lets the first keystroke replace it.
            txtAnswer.SelectAll();
            txtAnswer.Focus();
        }
    }
}
