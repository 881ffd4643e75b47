/*
 * Splits a string of XML-like text into a flat list of XmlToken values in source order, walking it
 * once character by character. Four flags track whether the scan is inside an element tag, the
 * attribute part of a tag, a quoted value or a comment. Pending characters gather in one buffer,
 * which is flushed as a token typed by the current flags whenever the state changes. Entity
 * escapes, tag punctuation and any leftover text at the end each become tokens of their own.
 */
using System.Collections.Generic;

namespace SOLRETOR.Presentation.SynoLin.Controls.XmlEditor
{
    public class XmlTokenizer
    {
        /// <summary>
        /// Public entry point; an empty string yields an empty list.
        /// </summary>
        public static List<XmlToken> Tokenize(string str)
        {
            return LoopTokenize(str);
        }

        private static List<XmlToken> LoopTokenize(string str)
        {
            // chrLst buffers the text of the token being built, and sIndex holds the position of
            // its first character.
            var chrLst = new List<char>();
            var tks = new List<XmlToken>();
            var sIndex = 0;
            // isInsideAttribute only matters while isInsideElement is set; it turns on after
            // whitespace in a tag and off at '<' or '>'.
            var isInsideElement = false;
            var isInsideComment = false;
            var isInsideValue = false;
            var isInsideAttribute = false;

            for (var i = 0; i < str.Length; i++)
            {
                var chr = str[i];

                // Characters equal to 65279 are dropped: they join no token, yet later Index
                // values still count their position.
                if (chr == 65279)
                {
                    continue;
                }

                // Any pending text is flushed first, typed by the current state, so the escape
                // becomes its own token. For "a&amp;b", None "a" is at 0 and Escape "&amp;" at 1.
                if (chr == '&')
                {
                    if (chrLst.Count > 0)
                    {
                        var tempToken = new XmlToken();
                        tempToken.Index = sIndex;
                        tempToken.Text = new string(chrLst.ToArray());
                        tks.Add(tempToken);
                        chrLst.Clear();
                        // A Value flushed here does not end the value, since isInsideValue stays
                        // set; text after the escape forms a further Value token.
                        if (isInsideValue)
                        {
                            tempToken.Type = XmlTokenType.Value;
                        }
                        else if (isInsideComment)
                        {
                            tempToken.Type = XmlTokenType.Comment;
                        }
                        else if (isInsideElement)
                        {
                            if (isInsideAttribute)
                            {
                                tempToken.Type = XmlTokenType.Attribute;
                            }
                            else
                            {
                                tempToken.Type = XmlTokenType.Element;
                            }
                        }
                        else
                        {
                            tempToken.Type = XmlTokenType.None;
                        }
                    }
                    chrLst.Add('&');
                    var escapedToken = new XmlToken();
                    escapedToken.Type = XmlTokenType.Escape;
                    escapedToken.Index = i;
                    // The entity name runs over letters and digits only, so "&#38;" stops at '#'
                    // and yields just "&".
                    for (i = i + 1; i < str.Length && char.IsLetterOrDigit(str[i]); i++)
                    {
                        chrLst.Add(str[i]);
                    }

                    if ((i < str.Length) && str[i] == ';')
                    {
                        chrLst.Add(';');
                    }
                    else
                    {
                        // Without a closing ';' the index steps back, so the loop's increment
                        // revisits the character that ended the name instead of skipping it.
                        i--;
                    }
                    escapedToken.Text = new string(chrLst.ToArray());
                    chrLst.Clear();
                    tks.Add(escapedToken);
                    continue;
                }

                if (isInsideValue)
                {
                    if (chrLst.Count == 0)
                    {
                        sIndex = i;
                    }
                    // The closing quote ends the value without becoming a token itself; the
                    // opening quote was already emitted as a SpecialChar.
                    if (chr == '"')
                    {
                        isInsideValue = false;
                        var valToken = new XmlToken();
                        valToken.Type = XmlTokenType.Value;
                        valToken.Index = sIndex;
                        valToken.Text = new string(chrLst.ToArray());
                        tks.Add(valToken);
                        chrLst.Clear();
                    }
                    else
                    {
                        chrLst.Add(chr);
                    }

                    continue;
                }

                if (isInsideComment)
                {
                    if (chrLst.Count == 0)
                    {
                        sIndex = i;
                    }
                    chrLst.Add(chr);
                    // Within the last two characters the comment closes on the current character,
                    // whatever it is.
                    if (i + 2 < str.Length)
                    {
                        if (chr == '-' && str[i + 1] == '-' && str[i + 2] == '>')
                        {
                            isInsideComment = false;
                            // Jumping two positions skips "->", so the comment text keeps the
                            // first '-' of "-->": "<!--ab-->" gives Comment "ab-" at 4.
                            i = i + 2;
                        }
                    }
                    else
                    {
                        isInsideComment = false;
                    }
                    if (!isInsideComment)
                    {
                        var cmtToken = new XmlToken();
                        cmtToken.Type = XmlTokenType.Comment;
                        cmtToken.Index = sIndex;
                        cmtToken.Text = new string(chrLst.ToArray());
                        tks.Add(cmtToken);
                        chrLst.Clear();
                    }
                    continue;
                }

                if (isInsideElement)
                {
                    // Names gather only letters and digits; any other character, such as '=', ':'
                    // or '/', ends the pending Element or Attribute text.
                    if (char.IsLetterOrDigit(chr))
                    {
                        if (chrLst.Count == 0)
                        {
                            sIndex = i;
                        }
                        chrLst.Add(chr);
                        continue;
                    }
                    else
                    {
                        if (chrLst.Count > 0)
                        {
                            var tempToken = new XmlToken();
                            tempToken.Text = new string(chrLst.ToArray());
                            chrLst.Clear();
                            tempToken.Index = sIndex;
                            if (isInsideAttribute)
                            {
                                tempToken.Type = XmlTokenType.Attribute;
                            }
                            else
                            {
                                tempToken.Type = XmlTokenType.Element;
                            }
                            tks.Add(tempToken);
                        }
                        if (chr == '-')
                        {
                            // A comment opens only when this '-' follows "<!" and comes before
                            // another '-'.
                            if (i - 2 >= 0 && i + 1 < str.Length)
                            {
                                if (str[i - 2] == '<' && str[i - 1] == '!' &&
                                    str[i + 1] == '-')
                                {
                                    isInsideElement = false;
                                    isInsideComment = true;
                                    // The second dash is skipped, but because i has already moved,
                                    // the SpecialChar "-" added below carries the second dash's
                                    // index.
                                    i = i + 1;
                                }
                            }
                        }
                        else if (chr == '>')
                        {
                            // '>' closes the tag, so the text that follows is gathered as None
                            // until the next '<'.
                            isInsideElement = false;
                            isInsideAttribute = false;
                        }
                        else if (chr == '<')
                        {
                            isInsideAttribute = false;
                        }
                        else if (chr == '"')
                        {
                            // Value mode starts with the next character; the quote itself still
                            // becomes a SpecialChar below.
                            isInsideValue = true;
                        }

                        // Whitespace emits no token but makes every later name in the tag an
                        // Attribute, so <b c="x"> gives SpecialChar "<", Element "b", Attribute
                        // "c", SpecialChar "=" and '"', Value "x", SpecialChar ">".
                        if (char.IsWhiteSpace(chr))
                        {
                            isInsideAttribute = true;
                        }
                        else
                        {
                            tks.Add(new XmlToken(chr.ToString(), i, XmlTokenType.SpecialChar));
                        }
                    }
                }
                else if (chr == '<')
                {
                    // Text between tags, whitespace included, is flushed as a None token before
                    // the tag's '<' is emitted.
                    if (chrLst.Count > 0)
                    {
                        var tempToken = new XmlToken();
                        tempToken.Index = sIndex;
                        tempToken.Text = new string(chrLst.ToArray());
                        tempToken.Type = XmlTokenType.None;
                        tks.Add(tempToken);
                        chrLst.Clear();
                    }
                    isInsideElement = true;
                    tks.Add(new XmlToken(chr.ToString(), i, XmlTokenType.SpecialChar));
                }
                else
                {
                    // Outside any tag, characters accumulate as plain text starting at sIndex.
                    if (chrLst.Count == 0)
                    {
                        sIndex = i;
                    }
                    chrLst.Add(chr);
                }
            }

            // Leftover text at the end, such as an unclosed value or trailing text, is flushed and
            // typed by the final state, as at an escape.
            if (chrLst.Count > 0)
            {
                var tempToken = new XmlToken();
                tempToken.Index = sIndex;
                tempToken.Text = new string(chrLst.ToArray());
                tks.Add(tempToken);
                chrLst.Clear();
                if (isInsideValue)
                {
                    tempToken.Type = XmlTokenType.Value;
                }
                else if (isInsideComment)
                {
                    tempToken.Type = XmlTokenType.Comment;
                }
                else if (isInsideElement)
                {
                    if (isInsideAttribute)
                    {
                        tempToken.Type = XmlTokenType.Attribute;
                    }
                    else
                    {
                        tempToken.Type = XmlTokenType.Element;
                    }
                }
                else
                {
                    tempToken.Type = XmlTokenType.None;
                }
            }

            return tks;
        }
    }
}
