/*
 * Defines the bootloader requests as a closed set of static instances, since the constructor is
 * private. Each pairs a ScriptType step with a read (Check) or write (Upgrade) kind, a register
 * address, display text and the payload length its reply carries. Function and
 * ResponsePacketLength turn these into the function code and the expected reply size through
 * PacketFactory constants. Parse maps a ScriptType back to its Command through steps, which lists
 * the device checks before the upgrade sequence.
 */
namespace MELSAVEL.Bootloader.RS485.DSP.Protocol
{
    using MELSAVEL.Bootloader.RS485.DSP.Procedure;

    /// <summary>
    /// A request of the DSP bootloader protocol (frames: see PacketFactory), one for each step of ScriptType.
    /// <para>Address: the register the request reads or writes; ReplyDataLength: the payload length of its reply.</para>
    /// </summary>
    public class Command
    {
        public static readonly Command ProductID = new Command(ScriptType.ProductID, CommandType.Check, 0x0000, "Product ID", 4);
        public static readonly Command SerialNumber = new Command(ScriptType.SerialNumber, CommandType.Check, 0x0002, "Serial number", 8);
        public static readonly Command ModelName = new Command(ScriptType.ModelName, CommandType.Check, 0x0006, "Model name", 16);
        public static readonly Command HwVer = new Command(ScriptType.HwVer, CommandType.Check, 0x000E, "Hardware version", 2);
        public static readonly Command SwVer = new Command(ScriptType.SwVer, CommandType.Check, 0x000F, "Software version", 4);

        public static readonly Command CheckPassword1 = new Command(ScriptType.CheckPassword1, CommandType.Upgrade, 0x0100, "Check password 1", 7);
        public static readonly Command CheckPassword2 = new Command(ScriptType.CheckPassword2, CommandType.Upgrade, 0x0101, "Check password 2", 7);
        public static readonly Command AsignCanAgent = new Command(ScriptType.AsignCanAgent, CommandType.Upgrade, 0x0102, "Assign CAN agent", 7);
        public static readonly Command CanAgentSummary = new Command(ScriptType.CanAgentSummary, CommandType.Upgrade, 0x0103, "CAN agent summary", 17);
        public static readonly Command Investigate = new Command(ScriptType.Investigate, CommandType.Upgrade, 0x0104, "Investigate", 0);
        public static readonly Command SelectBank = new Command(ScriptType.SelectBank, CommandType.Upgrade, 0x0105, "Select bank", 5);
        public static readonly Command DataLoading = new Command(ScriptType.DataLoading, CommandType.Upgrade, 0x0106, "Data loading", 4);
        public static readonly Command ReplayDataLoading = new Command(ScriptType.DataLoading, CommandType.Upgrade, 0x0107, "Replay data loading", 4);
        public static readonly Command CloseBank = new Command(ScriptType.CloseBank, CommandType.Upgrade, 0x0108, "Close bank", 5);
        public static readonly Command UpgradeDone = new Command(ScriptType.UpgradeDone, CommandType.Upgrade, 0x0109, "Upgrade done", 1);

        /// <summary>
        /// Declared after the fields it lists, because static initializers run in text order and
        /// the fields would still be null here otherwise. ReplayDataLoading is left out and shares
        /// ScriptType.DataLoading, so Parse(DataLoading) returns DataLoading.
        /// </summary>
        private static readonly Command[] steps = new Command[]
        {
            ProductID, SerialNumber, ModelName, HwVer, SwVer,
            CheckPassword1, CheckPassword2, AsignCanAgent, CanAgentSummary, Investigate, SelectBank, DataLoading, CloseBank, UpgradeDone
        };

        public ScriptType ScriptType { get; private set; }
        public CommandType Type { get; private set; }
        public int Address { get; private set; }
        public string Text { get; private set; }
        public int ReplyDataLength { get; private set; }

        /// <summary>
        /// Check commands use the read function code; Upgrade commands use the write code.
        /// </summary>
        public byte Function { get { return (Type == CommandType.Check) ? PacketFactory.FUNCTION_READ : PacketFactory.FUNCTION_WRITE; } }

        /// <summary>
        /// The fixed frame plus the payload: SerialNumber expects RESPONSE_FRAME_LENGTH + 8 bytes,
        /// and Investigate only the frame.
        /// </summary>
        public uint ResponsePacketLength { get { return (uint)(PacketFactory.RESPONSE_FRAME_LENGTH + ReplyDataLength); } }

        private Command(ScriptType scriptType, CommandType type, int address, string text, int replyDataLength)
        {
            ScriptType = scriptType;
            Type = type;
            Address = address;
            Text = text;
            ReplyDataLength = replyDataLength;
        }

        public static Command Parse(ScriptType scriptType)
        {
            // Takes the first match in steps order; returns null for a ScriptType with no step.
            foreach (Command cmd in steps)
            {
                if (cmd.ScriptType == scriptType) { return cmd; }
            }

            return null;
        }
    }
}
