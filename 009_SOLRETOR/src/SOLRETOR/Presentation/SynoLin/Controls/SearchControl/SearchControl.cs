/*
 * Wraps a text box and a search button. Every text edit raises SearchTextChanged, while a button
 * click or the Return key raises SearchContinuePressed, both with this control as sender. Callers
 * read the text through SearchText and clear it with RefreshSearchProcess.
 */
using System;
using System.Windows.Forms;

namespace SOLRETOR.Presentation.SynoLin.Controls.SearchControl
{
    public partial class SearchControl : UserControl
    {
        public SearchControl()
        {
            InitializeComponent();
        }

        #region events

        public event EventHandler SearchContinuePressed;

        public event EventHandler SearchTextChanged;

        #endregion events

        #region publics

        public string SearchText
        {
            get
            {
                return textboxSearchTagName.Text;
            }
            private set
            {
                textboxSearchTagName.Text = value;
                textboxSearchTagName.Refresh();
            }
        }

        public void RefreshSearchProcess()
        {
            // Clearing a non-empty box fires the text box's TextChanged, so SearchTextChanged
            // subscribers also hear of the reset.
            SearchText = string.Empty;
        }

        #endregion publics

        #region handlers

        private void btnContinueSearchForTag_Click(object sender, EventArgs e)
        {
            if (SearchContinuePressed != null)
            {
                SearchContinuePressed(this, new EventArgs());
            }
        }

        private void btnSearchForTag_Click(object sender, EventArgs e)
        {
            if (SearchContinuePressed != null)
            {
                SearchContinuePressed(this, new EventArgs());
            }
        }

        private void textboxSearchTagName_TextChanged(object sender, EventArgs e)
        {
            if (SearchTextChanged != null)
            {
                SearchTextChanged(this, new EventArgs());
            }
        }

        private void textboxSearchTagName_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                // Marking Return handled and suppressing the key press keeps it from reaching the
                // text box as input.
                e.Handled = true;
                e.SuppressKeyPress = true;
                if (SearchContinuePressed != null)
                {
                    SearchContinuePressed(this, new EventArgs());
                }
                // Focus goes back to the box after subscribers have run, so the user can keep
                // typing or press Return again.
                this.textboxSearchTagName.Focus();
            }
        }

        #endregion handlers
    }
}
