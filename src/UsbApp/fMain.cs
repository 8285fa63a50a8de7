/*
 * Flashes firmware from an S-record file into a USB HID device's bootloader and checks that the
 * firmware suits the hardware first. Browse stores the file's lines in s19_data_strings. Flash
 * reads the bootloader version, builds the padded FlashBuffer image with its CRC, parses the
 * file's info block into FileInfo, and starts tSequenceTimer. Each tick of that timer runs one
 * step of a state machine: read the device ID, validate it, read and check or write the OEM id,
 * erase and program, start the application, then wait for the device to go away. Every command
 * goes through usb_Txdata, which sends one 65-byte report and pumps the message loop until
 * usb_Rxdata records a reply or tUSBTimeout runs out, so replies update ProductID, Hardware_OEMID
 * and Bootloader_Ver before the sending call returns.
 */
using System;
using System.IO;
using System.Drawing;
using System.Text;
using System.Threading;
using System.Globalization;
using System.Windows.Forms;
using System.Reflection;
using System.Numerics;
using LibHid;
using LibGIS.Net;

namespace UsbApp
{
    public partial class fMain : Form
    {
        /// <summary>
        /// Index values for OEM ids; OEMID_CURRENT takes RENRIREN (2), which is the id
        /// usb_WriteOEMID writes to hardware.
        /// </summary>
        const ushort    FENDAVIO = 0;
        const ushort    DORBELIA = 1;
        const ushort    RENRIREN = 2;
        const ushort    TALRALIX = 3;
        /// <summary>
        /// An OEM id of 0xffff means none is set: in the firmware file it matches any hardware, and
        /// in hardware it is accepted without a checksum match.
        /// </summary>
        const uint      OEMID_EMPTY = 0xffff;
        const byte      OEMID_HARDCODED_INDEX = 0;
        const ushort    OEMID_CURRENT = RENRIREN;
        /// <summary>
        /// The argument after -PASSWORD must parse as a decimal UInt32 equal to this value to
        /// enable OEM id writing.
        /// </summary>
        const uint      OEMID_PASSWORD = 0x12C298B;
        /// <summary>
        /// The OEM id and its CRC each take half of this, 2 bytes, in the USB payload.
        /// </summary>
        const uint      OEMID_SIZE = 4;

        /// <summary>
        /// Device address of FlashBuffer[0]; S-records below this address are left out of the
        /// image.
        /// </summary>
        const uint FLASH_START_ADR = 0x2000;
        /// <summary>
        /// Exclusive upper address for records; FlashBuffer's 253952 bytes are exactly 0x40000
        /// minus 0x2000, so the image covers 0x2000 up to this address plus one.
        /// </summary>
        const uint FLASH_ENDFLASH = 0x3FFFF;
        /// <summary>
        /// Each PROGRAM_BLOCK command covers one sector, and 253952 / 1024 gives 248 full sectors,
        /// so no partial sector ever occurs.
        /// </summary>
        const uint FLASH_SECTORSIZE = 1024;
        const byte CRCSIZE = 2;

        /// <summary>
        /// Number of trailing image bytes left out of the firmware CRC for each bootloader kind;
        /// bFlashApplicationFile_Click copies one of these into SIZE_FIRMWARE_CRC.
        /// </summary>
        const byte CRCSIZE_BOOTLOADER_V1 = 4;
        const byte CRCSIZE_BOOTLOADER_V02x01 = 2;
        const byte CRCSIZE_BOOTLOADER_v02000300 = 4;

        /// <summary>
        /// Variables defining USB communication
        /// </summary>
        const byte USB_RETRY = 3;
        /// <summary>
        /// Report layout: byte 0 is a dummy byte, byte 1 is USB_COMMAND_ID, byte 2 is the command
        /// and payload starts at byte 3; when a CRC is sent it takes the last two bytes, 63 and 64.
        /// </summary>
        const byte USB_BUFFER_LENGTH = 65;
        /// <summary>
        /// Used as a byte index into the report, like USB_PACK_COMMAND, not as a command code.
        /// </summary>
        const byte USB_COMMAND_START = 0x00;
        const byte USB_COMMAND_ID = 0xA5;
        const byte USB_COMMAND_ERASE = 0x01;
        const byte USB_COMMAND_SERVICE_MODE = 0x03;
        const byte USB_COMMAND_ENTER_APP = 0x10;
        const byte USB_COMMAND_PROGRAM_BLOCK = 0x12;
        const byte USB_COMMAND_FILL_BLOCK = 0x13;
        const byte USB_COMMAND_DEVICEID = 0x33;
        const byte USB_COMMAND_PROCESSORID = 0x35;
        const byte USB_COMMAND_READOEMID = 0x43;
        const byte USB_COMMAND_WRITEOEMID = 0x53;        
        /// <summary>
        /// NACK doubles as the result usb_WaitForResponse returns on timeout, so usb_Txdata retries
        /// after both a real NACK and silence.
        /// </summary>
        const byte USB_COMMAND_ACK = 0x06;
        const byte USB_COMMAND_NACK = 0x15;
        const byte USB_COMMAND_READ_BOOT_VERSION = 0x70;
        const byte USB_COMMAND_EMPTY = 0x00;
        /// <summary>
        /// Byte indexes in a report: where the command byte sits and where the payload begins.
        /// </summary>
        const byte USB_PACK_COMMAND = 0x02;
        const byte USB_PACK_DATA = 0x03;
        const byte PRODUCTID_LENGTH = 24;
        const byte PROCESSOR_UNIQUE_NUMBER = 24;

        /// <summary>
        /// Variables defining firmware file structure
        /// </summary>
        const uint INFOADDRESS = 0x3FF5C;
        /// <summary>
        /// Byte offsets into the info block gathered from records at or above INFOADDRESS, in file
        /// order; multi-byte fields are read little-endian, for example the CRC as a UInt16 at
        /// offset 158.
        /// </summary>
        const int INFO_OFFSET_ADR = 160;
        const int INFO_CRC_ADR = 158;
        const int INFO_SW_VERSION_ADR = 154;
        const int INFO_DATE_ADR = 148;
        const int INFO_PROJECT_ADR = 144;
        const int INFO_PRODUCT_ADR = 140;
        const int INFO_PRODUCTNAME_ADR = 108;
        const int INFO_OEMID_ADR = 104;
        const int INFO_HW_MIN_NO_ADR = 100;
        const int INFO_HW_MAX_NO_ADR = 96;
        const int INFO_PROCESSORINFO_ADR = 64;
        const int INFO_COMPILERINFO_ADR = 0;

