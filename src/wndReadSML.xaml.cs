/*
 * Downloads a fixed 524288-byte memory image from a device over a serial port and turns it into
 * marker records. bRead_Click sets up and opens the port, and from then on the device drives the
 * exchange. com_DataReceived runs on the port's event thread, collects whole 256-byte blocks into
 * bBuffer and answers each batch with one ACK byte. When the buffer is full it closes the port and
 * calls SpracujData, which cuts the image into 64-byte records, decodes them with DajMarker and
 * publishes them to App.VmMarkerySML; it then queues ReadComplete on the UI thread. Every UI
 * update from the serial thread goes through Dispatcher.BeginInvoke with the private delegates,
 * and bCancel_Click can close the port and reset the buffer at any point.
 */
using MarkerDatabase.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;

namespace MarkerDatabase
{
    /// <summary>
    /// Interaction logic for wndReadSML.xaml
    /// </summary>
    public partial class wndReadSML : Window
    {
        /// <summary>
        /// Number of bytes already stored in bBuffer, which is also the offset where the next
        /// 256-byte block is copied. It only grows in steps of 256 because only whole blocks are
        /// read.
        /// </summary>
        int tmpDataLength = 0;
        /// <summary>
        /// Total image size: 2048 blocks of 256 bytes, or 8192 records of 64 bytes as SpracujData
        /// walks it. It is static so the bBuffer field initializer can use it.
        /// </summary>
        static int dataLength = 524288;

        /// <summary>
        /// Receives the raw image. It is reallocated at the start of every read and on cancel, so
        /// bytes from an earlier transfer never reach the parser.
        /// </summary>
        byte[] bBuffer = new byte[dataLength];
        string sBuffer = string.Empty;
        SerialPort com;//serial port objekt

        /// <summary>
        /// Copied into the trasa field of every marker that DajMarker decodes.
        /// </summary>
        public string tName;
        /// <summary>
        /// Written by SpracujData on the serial thread before ReadComplete is queued. It is true
        /// only when parsing and publishing both succeeded.
        /// </summary>
        public bool readOK;

        public wndReadSML()
        {
            InitializeComponent();
            RefreshComPorts();
        }

        /// <summary>
        /// Refills the combo box from SerialPort.GetPortNames and selects the first entry. It
        /// returns false when no port exists, so QueryRefreshPorts can offer the driver install.
        /// </summary>
        private bool RefreshComPorts()
        {
            cbComPorts.Items.Clear();
            string[] ports = SerialPort.GetPortNames();

            for (int ipor = 0; ipor < ports.Count(); ipor++) cbComPorts.Items.Add(ports[ipor]);

            if (cbComPorts.Items.Count > 0)
            {
                cbComPorts.SelectedIndex = 0;
                return true;
            }
            else
                return false;
        }

        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            // com stays null until the first read starts, so a cancel before that only resets the
            // UI. Closing a running port makes the event handler's next port access throw, and its
            // catch then does nothing because IsOpen is false.
            if (com != null)
            {
                com.DiscardInBuffer();
                com.DiscardOutBuffer();
                com.Close();
            }

            tmpDataLength = 0;
            bBuffer = new byte[dataLength];
            
            bRead.IsEnabled = true;
            bCancel.IsEnabled = false;
            cbComPorts.IsEnabled = true;
            progresbar1.Value = 0;
            lblStatus.Text = "Aborted by user...";
        }

