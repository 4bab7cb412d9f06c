/*
 * Parses DBC text with the CANTools.Generate parser and wraps the result in lookup tables:
 * messages by address, messages by name, and value tables by name. FromEmbedded and FromFile both
 * read text and pass it to FromString, which parses it and hands the parsed document to the
 * internal constructor. The constructor fills the value-table map first, then createMessages fills
 * both message maps. The two indexers only read those maps and return null for an unknown key
 * instead of throwing.
 */
using System;
using System.Collections.Generic;
using CANTools.Generate;
using System.IO;
using System.Reflection;

namespace CANTools.DBC
{
    public class DBCDocument
    {
        /// <summary>
        /// Kept so createMessages can walk the parsed messages after the constructor has set Name
        /// and the value tables.
        /// </summary>
        internal CANTools.Generate.Document doc;
        /// <summary>
        /// Filled together with byName in createMessages, so each message object appears once in
        /// each map.
        /// </summary>
        internal Dictionary<uint, DBCMessage> byAddress = new Dictionary<uint, DBCMessage>();
        internal Dictionary<string, DBCMessage> byName = new Dictionary<string, DBCMessage>();

        internal Dictionary<string, DBCValueTable> valueTablesByName = new Dictionary<string, DBCValueTable>();

        public string Name { get; private set; }

        internal DBCDocument(Document doc)
        {
            this.doc = doc;

            // Name stays null when the parsed document has no version entry.
            if (doc.Version != null)
                Name = doc.Version.StringValue;

            foreach (ValueTable value in doc.AllValueTables)
            {
                // Dictionary.Add throws on a repeated table name; because this runs inside
                // FromString's try block, a duplicate surfaces as the "Bad DBC format"
                // ArgumentException.
                valueTablesByName.Add(value.Name, new DBCValueTable(value));
            }

            createMessages();
        }

        private void createMessages()
        {
            foreach (Message message in doc.Messages)
            {
                DBCMessage msg = new DBCMessage(message);
                // A second message with the same address, or the same name on the next line, makes
                // Add throw, and FromString reports that as a bad format.
                byAddress.Add(msg.Address, msg);
                byName.Add(message.Name, msg);
            }
        }

        public DBCMessage this[uint address]
        {
            get 
            {
                DBCMessage msg;
                if (byAddress.TryGetValue(address, out msg))
                    return msg;
                else
                    return null;
            }
        }

        public DBCMessage this[string name]
        {
            get 
            {
                DBCMessage msg;
                if (byName.TryGetValue(name, out msg))
                    return msg;
                else
                    return null;
            }
        }

        public static DBCDocument FromEmbedded(string FileName)
        {
            DBCDocument doc = null;
            Assembly asm = Assembly.GetExecutingAssembly();
            foreach (string resourceName in asm.GetManifestResourceNames())
            {
                // Manifest resource names are the assembly's simple name (text before the first
                // comma of FullName), a dot, then the file name; e.g. assembly "Foo, Version=..."
                // and "x.dbc" must match "Foo.x.dbc" exactly.
                if (String.Format("{0}.{1}",asm.FullName.Split(',')[0],FileName) == resourceName)
                {
                    StreamReader reader = new StreamReader(asm.GetManifestResourceStream(resourceName));
                    doc = DBCDocument.FromString(reader.ReadToEnd());
                    reader.Close();
                    break;
                }
            }
            // Stays null when no resource name matches.
            return doc;
        }

        public static DBCDocument FromFile(string FileName)
        {
            using (StreamReader reader = new StreamReader(FileName))
            {
                return DBCDocument.FromString(reader.ReadToEnd());
            }
        }

        public static DBCDocument FromString(string DbcString)
        {
            try
            {
                // The whole string length is passed as the parse length; any exception from
                // parsing or from building the maps is rethrown as ArgumentException with the
                // original as inner exception.
                return new DBCDocument(Document.TryParse(DbcString, DbcString.Length));
            }
            catch (Exception e)
            {
                throw new ArgumentException("Bad DBC format", e);
            }
        }
    }
}