        /// <summary>
        /// Define number of retries for main sequence
        /// </summary>
        const byte SEQ_RETRY = 3;
                
        /// <summary>
        /// Define sequence states
        /// </summary>
        const byte SEQ_READ_DEVICE_ID = 0;
        /// <summary>
        /// States run in ascending order, one step per timer tick, except that writing the OEM id
        /// restarts from SEQ_READ_DEVICE_ID.
        /// </summary>
        const byte SEQ_VALIDATE_INFO = 1;
        const byte SEQ_READ_OEMID_ID = 2;
        const byte SEQ_READ_VALIDATE_OEMID = 3;
        const byte SEQ_FLASH_APP = 4;
        const byte SEQ_WAIT_START_APP = 5;

        /// <summary>
        /// The current step of the flashing state machine, read and advanced only by
        /// tSequenceTimer_Tick and the initialisation paths.
        /// </summary>
        byte SEQ_State = SEQ_READ_DEVICE_ID;
        /// <summary>
        /// Ticks left in the current state; it is reset to SEQ_RETRY on every state change, and the
        /// sequence stops with an error when it reaches zero.
        /// </summary>
        byte SEQ_Retry = SEQ_RETRY;
        /// <summary>
        /// Set by both removal handlers and consumed by the SEQ_WAIT_START_APP state as the sign
        /// that the device left the bootloader.
        /// </summary>
        bool UsbDeviceRemoved = false;
        /// <summary>
        /// Firmware image for addresses 0x2000 up to 0x3FFFF, filled with 0xFF before records are
        /// copied in.
        /// </summary>
        byte[] FlashBuffer = new byte[253952];
		/// <summary>
		/// Remembered so the next Browse opens in the folder of the last chosen file.
		/// </summary>
		string LastFirmwareDir = string.Empty;
        /// <summary>
        /// Raw lines of the chosen file; they are parsed again on every Flash click, not at browse
        /// time.
        /// </summary>
        string[] s19_data_strings = null;

        /// <summary>
        /// Set only when a matching -PASSWORD argument is given, and it enables the OEM id write
        /// prompt.
        /// </summary>
        bool OEMID_Write_Active = false;
        /// <summary>
        /// True only after the chosen file was found and read; Flash refuses to run without it.
        /// </summary>
        bool Firmware_Loaded = false;
        /// <summary>
        /// Command byte of the last received report, with zero meaning no reply yet: usb_Txdata
        /// clears it before each send, usb_Rxdata sets it and usb_WaitForResponse polls it.
        /// </summary>
        byte USB_Command_Received = 0;

        /// <summary>
        /// How many trailing image bytes the firmware CRC skips; it must be set before
        /// LoadApplicationFirmware, which uses it for both the CRC range and where the CRC is
        /// stored.
        /// </summary>
        byte    SIZE_FIRMWARE_CRC = 4;
        /// <summary>
        /// Set from a READ_BOOT_VERSION reply, or to 1 when none comes; values below 0x02000100
        /// make commands go out without a CRC and flash packets repeat three times.
        /// </summary>
        uint    Bootloader_Ver = 0x00000002; // Default to 2.0.0
        struct SE_Date
        {
            public ushort day;
            public ushort month;
            public ushort year;
        }
        /// <summary>
        /// Product identity unpacked bit by bit from a DEVICEID reply by ExtractProductID.
        /// </summary>
        struct SE_ProductID
        {
            public bool DataValid;
            public uint ProjectNo;
            public uint ProductNo;
            public uint HWversionNo;
            public uint ProductionCode;
            public uint SerialNo;
            public uint ManufacturerId;
            public uint Future;
            public uint Checksum;
        }
        /// <summary>
        /// Fields read from the firmware file's info block by GetInfofromFirmwareFile and compared
        /// with the hardware's ProductID and OEM id.
        /// </summary>
        struct SE_FileInfo
        {
            public bool DataValid;
            public ushort Checksum;
            public uint SWVersion;
            public SE_Date Date;
            public uint ProjectNo;
            public uint ProductNo;
            public string ProductName;
            public uint OEMid;
            public uint HWVersionMin;
            public uint HWVersionMax;
            public string ProcessorPartNo;
            public string CompilerInfo;
        };
        /// <summary>
        /// OEM id read from the hardware by usb_ReadOEMID; DataValid gates the SEQ_READ_OEMID_ID
        /// state.
        /// </summary>
        struct SE_OEMID
        {
            public bool DataValid;
            public byte Index;
            public ushort OEMid;
            public ushort Checksum;
        }

        SE_ProductID ProductID = new SE_ProductID();
        SE_FileInfo FileInfo = new SE_FileInfo();
        SE_OEMID Hardware_OEMID = new SE_OEMID();


        /// <summary>
        /// Sets the HID vendor and product ids to match, looks for the device once, scans the
        /// command line for the OEM-write password and prepares a fresh sequence.
        /// </summary>
        public fMain()
        {
            InitializeComponent();
            //Initialize USB
            try
            {
                usb.ProductId = 0xFF03;
                usb.VendorId = 0x15A2;
                // Lets an already attached device be picked up at start rather than only on a
                // later arrival event.
                usb.CheckDevicePresent();
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.ToString());
            }

            /*
             * Check for coomand line input
             */
            string[] commands = Environment.GetCommandLineArgs();
            for (int i = 0; i < commands.Length; i++)
            {
                uint pass = 0;
                if (commands[i] == "-PASSWORD") // Password to write OEMID to FLASH
                {
                    // Pre-incrementing i consumes the value after -PASSWORD, so it is never itself
                    // treated as a flag; the loop stops at the first accepted password.
                    if (++i < commands.Length)
                        if (UInt32.TryParse(commands[i], out pass))
                            if (pass == OEMID_PASSWORD)
                            {
                                OEMID_Write_Active = true;
                                break;
                            }
                }
            }


            LoadCustomerLogo();
            OEM_InitFlashSequence();
        }

