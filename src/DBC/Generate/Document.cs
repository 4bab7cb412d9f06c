/*
 * Turns DBC text into a Document of messages, their signals, value tables and signal comments.
 * TryParse splits the text on '\n', tokenizes each trimmed line and dispatches on the first token.
 * VERSION, BS_, BU_, BO_ and SG_ are single-line statements; any other statement is joined with
 * the following lines until its last token is ';'. SG_ lines attach to the latest BO_, and VAL_
 * and CM_ SG_ look up their message by address among BO_ lines already read, so statement order
 * matters. Keywords without a case, BS_ and BU_ among them, are read past.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace CANTools.Generate
{
    /// <summary>
    /// VERSION string of a DBC document
    /// </summary>
    public class DocumentVersion
    {
        public string StringValue { get; set; }
    }

    /// <summary>
    /// A parsed DBC (CAN database) document: VERSION, BU_, BO_ with their SG_, VAL_TABLE_, VAL_ and the signals' CM_
    /// </summary>
    public class Document
    {
        public DocumentVersion Version { get; set; }

        public List<Message> Messages { get; } = new List<Message>();

        /// <summary>
        /// The VAL_TABLE_ tables and one table per VAL_ line, named "MessageName.SignalName"
        /// </summary>
        public List<ValueTable> AllValueTables { get; } = new List<ValueTable>();

        /// <summary>
        /// Parse the first length characters of a DBC text
        /// </summary>
        /// <exception cref="FormatException">A statement is not well formed</exception>
        public static Document TryParse(string text, int length)
        {
            Document doc = new Document();
            Message message = null;
            // Substring runs outside the try, so a length past the end of text throws
            // ArgumentOutOfRangeException instead of FormatException.
            string[] lines = text.Substring(0, length).Split('\n');

            for (int i = 0; i < lines.Length; i++)
            {
                // Set before continuation lines advance i, so an error names the statement's first
                // line.
                int lineNumber = i + 1;
                string statement = lines[i].Trim();
                List<string> tokens = Tokenize(statement);
                if (tokens.Count == 0)
                {
                    continue;
                }

                string keyword = tokens[0];
                if (keyword == "NS_")
                {
                    // the new symbols list: one symbol a line
                    while ((i + 1 < lines.Length) && (Tokenize(lines[i + 1]).Count == 1))
                    {
                        i++;
                    }
                    continue;
                }

                if ((keyword != "VERSION") && (keyword != "BS_") && (keyword != "BU_") && (keyword != "BO_") && (keyword != "SG_"))
                {
                    // the other statements end with ';' and may go on over several lines
                    while (!IsComplete(statement) && (i + 1 < lines.Length))
                    {
                        statement += "\n" + lines[++i];
                    }
                    tokens = Tokenize(statement);
                }

                try
                {
                    switch (keyword)
                    {
                        case "VERSION":
                            doc.Version = new DocumentVersion { StringValue = Unquote(tokens[1]) };
                            break;

                        case "BO_":
                            // For BO_ 100 Engine: 8 Node the tokens are BO_, 100, Engine, ':', 8,
                            // Node. A missing length token throws and is reported as a
                            // FormatException.
                            Expect(tokens, 3, ":");
                            message = new Message { Address = ParseUInt(tokens[1]), Name = tokens[2], MaxLength = ParseUInt(tokens[4]) };
                            doc.Messages.Add(message);
                            break;

                        case "SG_":
                            if (message == null)
                            {
                                throw new FormatException("SG_ outside a BO_");
                            }
                            message.Signals.Add(ParseSignal(tokens));
                            // The message's ByteOrder comes from its first signal only; the
                            // byte-order digit of later signals is never read.
                            if (message.Signals.Count == 1)
                            {
                                message.ByteOrder = FindByteOrder(tokens);
                            }
                            break;

                        case "VAL_TABLE_":
                            doc.AllValueTables.Add(ParseValueTable(tokens[1], tokens, 2));
                            break;

                        case "VAL_":
                            // VAL_ of an environment variable has no message address
                            uint address;
                            if (UInt32.TryParse(tokens[1], out address))
                            {
                                Message owner = doc.FindMessage(address);
                                // With no earlier BO_ at that address, the table is named by the
                                // address digits, for example 100.Gear.
                                string name = (owner == null ? tokens[1] : owner.Name) + "." + tokens[2];
                                doc.AllValueTables.Add(ParseValueTable(name, tokens, 3));
                            }
                            break;

                        case "CM_":
                            // Only signal comments are kept, and a comment whose message or signal
                            // has not been read yet is dropped. In CM_ SG_ 100 Speed "text" ; the
                            // comment is token 4.
                            if (tokens[1] == "SG_")
                            {
                                Signal signal = doc.FindSignal(ParseUInt(tokens[2]), tokens[3]);
                                if (signal != null)
                                {
                                    signal.Comment = Unquote(tokens[4]);
                                }
                            }
                            break;
                    }
                }
                catch (Exception e)
                {
                    // Every exception from the statement, index and number-parsing errors
                    // included, becomes a FormatException with the original as its inner
                    // exception.
                    throw new FormatException(String.Format("DBC line {0}: {1}", lineNumber, lines[lineNumber - 1].Trim()), e);
                }
            }

            return doc;
        }

        private Message FindMessage(uint address)
        {
            return Messages.Find(m => m.Address == address);
        }

        private Signal FindSignal(uint address, string name)
        {
            Message message = FindMessage(address);
            return message == null ? null : message.Signals.Find(s => s.Name == name);
        }

        // SG_ name [multiplexer] : start|size@order sign (factor,offset) [min|max] "unit" receivers
        private static Signal ParseSignal(List<string> tokens)
        {
            // ':' must come at index 2 or later. A multiplexer token before it moves k from 2 to
            // 3, and each field below is found relative to k.
            int k = tokens.IndexOf(":");
            if (k < 2)
            {
                throw new FormatException("SG_ without ':'");
            }
            // For SG_ Speed : 0|16@1+ (0.1,0) [0|6553.5] "rpm" Node, k is 2, giving start 0, size
            // 16, order and sign 1+, factor 0.1, offset 0, range 0 to 6553.5 and unit rpm.
            Expect(tokens, k + 2, "|");
            Expect(tokens, k + 4, "@");
            Expect(tokens, k + 6, "(");
            Expect(tokens, k + 8, ",");
            Expect(tokens, k + 10, ")");
            Expect(tokens, k + 11, "[");
            Expect(tokens, k + 13, "|");
            Expect(tokens, k + 15, "]");

            string orderSign = tokens[k + 5];
            // '1+' stays one word because '+' and '-' are not punctuation. Its first character is
            // checked only in FindByteOrder.
            if ((orderSign.Length != 2) || ("+-".IndexOf(orderSign[1]) < 0))
            {
                throw new FormatException("bad byte order or value type: " + orderSign);
            }

            return new Signal
            {
                Name = tokens[1],
                StartBit = Int64.Parse(tokens[k + 1], CultureInfo.InvariantCulture),
                SignalSize = Int32.Parse(tokens[k + 3], CultureInfo.InvariantCulture),
                ValueType = orderSign[1] == '-' ? DBCSignalType.Signed : DBCSignalType.Unsigned,
                Factor = Double.Parse(tokens[k + 7], NumberStyles.Float, CultureInfo.InvariantCulture),
                Offset = Double.Parse(tokens[k + 9], NumberStyles.Float, CultureInfo.InvariantCulture),
                Min = Decimal.Parse(tokens[k + 12], NumberStyles.Float, CultureInfo.InvariantCulture),
                Max = Decimal.Parse(tokens[k + 14], NumberStyles.Float, CultureInfo.InvariantCulture),
                Unit = Unquote(tokens[k + 16])
            };
        }

        private static CNDataByteOrder FindByteOrder(List<string> tokens)
        {
            switch (tokens[tokens.IndexOf("@") + 1][0])
            {
                case '0':
                    return CNDataByteOrder.Motorola;
                case '1':
                    return CNDataByteOrder.Intel;
                default:
                    throw new FormatException("bad byte order");
            }
        }

        // value "description" pairs up to ';'
        private static ValueTable ParseValueTable(string name, List<string> tokens, int first)
        {
            ValueTable table = new ValueTable { Name = name };
            int i = first;
            // Reads value/description pairs until ';'. For VAL_ 100 Gear 0 "Park" 1 "Drive" ;
            // starting at 3, this gives entries 0 and 1. Without a ';' the index runs past the
            // list and throws.
            for (; tokens[i] != ";"; i += 2)
            {
                table.ValueTableEntries.Add(new ValueTableEntry
                {
                    Value = Int64.Parse(tokens[i], CultureInfo.InvariantCulture),
                    Description = Unquote(tokens[i + 1])
                });
            }
            return table;
        }

        private static uint ParseUInt(string token)
        {
            return UInt32.Parse(token, CultureInfo.InvariantCulture);
        }

        private static void Expect(List<string> tokens, int index, string token)
        {
            // An index past the end counts as a missing token.
            if ((index >= tokens.Count) || (tokens[index] != token))
            {
                throw new FormatException(String.Format("'{0}' expected at token {1}", token, index));
            }
        }

        private static bool IsComplete(string statement)
        {
            List<string> tokens = Tokenize(statement);
            // A ';' inside quotes belongs to a quoted token, so only a real terminator completes a
            // statement.
            return (tokens.Count > 0) && (tokens[tokens.Count - 1] == ";");
        }

        // a quoted string keeps its leading '"'
        private static string Unquote(string token)
        {
            if (!token.StartsWith("\""))
            {
                throw new FormatException("string expected: " + token);
            }
            // Tokenize never keeps the closing quote, so dropping the first character leaves the
            // text.
            return token.Substring(1);
        }

        // words, quoted strings and the single characters : | @ ( ) , [ ] ;
        private static List<string> Tokenize(string text)
        {
            const string punctuation = ":|@(),[];";
            List<string> tokens = new List<string>();
            int i = 0;
            while (i < text.Length)
            {
                char c = text[i];
                if (Char.IsWhiteSpace(c))
                {
                    i++;
                }
                else if (c == '"')
                {
                    // The token runs from the opening quote up to, not including, the closing one.
                    int end = text.IndexOf('"', i + 1);
                    if (end < 0)
                    {
                        // unterminated: the statement goes on over the next line
                        end = text.Length;
                    }
                    tokens.Add(text.Substring(i, end - i));
                    i = end + 1;
                }
                else if (punctuation.IndexOf(c) >= 0)
                {
                    tokens.Add(c.ToString());
                    i++;
                }
                else
                {
                    StringBuilder word = new StringBuilder();
                    // A word stops at whitespace, punctuation or a quote, so 0|16@1+ splits into
                    // 0, |, 16, @, 1+.
                    while ((i < text.Length) && !Char.IsWhiteSpace(text[i]) && (punctuation.IndexOf(text[i]) < 0) && (text[i] != '"'))
                    {
                        word.Append(text[i++]);
                    }
                    tokens.Add(word.ToString());
                }
            }
            return tokens;
        }
    }
}
