/*
 * Mutable record of one token found by XmlTokenizer: its text, where it starts and which
 * XmlTokenType it is.
 */
namespace SOLRETOR.Presentation.SynoLin.Controls.XmlEditor
{
    public class XmlToken
    {
        private string text;
        private int index;
        private XmlTokenType type;

        /// <summary>
        /// Leaves Text null, Index 0 and Type at its default until the setters assign them.
        /// </summary>
        public XmlToken()
        {
        }

        public XmlToken(string text, int index, XmlTokenType type)
        {
            this.text = text;
            this.index = index;
            this.type = type;
        }

        public string Text
        {
            get
            {
                return this.text;
            }

            set
            {
                this.text = value;
            }
        }

        /// <summary>
        /// Zero-based offset of the token's first character in the tokenized string; for a Value
        /// token this is the character after the opening quote.
        /// </summary>
        public int Index
        {
            get
            {
                return this.index;
            }

            set
            {
                this.index = value;
            }
        }

        public XmlTokenType Type
        {
            get
            {
                return this.type;
            }

            set
            {
                this.type = value;
            }
        }
    }
}