        /// <summary>
        /// Builds the window title from the assembly's major, minor and build numbers, e.g. 2.3.7
        /// gives " v2.3.7", replacing the designer's title, and loads the logo from an embedded
        /// resource stream.
        /// </summary>
        private void LoadCustomerLogo()
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            Stream bitmapImage;
            string version = " v" + assembly.GetName().Version.Major.ToString() + "."
                                  + assembly.GetName().Version.Minor.ToString() + "."
                                  + assembly.GetName().Version.Build.ToString();
            bitmapImage = assembly.GetManifestResourceStream("SEOEMApp.Bitmap.Dalvalix_logo.gif");
            this.Text = "Dalvalix Firmware Updater" + version;
            pLogo.Image = Image.FromStream(bitmapImage);
        }

        /// <summary>
        /// Runs on the UI thread, re-posting itself through Invoke when raised elsewhere; it puts
        /// the device into service mode, then reads its ID and bootloader version.
        /// </summary>
        private void usb_OnDeviceArrived(object sender, EventArgs e)
        {
            if (this.InvokeRequired)
                this.Invoke(new EventHandler(usb_OnDeviceArrived), new object[] { sender, e });
            else
            {
                toolSSStatus.Text = "Status: USB Connected";
                toolSSStatus.ForeColor = Color.Green;
                usb.CheckDevicePresent();               
                usb_Txdata(USB_COMMAND_SERVICE_MODE, null);
                usb_Txdata(USB_COMMAND_DEVICEID, null);
                // ProductID is already updated here because usb_Txdata waits for the DEVICEID
                // reply; ProductionCode 12 and SerialNo 345 show as "SN:0012-0345".
                label4.Text = "SN:" + ProductID.ProductionCode.ToString("D4") + "-" + ProductID.SerialNo.ToString("D4");
                label4.Visible = true;
                usb_Txdata(USB_COMMAND_READ_BOOT_VERSION, null);
            }
        }


        /// <summary>
        /// Flags the removal for the SEQ_WAIT_START_APP state and hides the bootloader and serial
        /// number labels, which belong to the device just removed.
        /// </summary>
        private void usb_OnDeviceRemoved(object sender, EventArgs e)
        {
            if (this.InvokeRequired)
                this.Invoke(new EventHandler(usb_OnDeviceRemoved), new object[] { sender, e });
            else
            {
                toolSSStatus.Text = "Status: USB Not Connected";
                toolSSStatus.ForeColor = Color.Red;
                label3.Visible = false; // Remove text for successfully flashed message
                label4.Visible = false;
                UsbDeviceRemoved = true;
            }
        }

        /// <summary>
        /// Marshals to the UI thread like the other handlers and only refreshes the status text.
        /// </summary>
        private void usb_OnSpecifiedDeviceArrived(object sender, EventArgs e)
        {
            if (this.InvokeRequired)
                this.Invoke(new EventHandler(usb_OnSpecifiedDeviceArrived), new object[] { sender, e });
            else
            {
                toolSSStatus.Text = "Status: USB Connected";
                toolSSStatus.ForeColor = Color.Green;
                label3.Visible = false; // Remove text for successfully flashed message
            }
        }

        /// <summary>
        /// The HID component needs the window handle to receive device arrival and removal notices.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            usb.RegisterHandle(Handle);
        }

        /// <summary>
        /// Every window message is offered to the HID component before normal handling, which is
        /// how arrival and removal events are raised.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            usb.ParseMessages(ref m);
            base.WndProc(ref m);
        }

        private void usb_OnSpecifiedDeviceRemoved(object sender, EventArgs e)
        {
            if (this.InvokeRequired)
                this.Invoke(new EventHandler(usb_OnSpecifiedDeviceRemoved), new object[] { sender, e });
            else
            {
                toolSSStatus.Text = "Status: USB Not Connected";
                toolSSStatus.ForeColor = Color.Red;
                UsbDeviceRemoved = true;
            }
        }       

        /// <summary>
        /// Replies must reach usb_Rxdata on the UI thread, because usb_WaitForResponse polls
        /// USB_Command_Received there while pumping messages.
        /// </summary>
        private void usb_OnDataRecieved(object sender, DataRecievedEventArgs args)
        {
            if (this.InvokeRequired)
            {
                try
                {
                    this.Invoke(new DataRecievedEventHandler(usb_OnDataRecieved), new object[] { sender, args });
                }
                catch (Exception)
                {
                    // Suppress exception to get sw updater shutdown whithout error messages
                    // after password is locked.
                }
                return;
            }
            usb_Rxdata(args.data);
        }

        private void usb_OnDataSend(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// CRC-16 with polynomial 0x1021, initial value 0, processed MSB first with no final XOR,
        /// over all but the last size bytes; e.g. size 2 on a 65-byte report covers bytes 0 to 62.
        /// </summary>
        private ushort crc16_calc(int size, params byte[] bytes)
        {
          ushort polinom = 0x1021;
          ushort wCRCWord=0;

          // Array.Resize gives the local parameter a shortened copy, so the caller's array keeps
          // its length and contents; a size larger than the array throws.
          Array.Resize(ref bytes, bytes.Length - size);

          foreach (var b in bytes)
          {
            // Each byte is XORed into the high byte of the register before eight shift steps.
            wCRCWord = (ushort)(wCRCWord ^ (ushort)(b << 8) & 0xFF00);
            for (uint bit_block = 8; bit_block > 0; --bit_block)
            {
              if ((wCRCWord & 0x8000) > 0) wCRCWord = (ushort)((wCRCWord << 1) ^ polinom);
              else wCRCWord <<= 1;
            }
          }
          return wCRCWord;
        }        

        /// <summary>
        /// Any reply other than NACK counts as success; usb_Txdata returns 0 only when there is no
        /// device or all retries failed.
        /// </summary>
        bool EraseAppFirmware()
        {
		    if (usb_Txdata(USB_COMMAND_ERASE, null)==0)
				return false;
            return true;
       }
		
		/// <summary>
		/// Sends the image sector by sector: several FILL_BLOCK packets load 1024 bytes into the
		/// device, then one PROGRAM_BLOCK writes them at the sector's address; i is the position in
		/// FlashBuffer and flashBufferIndex the offset inside the sector.
		/// </summary>
		bool FlashApplication()
		{
			uint flashBufferIndex;
            bool rtn = true;
			byte[] Data=new byte[USB_BUFFER_LENGTH];
            // The progress bar counts image bytes sent, replacing the designer's maximum of 1000.
            pFlashProgress.Maximum=FlashBuffer.Length;
            pFlashProgress.Value=0;
            Application.DoEvents();

            try{
                for (uint i=0; i<FlashBuffer.Length;)
                {
                    for (flashBufferIndex = 0x0000; flashBufferIndex < FLASH_SECTORSIZE;)
                    {
                        // Bytes 3 to 6 carry the sector offset of this packet's first data byte.
                        Array.Copy(BitConverter.GetBytes(flashBufferIndex), 0, Data, 3, 4);
                        int ix;
                        // Data goes in bytes 9 to 62, at most 54 per packet, which keeps clear of
                        // the CRC bytes 63 and 64; 1024 bytes take 18 full packets plus one of 52.
                        for (ix=9; ix <(54+9)  && i < FlashBuffer.Length && flashBufferIndex < FLASH_SECTORSIZE; ix++, flashBufferIndex++, i++)
                            Data[ix] = FlashBuffer[i];

                        // Bytes 7 and 8 carry the packet's data count, e.g. 54, or 52 for the last
                        // packet of a sector.
                        Array.Copy(BitConverter.GetBytes((uint)ix-9), 0, Data, 7, 2);

						if (usb_Txdata(USB_COMMAND_FILL_BLOCK, Data)==0){ //Comunication error - fill buffer
                            return false;
                        }

                        // For older bootloaders each packet goes out twice more, three sends in
                        // all.
                        if (Bootloader_Ver < 0x02000100L){ // Old bootloader (v0.2.X) - Send command number of twice.
						
                            for(uint k = 2; k != 0; k--)
                            {
                                if (usb_Txdata(USB_COMMAND_FILL_BLOCK, Data)==0){ //Comunication error - fill buffer
                                    return false;
                                }
                            }
						}
                        pFlashProgress.Value=(int)i;
                        // Keeps the window painting and the progress bar moving during the long
                        // loop.
                        Application.DoEvents();
                    }
                    // i has already moved past the sector, so i minus 1024 is its start; after the
                    // first sector i is 1024 and the address is 0x2000.
                    Array.Copy(BitConverter.GetBytes(FLASH_START_ADR+(i-FLASH_SECTORSIZE)), 0, Data, 3, 4);
                    // The byte count is flashBufferIndex, always 1024 here because the buffer
                    // holds whole sectors.
                    Array.Copy(BitConverter.GetBytes(flashBufferIndex), 0, Data, 7, 2);
                    if (usb_Txdata(USB_COMMAND_PROGRAM_BLOCK, Data)==0){ //Comunication error - program block
                        return false;
                    }

                    // Older bootloaders receive PROGRAM_BLOCK three times, like the fill packets.
                    if (Bootloader_Ver < 0x02000100L){ // Bootloader v0.2.0
                        for(uint k = 2; k != 0; k--)
                        {
                                if (usb_Txdata(USB_COMMAND_PROGRAM_BLOCK, Data)==0){ //Comunication error - program block
                                    return false;
                                }
                        }
                    }
                }
            }
            catch(Exception){
                // Any exception, such as from progress bar updates or the USB send, ends flashing
                // with failure.
                rtn=false;
            }
            return rtn;
		}

        /// <summary>
        /// Tells the bootloader to start the application; the result is not checked.
        /// </summary>
        void StartApplication()
        {
            usb_Txdata(USB_COMMAND_ENTER_APP, null);
        }

 
        /// <summary>
        /// Reads up to lenght bytes as one-byte characters and stops early at the first zero byte.
        /// </summary>
        private string ByteArrayToString(byte[] data, int offset, int lenght)
        {
            string str=string.Empty;
            for (int len = 0; len < lenght && data[offset + len] != 0; len++)
                str += ((char)data[offset + len]).ToString();
            return str;

        }
        /// <summary>
        /// Resets FileInfo with an empty OEM id, so a file without an info block passes the OEM
        /// check, then concatenates the data of records in the info address range, in file order,
        /// and reads fields at fixed offsets.
        /// </summary>
        private bool GetInfofromFirmwareFile()
        {
            bool    rtn = true;
            SRecordStructure recInfo;
            byte[] infoData=new byte[0];
            int dataLength = 0;

            FileInfo = new SE_FileInfo();
            FileInfo.OEMid = OEMID_EMPTY;
            if (s19_data_strings != null)
            {
                try
                {
                    foreach (string Line in s19_data_strings)
                    {
                        // Lines of four characters or fewer, such as the empty string after a
                        // trailing CRLF, are skipped.
                        if (Line.Length > 4){
                            recInfo = ((new SRecord()).Read(Line));
                            if (recInfo.address >= INFOADDRESS && recInfo.address < FLASH_ENDFLASH)
                            {
                                Array.Resize(ref infoData, infoData.Length + recInfo.dataLen);
                                Array.Copy(recInfo.data, 0, infoData, dataLength, recInfo.dataLen);
                                dataLength += recInfo.dataLen;
                            }
                        }
                    }
                    
                    // With no info records every field stays zero and the method still returns
                    // true; a short block makes a read throw and is reported below.
                    if (dataLength>0){
                        FileInfo.Checksum = BitConverter.ToUInt16(infoData, INFO_CRC_ADR);
                        FileInfo.SWVersion = BitConverter.ToUInt32(infoData, INFO_SW_VERSION_ADR);
                        FileInfo.Date.year = BitConverter.ToUInt16(infoData, INFO_DATE_ADR);
                        FileInfo.Date.month = BitConverter.ToUInt16(infoData, INFO_DATE_ADR + 2);
                        FileInfo.Date.day = BitConverter.ToUInt16(infoData, INFO_DATE_ADR + 4);
                        FileInfo.ProductName = ByteArrayToString(infoData, INFO_PRODUCTNAME_ADR, 32);
                        FileInfo.ProjectNo = BitConverter.ToUInt32(infoData, INFO_PROJECT_ADR);
                        FileInfo.ProductNo = BitConverter.ToUInt32(infoData, INFO_PRODUCT_ADR);
                        FileInfo.OEMid = BitConverter.ToUInt32(infoData, INFO_OEMID_ADR);
                        FileInfo.HWVersionMin = BitConverter.ToUInt16(infoData, INFO_HW_MIN_NO_ADR);
                        FileInfo.HWVersionMax = BitConverter.ToUInt16(infoData, INFO_HW_MAX_NO_ADR);
                        FileInfo.ProcessorPartNo = ByteArrayToString(infoData, INFO_PROCESSORINFO_ADR, 32);
                        FileInfo.CompilerInfo = ByteArrayToString(infoData, INFO_COMPILERINFO_ADR, INFO_PROCESSORINFO_ADR);
                    }
                }
                catch (Exception exception)
                {
                    Application.UseWaitCursor = false;
                    toolSSStatus.Text = "Status: Error";
                    MessageBox.Show("Error reading information from firmware file \r\n\n" + exception.ToString(), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    rtn=false;
                }
            }
            else
                rtn=false;
            return rtn;
        }

        /// <summary>
        /// Checks in turn the project number, the product number and that the hardware version lies
        /// in the inclusive Min to Max range; e.g. Min 3 and Max 5 accept version 4 but not 6. A
        /// failure shows the first mismatch and returns false.
        /// </summary>
        private bool ValidateInfo(){
            string str=string.Empty;
            bool status = false;
            if (FileInfo.ProjectNo == ProductID.ProjectNo){                
                if (ValidateProductNumber(FileInfo, ProductID)){
                    if (FileInfo.HWVersionMin <= ProductID.HWversionNo && FileInfo.HWVersionMax >= ProductID.HWversionNo)
                        status = true;
                    else
                    {
                        str="Wrong hardware version!\r\n\n";
                        str+="Current : " + ProductID.HWversionNo.ToString() + "\r\n";
                        str+="Min     : " + FileInfo.HWVersionMin.ToString() + "\r\n";
                        str+="Max     : " + FileInfo.HWVersionMax.ToString() ;
                    }
                }
                else{
                    str="Wrong product!\r\n\n";
                    str+="Current : " + ProductID.ProductNo.ToString() + "\r\n";
                    str+="Must be : " + FileInfo.ProductNo.ToString();
                }
            }
            else{
                    str="Wrong project!\r\n\n";
                    str+="Current : " + ProductID.ProjectNo.ToString() + "\r\n";
                    str+="Must be : " + FileInfo.ProjectNo.ToString();
            }
            if (!status){
                Application.UseWaitCursor = false;
                toolSSStatus.Text = "Status: Error";
                MessageBox.Show(str, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return status;
        }

        /// <summary>
        /// Both product numbers go through NumberFilter with the same value, 200, before being
        /// compared.
        /// </summary>
        private bool ValidateProductNumber(SE_FileInfo FileInfo, SE_ProductID ProductID)
        {
            return NumberFilter(FileInfo.ProductNo, 200) == NumberFilter(ProductID.ProductNo, 200);
        }
        private uint NumberFilter(uint InputNumber, uint Filter) 
        {
            uint test = InputNumber - Filter;
            if (test >= 0)
                return InputNumber - Filter;

            else return InputNumber;
            
            
        }
        /// <summary>
        /// Passes when the firmware's OEM id equals the hardware's, or when the firmware carries
        /// the empty id 0xffff.
        /// </summary>
        private bool ValidateOEMID()
        {
            return ((FileInfo.OEMid == Hardware_OEMID.OEMid) || (FileInfo.OEMid == OEMID_EMPTY));
        }

        /// <summary>
        /// The 24 hex digits hold 96 bits, taken from the least significant end: 16 checksum, 1
        /// Future, 10 manufacturer, 14 serial, 14 production code, 14 hardware version, 10 product
        /// and 17 project bits.
        /// </summary>
        private void ExtractProductID(string data){
            BigInteger number=BigInteger.Parse(data, NumberStyles.HexNumber);
          
            //Checksum
            ProductID.Checksum=(ushort)(number & 0xFFFFL);
            number=number >> 16;
            // The checksum is compared with a CRC of the remaining bits' little-endian BigInteger
            // bytes minus the last four; only a match sets DataValid, which lets the sequence move
            // on, but the fields are filled either way.
            if (ProductID.Checksum == crc16_calc(4, number.ToByteArray()))
                ProductID.DataValid = true;

            //Future
            ProductID.Future = (uint)(number & 0x01);
            number = number >> 1;

            //ManufacturerId
            ProductID.ManufacturerId = (uint)(number & 0x3ff);
            number = number>>10;
            
            //Production
            ProductID.SerialNo = (uint)(number & 0x3FFF);
            number = number >> 14;
            ProductID.ProductionCode = (uint)(number & 0x3FFF);
            number = number >> 14;            

            ProductID.HWversionNo=(uint)(number & 0x3FFF);
            number=number>>14;
            ProductID.ProductNo = (uint)(number & 0x03FF);
            number = number >> 10;
            ProductID.ProjectNo = (uint)(number & 0x01FFFF);

}

        /// <summary>
        /// Picking a file only reads its lines; parsing and image building wait for the Flash
        /// click, which depends on the bootloader version.
        /// </summary>
        public void bBrowseApplicationFile_Click(object sender, EventArgs e)
        {
            lStatus.Visible = false; // Remove text for successfully flashed message
			OpenFileDialog openFileDialog1 = new OpenFileDialog();
			if (Directory.Exists(LastFirmwareDir))
				openFileDialog1.InitialDirectory = LastFirmwareDir;
			else
				openFileDialog1.InitialDirectory = Directory.GetCurrentDirectory();
			openFileDialog1.Filter = "srec file (*.srec)|*.srec";
            openFileDialog1.FilterIndex = 1;
            openFileDialog1.RestoreDirectory = true;
            // Firmware_Loaded is cleared before reading, so a failed load also blocks a file
            // loaded earlier.
            if (openFileDialog1.ShowDialog() == DialogResult.OK){
                Firmware_Loaded = false;
				LastFirmwareDir = Path.GetDirectoryName(openFileDialog1.FileName);
                if (Extracts19file(openFileDialog1.FileName))
                {
                    toolSSStatus.Text = "Status: Firmware loaded";
                    Firmware_Loaded = true;
                }
                if (!Firmware_Loaded)
                {
                    toolSSStatus.Text = "Status: Error";
                    MessageBox.Show("Error loading firmware file \r\n\n", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            
		}


		/// <summary>
		/// Returns true whenever the file exists; lines are split only on CRLF pairs.
		/// </summary>
		private bool Extracts19file(string filename)
        {
				if (File.Exists(filename))
                {
					s19_data_strings = System.Text.RegularExpressions.Regex.Split(File.ReadAllText(filename), "\r\n");
                    return true;
				}
                else
                {
					s19_data_strings = null;
                    return false;
                }
		}

        /// <summary>
        /// Builds the image from S-record data types 1 to 3 inside the flash range, e.g. a record
        /// at 0x2010 lands at FlashBuffer[0x10]; a record running past the end throws and is
        /// returned as error text.
        /// </summary>
        private bool LoadApplicationFirmware(ref string error)
        {
		    try
            {
			    for (int i = 0; i < FlashBuffer.Length; i++)
                    FlashBuffer[i] = 0xFF;
				// Placer data i FlashBufferen
                foreach (string Line in s19_data_strings)
				{
                    if (Line.Length > 4)
					{
						SRecordStructure rec = ((new SRecord()).Read(Line));
						if ((rec.address >= FLASH_START_ADR && rec.type > 0 && rec.type < 4) && rec.address < FLASH_ENDFLASH)
                            Array.Copy(rec.data, 0x00, FlashBuffer, rec.address - FLASH_START_ADR, rec.dataLen);
                        else
                            rec.address = 0;
					}
				}
                // The CRC skips the last SIZE_FIRMWARE_CRC bytes and its 2 bytes go at the start
                // of that tail; with a tail of 4 the CRC sits at 253948 and 253949 and the last
                // two bytes keep their file values.
                byte[] crcBuf = BitConverter.GetBytes(crc16_calc(SIZE_FIRMWARE_CRC, FlashBuffer));
                Array.Copy(crcBuf, 0, FlashBuffer, FlashBuffer.Length - SIZE_FIRMWARE_CRC, CRCSIZE);
            }
            catch(Exception e)
            {
                error = e.ToString();
                return false;
            }
		 return true;
		}


        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.Close();
        }


        /// <summary>
        /// Payload: byte 3 holds index 0, bytes 4 and 5 hold OEMID_CURRENT little-endian and bytes
        /// 6 and 7 hold the CRC of those two bytes; any reply other than NACK counts as success.
        /// </summary>
        private bool usb_WriteOEMID()
        {
            ushort crc;
            byte[] Data = new byte[USB_BUFFER_LENGTH];
            Data[3] = OEMID_HARDCODED_INDEX;
            crc = crc16_calc(0, BitConverter.GetBytes(OEMID_CURRENT));
            Array.Copy(BitConverter.GetBytes(OEMID_CURRENT), 0, Data, 4, OEMID_SIZE / 2);
            Array.Copy(BitConverter.GetBytes(crc), 0, Data, 6, OEMID_SIZE / 2);
            return (usb_Txdata(USB_COMMAND_WRITEOEMID, Data)>0);            
        }

        /// <summary>
        /// Reads index, id and checksum from a READOEMID reply, then recomputes the CRC of the two
        /// id bytes; the empty id is accepted as valid without a checksum match.
        /// </summary>
        private void usb_ReadOEMID(byte[] data)
        {
            Hardware_OEMID.Index = data[3];
            Hardware_OEMID.OEMid = BitConverter.ToUInt16(data, 4);
            Hardware_OEMID.Checksum = BitConverter.ToUInt16(data, 6);
            // This copy shifts the id bytes to the front of the received buffer itself, and the
            // resize then trims only the local reference to those two bytes.
            Array.Copy(data, 4, data, 0, OEMID_SIZE / 2);
            Array.Resize(ref data, (int)(OEMID_SIZE / 2));
            ushort crc = crc16_calc(0, data);
            if (Hardware_OEMID.Checksum == crc || Hardware_OEMID.OEMid == OEMID_EMPTY)
                Hardware_OEMID.DataValid = true;         
        }

        /// <summary>
        /// Reads a 4-byte little-endian version from byte 3; the display shows bytes 6, 5 and 4 in
        /// decimal as major.minor.patch, e.g. bytes 00 03 00 02 give 0x02000300 and "BL: 2.0.3".
        /// </summary>
        private void usb_ReadBootloaderVersion(byte[] data)
        {
            Bootloader_Ver = BitConverter.ToUInt32(data, 3);
            
            if (Bootloader_Ver == 0x00000201)
                label3.Text = "BL: 2.0.1";
            else
            {
                // BitConverter.ToString writes two hex digits per byte separated by hyphens, so
                // offsets 3, 6 and 9 pick data[4], data[5] and data[6].
                string vs = BitConverter.ToString(data, 3); //1.0.0
                int minor1 = int.Parse(vs.Substring(3, 2), NumberStyles.HexNumber);
                int minor2 = int.Parse(vs.Substring(6, 2), NumberStyles.HexNumber);
                int major = int.Parse(vs.Substring(9, 2), NumberStyles.HexNumber);
                label3.Text = "BL: " + major.ToString() + "." + minor2.ToString() + "." + minor1.ToString();
            }
            label3.Visible = true;
        }

        /// <summary>
        /// Records every reply's command byte for usb_WaitForResponse and unpacks payloads that
        /// need it; ACK, NACK and unknown commands only set that byte.
        /// </summary>
        private void usb_Rxdata(byte[] data)
        {
            string str=string.Empty;
            USB_Command_Received = data[USB_PACK_COMMAND];
            switch (data[USB_PACK_COMMAND]){
                case USB_COMMAND_DEVICEID:
                    // Prepending each byte turns bytes 3 to 26 into one hex string with data[26]
                    // first; the last 24 characters are bytes 14 down to 3, which ExtractProductID
                    // reads as one number.
                    for (int i=0; i<24; i++)                        
                        str = data[i + 3].ToString("X2") + str;

                        if (str.Length == 48)
                        {
                            ExtractProductID(str.Substring(24, 24));
                        }
                        break;
                case USB_COMMAND_READOEMID:
                        usb_ReadOEMID(data);
                    break;
             case USB_COMMAND_READ_BOOT_VERSION:
                        usb_ReadBootloaderVersion(data);
                    break;
                case USB_COMMAND_ACK:
                    break;
                case USB_COMMAND_NACK:
                    break;
                default:
                    break;
            }         
        }

        /// <summary>
        /// Frames and sends one command and returns the reply's command byte, or 0 when there is no
        /// device or all USB_RETRY attempts got NACK or timed out; a passed-in array is changed in
        /// place.
        /// </summary>
        private byte usb_Txdata(byte cmd, byte[] data)
        {
            byte numberOfRetries = USB_RETRY;
            if (usb.SpecifiedDevice != null)
            {
                if (data == null) data = new byte[USB_BUFFER_LENGTH];
                data[USB_COMMAND_START] = USB_COMMAND_EMPTY; //dummy first byte
                data[1] = USB_COMMAND_ID;
                data[USB_PACK_COMMAND] = cmd;
                // Service mode, boot version and device ID requests always carry a CRC, since they
                // are sent before the bootloader version is known; other commands do only for
                // versions from 0x02000100.
                if (cmd == USB_COMMAND_SERVICE_MODE || cmd == USB_COMMAND_READ_BOOT_VERSION || cmd == USB_COMMAND_DEVICEID || Bootloader_Ver >= 0x02000100)
                {
                    byte[] crc = BitConverter.GetBytes(crc16_calc(CRCSIZE, data));
                    Array.Copy(crc, 0, data, USB_BUFFER_LENGTH - CRCSIZE, CRCSIZE);
                }
                // The post-decrement runs the loop three times, with counts 3, 2 and 1.
                while(numberOfRetries-- > 0){
                    USB_Command_Received = 0;
                    // The device can be removed during the message pumping of a previous attempt.
                    if (usb.SpecifiedDevice == null)
                        return 0; // no device
                    usb.SpecifiedDevice.SendData(data);
                    if (usb_WaitForResponse() != USB_COMMAND_NACK)
                        return USB_Command_Received;
                }
            }
            return 0; // no device or no response
        }

        /// <summary>
        /// Clears all validity flags so each of the device ID, OEM id and info checks must pass
        /// again, and restarts at the first state with a full retry count.
        /// </summary>
        private void OEM_InitFlashSequence()
        {
            pFlashProgress.Value = 0;
            FileInfo.DataValid=false;
            ProductID.DataValid=false;
            Hardware_OEMID.DataValid=false;
            SEQ_State = SEQ_READ_DEVICE_ID;
            SEQ_Retry = SEQ_RETRY;
        }


        /// <summary>
        /// The timer is stopped first so a long step, such as flashing while pumping messages,
        /// cannot re-enter; every early return leaves it stopped, which ends the sequence until
        /// Flash is clicked again.
        /// </summary>
        private void tSequenceTimer_Tick(object sender, EventArgs e)
        {
            string str=string.Empty;
            tSequenceTimer.Enabled = false;
            switch (SEQ_State)
            {
                case (SEQ_READ_DEVICE_ID):   // Initial state, read product information
                    if (ProductID.DataValid)
                    {
                        SEQ_State = SEQ_VALIDATE_INFO;
                        SEQ_Retry = SEQ_RETRY;
                    }
                    else
                    {
                        // The reply is handled during the send, so the next tick finds DataValid
                        // set if the ID checksum matched.
                        usb_Txdata(USB_COMMAND_DEVICEID, null);
                    }
                    break;
                case (SEQ_VALIDATE_INFO):
                        // A failed validation has already shown its message; returning leaves the
                        // timer off.
                        if ( ! ValidateInfo())
                            return;
                        SEQ_State = SEQ_READ_OEMID_ID;
                        SEQ_Retry = SEQ_RETRY;
                        break;
                case (SEQ_READ_OEMID_ID):
                    if (Hardware_OEMID.DataValid)
                    {
                        SEQ_State = SEQ_READ_VALIDATE_OEMID;
                        SEQ_Retry = SEQ_RETRY;
                    }
                    else
                        usb_Txdata(USB_COMMAND_READOEMID, null);
                    break;
                case (SEQ_READ_VALIDATE_OEMID):
                    // On a mismatch, the outcome depends on whether OEM writing is enabled and
                    // whether the hardware already has an id.
                    if (!ValidateOEMID())
                    {
                        Application.UseWaitCursor = false;
                        toolSSStatus.Text = String.Empty;
                        // A hardware id that is set always stops here; an empty one with writing
                        // disabled shows the same message and still goes on to flashing.
                        if (!OEMID_Write_Active || Hardware_OEMID.OEMid != OEMID_EMPTY)
                        {
                            toolSSStatus.Text = String.Empty;
                            if (Hardware_OEMID.OEMid != OEMID_EMPTY)
                            {
                                str = "Firmware do not match the hardware OEM id! Check the OEM id in the firmware";
                                MessageBox.Show(str, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                return;
                            }
                            else
                            {
                                str = "Firmware do not match the hardware OEM id! Check the OEM id in the firmware";
                                MessageBox.Show(str, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                SEQ_State = SEQ_FLASH_APP;
                                SEQ_Retry = SEQ_RETRY;
                            }
                        }
                        else
                        {
                            // Writing is offered only when the firmware expects OEMID_CURRENT, the
                            // value usb_WriteOEMID writes.
                            if (FileInfo.OEMid == OEMID_CURRENT)
                            {
                                DialogResult dialogResult = MessageBox.Show("Write OEMid to hardware?", "Question", MessageBoxButtons.YesNo, MessageBoxIcon.Error);

                                if (dialogResult == DialogResult.Yes)
                                {
                                    // After a successful write the sequence restarts, so the id is
                                    // read back and checked before flashing.
                                    if (usb_WriteOEMID())
                                        OEM_InitFlashSequence();
                                    else
                                    {
                                        toolSSStatus.Text = "Status: Error";
                                        MessageBox.Show("Error writing OEM id", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                        return;
                                    }
                                }
                                else
                                {
                                    SEQ_State = SEQ_FLASH_APP;
                                    SEQ_Retry = SEQ_RETRY;
                                }
                            }
                            else
                            {
                                MessageBox.Show("Firmware OEM id is incorrect! Check the OEM id in the firmware", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                return;
                            }
                        }
                    }
                    else
                    {
                        SEQ_State = SEQ_FLASH_APP;
                        SEQ_Retry = SEQ_RETRY;
                    }
                    break;
                case (SEQ_FLASH_APP):
                    if (! EraseAppFirmware())
                    {
                            Application.UseWaitCursor = false;
                            toolSSStatus.Text = "Status: Error";
                            MessageBox.Show("Error erasing device!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return;
                    }
                    if (! FlashApplication())
                    {
                        Application.UseWaitCursor = false;
                        toolSSStatus.Text = "Status: Error";
                        MessageBox.Show("Error flasing firmware!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                    Application.UseWaitCursor = false;
                    lStatus.Text = "Starting application...";
                    lStatus.Visible = true;
                    toolSSStatus.Text = "Status: Done";
                    StartApplication();
                    // The application start makes the device leave the bootloader; the next state
                    // waits for the removal event.
                    SEQ_State = SEQ_WAIT_START_APP;
                    SEQ_Retry = SEQ_RETRY;
                    break;
                case (SEQ_WAIT_START_APP):
                        // The device has to go away within the remaining ticks of this state,
                        // about two ticks, or the start error below is shown.
                        if (UsbDeviceRemoved)
                        {
                            lStatus.Text = "Succes flash, Remove USB";
                            UsbDeviceRemoved = false;
                            return;
                        }
                        break;
                default:
                    break;
            }
            // A state entered during this tick starts from SEQ_RETRY and is decremented here too,
            // so it gets two more ticks, while the first state from OEM_InitFlashSequence gets
            // three.
            SEQ_Retry--;
            if (SEQ_Retry == 0)
            {
                Application.UseWaitCursor = false;
                toolSSStatus.Text = "Status: Error";
                switch (SEQ_State)
                {
                    case (SEQ_READ_DEVICE_ID):
                        MessageBox.Show("Error reading Product ID from hardware device!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        break;
                    case (SEQ_READ_OEMID_ID):
                        MessageBox.Show("Error reading OEM-id from hardware device!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        break;
                    case (SEQ_WAIT_START_APP):
                        MessageBox.Show("Error starting application after flashing.\n Reconnect USB and try flashing again... !", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        break;
                    default:
                        MessageBox.Show("Timeout reading information from hardware device!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        break;
                }
            }
            else
                tSequenceTimer.Enabled = true;
        }

        /// <summary>
        /// Starts the 2000 ms timeout and pumps messages so the reply's Invoke and the timeout Tick
        /// can run on this thread; other queued UI events, clicks included, can run too. No reply
        /// becomes NACK.
        /// </summary>
        byte usb_WaitForResponse()
        {
            tUSBTimeout.Enabled = true;
            while (USB_Command_Received == 0 && tUSBTimeout.Enabled)
                Application.DoEvents();
            if (USB_Command_Received == 0)
            {
                USB_Command_Received = USB_COMMAND_NACK;
            }
            tUSBTimeout.Enabled = false;
			return USB_Command_Received;
        }

        /// <summary>
        /// Disabling the timer on its first tick is the timeout signal the wait loop watches.
        /// </summary>
        private void tUSBTimeout_Tick(object sender, EventArgs e)
        {
            tUSBTimeout.Enabled=false;
        }

        /// <summary>
        /// Sends ENTER_APP so a connected device leaves the bootloader when the window closes; with
        /// no device usb_Txdata returns straight away.
        /// </summary>
        private void fMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            Application.UseWaitCursor = true;
            StartApplication();
            Application.UseWaitCursor = false;
        }

        private void bFlashApplicationFile_Click(object sender, EventArgs e)
        {
            // The version is reset before asking again, so a device that does not answer is not
            // judged by an older reply.
            Bootloader_Ver = 0x00000002;
            string str=string.Empty;
            lStatus.Visible = false;
            Application.UseWaitCursor = true;
            toolSSStatus.Text = "Status: Flashing...";
            if (usb.SpecifiedDevice == null)
            {
                Application.UseWaitCursor = false;
                toolSSStatus.Text = "Status: Error";
                MessageBox.Show("Device not connected!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            OEM_InitFlashSequence();
            if (!Firmware_Loaded)
            {
                Application.UseWaitCursor = false;
                toolSSStatus.Text = "Status: Error";
                MessageBox.Show("Firmware file not loaded!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // Any answer other than a READ_BOOT_VERSION reply, silence included, is handled as a
            // version 1 bootloader: 4-byte CRC tail, repeated packets and no CRC on most commands.
            if (usb_Txdata(USB_COMMAND_READ_BOOT_VERSION, null) != USB_COMMAND_READ_BOOT_VERSION)
            {
                label3.Text = " BL: 1.0.0";
                label3.Visible = true;
                Bootloader_Ver = 0x00000001;
               
                SIZE_FIRMWARE_CRC = CRCSIZE_BOOTLOADER_V1;
                if (!LoadApplicationFirmware(ref str))
                {
                    Application.UseWaitCursor = false;
                    toolSSStatus.Text = "Status: Error";
                    MessageBox.Show("Error loading firmware\r\n\n" + str, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                // Starting at the OEM check with an empty firmware OEM id makes ValidateOEMID
                // pass, so this path goes straight to flashing.
                SEQ_State = SEQ_READ_VALIDATE_OEMID;      // Skip ReadDeviceId and ValidateInfo for old bootloader version
                SEQ_Retry = SEQ_RETRY;
                FileInfo.OEMid = OEMID_EMPTY;   // Skip ReadAndValidateOemId for old bootloader version
            }
            else // New bootloader version
            {
                // When the reply came, usb_Rxdata has already stored it in Bootloader_Ver during
                // the send above.
                if (Bootloader_Ver == 0x0000201)
                {
                    SIZE_FIRMWARE_CRC = CRCSIZE_BOOTLOADER_V02x01;
                }
                else
                {
                    SIZE_FIRMWARE_CRC = CRCSIZE_BOOTLOADER_v02000300;
                }

                if (!LoadApplicationFirmware(ref str))
                {
                    Application.UseWaitCursor = false;
                    toolSSStatus.Text = "Status: Error";
                    MessageBox.Show("Error loading firmware\r\n\n" + str, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                // On failure GetInfofromFirmwareFile has shown its own error, so the sequence is
                // not started.
                if (!GetInfofromFirmwareFile())
                    return;
            }
            tSequenceTimer.Enabled = true;
        }

        private void label3_Click(object sender, EventArgs e)
        {

        }

        private void fMain_Load(object sender, EventArgs e)
        {

        }
    }
}