        private void bRead_Click(object sender, RoutedEventArgs e)
        {
            // With an empty port list the click rescans instead and may offer the driver
            // installer.
            if (cbComPorts.Items.Count > 0)
            {
                try
                {
                    com = new SerialPort();
                    // SelectedValue is null when no list entry is selected, so the combo box's
                    // typed text is used as the port name.
                    if (cbComPorts.SelectedValue == null)
                        com.PortName = cbComPorts.Text;
                    else
                        com.PortName = cbComPorts.SelectedValue.ToString();

                    // 115200 baud, even parity, 8 data bits, one stop bit and RTS/CTS flow
                    // control; these settings must match the device's.
                    com.BaudRate = 115200;
                    com.Parity = Parity.Even;
                    com.DataBits = 8;
                    com.StopBits = StopBits.One;
                    com.Handshake = Handshake.RequestToSend;

                    // Reset before the handler is attached, so the first block lands at offset 0.
                    tmpDataLength = 0;
                    bBuffer = new byte[dataLength];

                    // A new SerialPort is created for every read, so the handler is attached only
                    // to this instance.
                    com.DataReceived += new SerialDataReceivedEventHandler(com_DataReceived);

                    // Progress is counted in bytes, matching the tmpDataLength values that
                    // showProgress receives.
                    progresbar1.Maximum = dataLength;
                    progresbar1.Value = 0;

                    com.ReadBufferSize = 256;

                    // Nothing is sent after opening. The device starts the transfer, and every
                    // later step happens in com_DataReceived.
                    com.Open();

                    // Drops any bytes left in the driver before the device's blocks arrive.
                    com.DiscardInBuffer();
                    com.DiscardOutBuffer();
                    Thread.Sleep(10);

                    bRead.IsEnabled = false;
                    bCancel.IsEnabled = true;
                    cbComPorts.IsEnabled = false;
                    lblStatus.Text = "Reading data ...";
                }
                catch (Exception ex)
                {
                    // Open failures, such as a busy or missing port, leave the buttons idle
                    // because the UI switch comes after Open.
                    MessageBox.Show(ex.Message);
                }
            }
            else
            {
                QueryRefreshPorts();
            }
        }

        /// <summary>
        /// Runs on a secondary thread and reads only whole 256-byte blocks. It sends one ACK (6)
        /// per call, or a NAK (21) if an exception occurs while the port is open.
        /// </summary>
        private void com_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            byte[] tmpByte = new byte[1];
            try
            {
                // Once 524288 bytes are stored, nothing more is kept, and extra data only produces
                // an overflow status.
                if (tmpDataLength < dataLength)
                {
                    while (com.BytesToRead < 256) Thread.Sleep(5);
                    // The wait just above holds this thread until a full block is buffered. Then
                    // every complete block present is consumed, and a partial block stays in the
                    // driver for a later event.
                    while (com.BytesToRead >= 256)
                    {
                        if (tmpDataLength < dataLength)
                        {
                            // Example: for the third block tmpDataLength is 512, so bytes 512 to
                            // 767 are filled and the offset becomes 768.
                            com.Read(bBuffer, tmpDataLength, 256);
                            tmpDataLength += 256;
                        }
                        else
                        {
                            this.Dispatcher.BeginInvoke(new SetTextDeleg(showStatus), "input data overflow");
                        }
                    }
                }
                else
                {
                    this.Dispatcher.BeginInvoke(new SetTextDeleg(showStatus), "input data overflow");
                }
            }
            catch (Exception)
            {
                // Cancel closed the port under the handler; there is nothing to answer.
                if (!com.IsOpen) return;
                com.DiscardInBuffer();
                com.DiscardOutBuffer();
                // NAK asks for a repeat. tmpDataLength is advanced only after a successful Read,
                // so the repeated data goes to the same offset.
                tmpByte[0] = 21;//NAK
                com.Write(tmpByte, 0, 1);
                this.Dispatcher.BeginInvoke(new SetTextDeleg(showStatus), "error in data transfer");
                return;
            }

