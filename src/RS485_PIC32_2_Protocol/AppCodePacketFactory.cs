/*
 * Builds 10-byte request frames for the RS485 application-code protocol and checks the frames that
 * come back. Create lays out the head, master source, device destination, function code, and the
 * big-endian address and quantity, then appends a CRC16 stored low byte first.
 * EstimateResponsePacketLength tells the caller how many bytes to wait for. ValidateResponsePacket
 * checks the framing and CRC, and Parse hands the bytes to the command's own Parse.
 */
namespace MELSAVEL.Bootloader.RS485.PIC32_2.Protocol
{
    using Command.AppCode;
    using Net.Core.Communication;

    internal class AppCodePacketFactory
    {
        private const byte TX_PACKET_HEAD = 0xF0;
        private const byte TX_PACKET_MASTER = 0x10;
        /// <summary>
        /// Eight header and payload bytes plus two CRC bytes.
        /// </summary>
        private const int TX_PACKET_SIZE = 10;

        private const int TX_PACKET_HEAD_BYTE = 0;
        private const int TX_PACKET_SOURCE_BYTE = 1;
        private const int TX_PACKET_DESTINATION_BYTE = 2;
        private const int TX_PACKET_FUNCTION_BYTE = 3;
        private const int TX_PACKET_ADDRESS_HIGH_BYTE = 4;
        private const int TX_PACKET_ADDRESS_LOW_BYTE = 5;
        private const int TX_PACKET_QUANTITY_HIGH_BYTE = 6;
        private const int TX_PACKET_QUANTITY_LOW_BYTE = 7;
        private const int TX_PACKET_CRC_VALUE_LOW_BYTE = 8;
        private const int TX_PACKET_CRC_VALUE_HIGH_BYTE = 9;

        /// <summary>
        /// For data replies, byte 4 counts the payload bytes that run from byte 5 up to the two CRC
        /// bytes.
        /// </summary>
        private const int RX_PACKET_HEAD_BYTE = 0;
        private const int RX_PACKET_SOURCE_BYTE = 1;
        private const int RX_PACKET_DESTINATION_BYTE = 2;
        private const int RX_PACKET_FUNCTION_BYTE = 3;
        private const int RX_PACKET_DATA_LENGTH_BYTE = 4;
        private const int RX_PACKET_DATA_START_BYTE = 5;

        public static byte[] Create(byte deviceID, IAppCommand cmd)
        {
            byte[] buffer = new byte[TX_PACKET_SIZE];

            buffer[TX_PACKET_HEAD_BYTE] = TX_PACKET_HEAD;
            buffer[TX_PACKET_SOURCE_BYTE] = TX_PACKET_MASTER;
            buffer[TX_PACKET_DESTINATION_BYTE] = deviceID;
            buffer[TX_PACKET_FUNCTION_BYTE] = (byte)cmd.FunctionType;
            buffer[TX_PACKET_ADDRESS_HIGH_BYTE] = (byte)(cmd.Address >> 8);
            buffer[TX_PACKET_ADDRESS_LOW_BYTE] = (byte)(cmd.Address & 0xFF);
            buffer[TX_PACKET_QUANTITY_HIGH_BYTE] = (byte)(cmd.Quantity >> 8);
            buffer[TX_PACKET_QUANTITY_LOW_BYTE] = (byte)(cmd.Quantity & 0xFF);
            // The CRC covers bytes 0 to 7 only, so it must be computed after every header field is
            // set and before the CRC slots are filled.
            int crcValue = CRC16.Calculate(buffer, TX_PACKET_CRC_VALUE_LOW_BYTE);
            buffer[TX_PACKET_CRC_VALUE_LOW_BYTE] = (byte)(crcValue & 0xFF);
            buffer[TX_PACKET_CRC_VALUE_HIGH_BYTE] = (byte)(crcValue >> 8);

            return buffer;
        }

        public static int EstimateResponsePacketLength(FunctionType funtionType, byte quantity)
        {
            // Function types ordered below Write return data: 5 header bytes, 2 bytes per item and
            // 2 CRC bytes, so a quantity of 4 gives 15. Other types expect a 10-byte echo.
            return funtionType < FunctionType.Write ? quantity * 2 + 7 : TX_PACKET_SIZE;
        }

        public static bool Parse(byte[] recvDataArray, int recvLength, ref IAppCommand cmd)
        {
            return cmd.Parse(recvDataArray, recvLength);
        }

        public static bool ValidateResponsePacket(byte deviceID, IAppCommand sendingCmd, byte[] recvDataArray, int recvLength)
        {
            bool valid = false;
            byte recvFunType = recvDataArray[RX_PACKET_FUNCTION_BYTE];
            // The CRC is taken over everything except the last two bytes, which hold it low byte
            // first.
            int crcValue = CRC16.Calculate(recvDataArray, recvLength - 2);
            // A 0x03 reply comes from the device to the master, and byte 4 must equal recvLength -
            // 7. With recvLength 15 it must be 8, and the CRC sits in bytes 13 and 14.
            if (recvFunType == 0x03)
            {
                if (recvDataArray[RX_PACKET_HEAD_BYTE] == TX_PACKET_HEAD 
                    && recvDataArray[RX_PACKET_SOURCE_BYTE] == deviceID 
                    && recvDataArray[RX_PACKET_DESTINATION_BYTE] == TX_PACKET_MASTER 
                    && recvDataArray[RX_PACKET_FUNCTION_BYTE] == (byte)sendingCmd.FunctionType 
                    && recvDataArray[RX_PACKET_DATA_LENGTH_BYTE] == recvLength - 7 
                    && recvDataArray[recvLength - 2] == (crcValue & 0xFF) // low
                    && recvDataArray[recvLength - 1] == (crcValue >> 8)) // high
                {
                    valid = true;
                }
            }
            else if (recvFunType == 0x05)
            {
                if (recvDataArray[RX_PACKET_HEAD_BYTE] == TX_PACKET_HEAD
                    && recvDataArray[RX_PACKET_SOURCE_BYTE] == TX_PACKET_MASTER
                    && recvDataArray[RX_PACKET_DESTINATION_BYTE] == deviceID
                    && recvDataArray[RX_PACKET_FUNCTION_BYTE] == (byte)sendingCmd.FunctionType
                    && recvDataArray[recvLength - 2] == (crcValue & 0xFF)
                    && recvDataArray[recvLength - 1] == (crcValue >> 8))
                {
                    valid = true;
                }
            }
            return valid;
        }
    }
}
