using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace SOLRETOR.Presentation.SynoLin.Controls.XmlEditor
{
    /// <summary>
    /// A read-only view of XML text, coloured by the tokens XmlTokenizer cuts it into: tag names
    /// dark red, attribute names red, values and the characters &lt; &gt; / = " blue, comments
    /// green, entities grey, text between tags black.
    /// </summary>
    public class XmlEditor : UserControl
    {
        /// <summary>
        /// RTF colour table, one entry per XmlTokenType in its order (entry 1 is None).
        /// </summary>
        private const string COLOR_TABLE = @"{\colortbl;\red0\green0\blue0;\red163\green21\blue21;\red255\green0\blue0;\red0\green0\blue255;\red0\green128\blue0;\red128\green128\blue128;\red0\green0\blue255;}";

        private RichTextBox richTextBox;
        private string xmlText = string.Empty;

        public XmlEditor()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Text set before the box has a window is set again once the box has finished making it
        /// (Mono's box shows such text plain, in its own font).
        /// </summary>
        private void richTextBox_HandleCreated(object sender, EventArgs e)
        {
            this.richTextBox.BeginInvoke(new MethodInvoker(delegate
            {
                if (this.xmlText.Length > 0)
                {
                    this.richTextBox.Rtf = BuildRtf(this.xmlText);
                }
            }));
        }

        /// <summary>
        /// The XML as it was given; setting it shows it coloured.
        /// </summary>
        public string XmlText
        {
            get { return this.xmlText; }
            set
            {
                this.xmlText = value ?? string.Empty;
                this.richTextBox.Rtf = BuildRtf(this.xmlText);
            }
        }

        /// <summary>
        /// Shows the first line.
        /// </summary>
        public void ScrollToTop()
        {
            this.richTextBox.SelectionStart = 0;
            this.richTextBox.SelectionLength = 0;
            this.richTextBox.ScrollToCaret();
        }

        /// <summary>
        /// One RTF document for the whole text: each token in its type's colour, the characters no
        /// token covers (white space inside tags, a value's closing quote) in the colour of None.
        /// </summary>
        private static string BuildRtf(string xml)
        {
            var rtf = new StringBuilder();
            rtf.Append(@"{\rtf1\ansi\deff0{\fonttbl{\f0\fmodern Courier New;}}");
            rtf.Append(COLOR_TABLE);
            rtf.Append(@"\f0\fs18 ");

            int position = 0;
            foreach (XmlToken token in XmlTokenizer.Tokenize(xml))
            {
                int start = Math.Max(token.Index, position);
                int end = token.Index + token.Text.Length;
                if (start > position)
                {
                    AppendText(rtf, xml.Substring(position, start - position), XmlTokenType.None);
                }
                if (end > start)
                {
                    AppendText(rtf, xml.Substring(start, end - start), token.Type);
                    position = end;
                }
                else
                {
                    position = start;
                }
            }
            if (position < xml.Length)
            {
                AppendText(rtf, xml.Substring(position), XmlTokenType.None);
            }

            rtf.Append("}");
            return rtf.ToString();
        }

        private static void AppendText(StringBuilder rtf, string text, XmlTokenType type)
        {
            rtf.Append(@"\cf").Append((int)type + 1).Append(' ');
            foreach (char chr in text)
            {
                switch (chr)
                {
                    case '\\':
                    case '{':
                    case '}':
                        rtf.Append('\\').Append(chr);
                        break;
                    case '\r':
                        break;
                    case '\n':
                        rtf.Append("\\par\n");
                        break;
                    case '\t':
                        // Four spaces: Mono's box misplaces tabs.
                        rtf.Append("    ");
                        break;
                    default:
                        if (chr > 127)
                        {
                            rtf.Append("\\u").Append((short)chr).Append('?');
                        }
                        else
                        {
                            rtf.Append(chr);
                        }
                        break;
                }
            }
        }

        private void InitializeComponent()
        {
            this.richTextBox = new RichTextBox();
            this.SuspendLayout();
            // 
            // richTextBox
            // 
            this.richTextBox.BackColor = SystemColors.Window;
            this.richTextBox.BorderStyle = BorderStyle.None;
            this.richTextBox.Dock = DockStyle.Fill;
            this.richTextBox.Name = "richTextBox";
            this.richTextBox.ReadOnly = true;
            this.richTextBox.WordWrap = false;
            this.richTextBox.HandleCreated += new EventHandler(this.richTextBox_HandleCreated);
            // 
            // XmlEditor
            // 
            this.Controls.Add(this.richTextBox);
            this.Name = "XmlEditor";
            this.ResumeLayout(false);
        }
    }
}