            // Every batch is answered with an ACK, and the byte offset is sent to the progress
            // bar.
            if (tmpDataLength < dataLength)
            {
                tmpByte[0] = 6;//ACK
                com.Write(tmpByte, 0, 1);
                this.Dispatcher.BeginInvoke(new SetProgressDeleg(showProgress), tmpDataLength);
            }
            else
            {
                // Last block: it is acknowledged, then the port is closed before parsing so no
                // further events arrive.
                tmpByte[0] = 6;//ACK
                com.Write(tmpByte, 0, 1);
                com.Close();

                // Both status texts are queued in order, so the byte count is at once replaced by
                // the processing message.
                this.Dispatcher.BeginInvoke(new SetTextDeleg(showStatus), tmpDataLength.ToString());

                this.Dispatcher.BeginInvoke(new SetTextDeleg(showStatus), "Processing data ...");
                // Parsing runs here on the serial thread, before ReadComplete is queued, which
                // reports success only when it parsed.
                readOK = SpracujData();
                this.Dispatcher.BeginInvoke(new ReadComleteDeleg(ReadComplete));
            }
        }

        /// <summary>
        /// Runs on the UI thread through the dispatcher; the value is a byte count against
        /// progresbar1.Maximum.
        /// </summary>
        private void showProgress(int tmpProgress)
        {
            progresbar1.Value = tmpProgress;
        }

        private void showStatus(string Message)
        {
            lblStatus.Text = Message;
        }

        /// <summary>
        /// Queued only after readOK is set, so it sees the final result. On failure the window
        /// stays open for another attempt; on success it closes.
        /// </summary>
        private void ReadComplete()
        {
            bRead.IsEnabled = true;
            bCancel.IsEnabled = false;
            cbComPorts.IsEnabled = true;
            progresbar1.Value = 0;
            if (!readOK)
            {
                lblStatus.Text = "error in data processing";
                return;
            }
            lblStatus.Text = "Read data completed.";
            MessageBox.Show("Read data completed.");
            this.Close();
        }

        private delegate void ReadComleteDeleg();
        private delegate void SetProgressDeleg(int tmpProgress);
        private delegate void SetTextDeleg(string tmpMessage);

        /// <summary>
        /// Walks the image in 64-byte records: 524288 / 64 = 8192 records at offsets 0, 64, 128 and
        /// so on. A record is decoded only when its byte 7 is 0. The write window pads unused space
        /// with 255, so blank records are skipped. The result replaces App.VmMarkerySML.lMarkeryL
        /// as a new collection, and LastRead gets a timestamp text.
        /// </summary>
        private bool SpracujData()
        {
            MarkerLocal ma;
            List<MarkerLocal> lma = new List<MarkerLocal>();

            try
            {
                for (int i = 0; i < dataLength; i += 64)
                {
                    if (bBuffer[i + 7] == 0)
                    {
                        ma = DajMarker(i);
                        // DajMarker returns null on any decoding error, so a bad record is dropped
                        // without ending the parse.
                        if (ma != null)
                            lma.Add(ma);
                    }
                }

                App.VmMarkerySML.lMarkeryL = new System.Collections.ObjectModel.ObservableCollection<MarkerLocal>(lma);
                App.VmMarkerySML.LastRead = ">> last read: " + DateTime.Now.ToString() + " <<";

                return true;
            }
            catch (Exception ex)
            {
                // Returning false here makes ReadComplete show the processing error and keep the
                // window open.
                MessageBox.Show(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Decodes the 64-byte record at start: bytes 0-4 marker ID, 5-6 row number, 8-27 ASCII
        /// description, 48-52 latitude and 53-57 longitude.
        /// </summary>
        private MarkerLocal DajMarker(int start)
        {
            try
            {
                string tmpStr = "";
                string tmpStr2 = "";
                MarkerLocal ma = new MarkerLocal();

                ASCIIEncoding a = new ASCIIEncoding();
                ma.trasa = tName;
                // The ID is stored lowest byte first, so the bytes are reversed to read most
                // significant first: bytes 01 02 03 04 05 give "0504030201". Five 255 bytes mean
                // no ID and become ten spaces.
                byte[] ID = new byte[] { bBuffer[start + 4], bBuffer[start + 3], bBuffer[start + 2], bBuffer[start + 1], bBuffer[start] };
                tmpStr = BitConverter.ToString(ID).Replace("-", "");

                if (tmpStr.ToUpper() == "FFFFFFFFFF")
                    ma.markerid = "          ";
                else
                    ma.markerid = tmpStr;

                // The row number keeps the stored byte order: bytes 12 34 give "1234".
                byte[] tmpData = new byte[] { bBuffer[start + 5], bBuffer[start + 6] };
                tmpStr = BitConverter.ToString(tmpData).Replace("-", "");
                ma.rownumber = tmpStr;

                byte[] tmpDesc = new byte[20];
                // Only 20 bytes are read, and the text is cut at the first NUL, so a record with
                // no description gives an empty string.
                for (int i = 0; i < 20; i++) tmpDesc[i] = bBuffer[start + 8 + i];
                ma.markerdesc = a.GetString(tmpDesc);
                if (ma.markerdesc.IndexOf("\0") >= 0) ma.markerdesc = ma.markerdesc.Remove(ma.markerdesc.IndexOf("\0"));

                // Latitude: 255 in the sign byte means unset and gives '+' plus nine spaces,
                // keeping the 10-character width. Otherwise a sign byte of 16 or more means
                // negative, and bytes 49-52 follow as two hex digits each: sign 16 with bytes 48
                // 12 34 56 gives "-048123456".
                if (bBuffer[start + 48] == 255)
                {
                    tmpStr = "+         ";
                }
                else
                {
                    if (bBuffer[start + 48] >= 16)
                        tmpStr = "-0";
                    else
                        tmpStr = "+0";

                    tmpStr2 = string.Format("{0:X2}", bBuffer[start + 49]);
                    if (tmpStr2.Length < 2) tmpStr2 += "0";
                    tmpStr += tmpStr2;

                    tmpStr2 = string.Format("{0:X2}", bBuffer[start + 50]);
                    if (tmpStr2.Length < 2) tmpStr2 += "0";
                    tmpStr += tmpStr2;

                    tmpStr2 = string.Format("{0:X2}", bBuffer[start + 51]);
                    if (tmpStr2.Length < 2) tmpStr2 += "0";
                    tmpStr += tmpStr2;

                    tmpStr2 = string.Format("{0:X2}", bBuffer[start + 52]);
                    if (tmpStr2.Length < 2) tmpStr2 += "0";
                    tmpStr += tmpStr2;
                }

                ma.gpssirka = tmpStr;

                // Longitude keeps the same width, but its sign byte also carries a leading digit:
                // 16 is -0, 17 is -1, 0 is +0 and 1 is +1. Bytes 54-57 are then appended as hex.
                if (bBuffer[start + 53] == 255)
                {
                    tmpStr = "+         ";
                }
                else
                {
                    if (bBuffer[start + 53] == 16) tmpStr = "-0";
                    if (bBuffer[start + 53] == 17) tmpStr = "-1";
                    if (bBuffer[start + 53] == 0) tmpStr = "+0";
                    if (bBuffer[start + 53] == 1) tmpStr = "+1";

                    if (tmpStr2.Length < 2) tmpStr2 += "0";
                    tmpStr2 = string.Format("{0:X2}", bBuffer[start + 54]);
                    if (tmpStr2.Length < 2) tmpStr2 += "0";
                    tmpStr += tmpStr2;

                    tmpStr2 = string.Format("{0:X2}", bBuffer[start + 55]);
                    if (tmpStr2.Length < 2) tmpStr2 += "0";
                    tmpStr += tmpStr2;

                    tmpStr2 = string.Format("{0:X2}", bBuffer[start + 56]);
                    if (tmpStr2.Length < 2) tmpStr2 += "0";
                    tmpStr += tmpStr2;

                    tmpStr2 = string.Format("{0:X2}", bBuffer[start + 57]);
                    if (tmpStr2.Length < 2) tmpStr2 += "0";
                    tmpStr += tmpStr2;
                }

                ma.gpsdlzka = tmpStr;

                return ma;
            }
            catch (Exception)
            {
                // An index or encoding error turns the whole record into null, which SpracujData
                // skips.
                return null;
            }
        }

        private void bRefreshCom_Click(object sender, RoutedEventArgs e)
        {
            QueryRefreshPorts();
        }

        /// <summary>
        /// Rescans the ports. When none exist, it offers to start the driver installer from the
        /// application directory, and it swallows any exception from this.
        /// </summary>
        private void QueryRefreshPorts()
        {
            try
            {
                bool foundPort = RefreshComPorts();
                if (!foundPort)
                {
                    if (MessageBox.Show("Com port driver is not installed.\nDo you want to install driver now ?", "SML", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    {
                        string d = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CDM212364_Setup.exe");
                        if (File.Exists(d))
                            System.Diagnostics.Process.Start(d);
                        else
                            MessageBox.Show("Com port installation file not found.", "SML");
                    }
                }
            }
            catch (Exception)
            {

            }
        }

    }
}
