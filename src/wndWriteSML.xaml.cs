/*
 * Builds a 524288-byte image of marker records and uploads it to a device over a serial port in
 * 256-byte blocks. bWrite_Click first calls PripravData, which encodes each chosen marker from
 * App.VmMarkeryL.Itemlist into a 64-byte record with PripravMarker and pads the rest with 255;
 * only then does it open the port. The device paces the transfer: com_DataReceived, on the port's
 * event thread, answers each ACK by sending the next block and each NAK by repeating the current
 * one. After the last block is acknowledged, it closes the port and queues SendComplete on the UI
 * thread. The record layout matches the one the read window decodes.
 */
using MarkerDatabase.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;

namespace MarkerDatabase
{
    /// <summary>
    /// Interaction logic for wndWriteSML.xaml
    /// </summary>
    public partial class wndWriteSML : Window
    {
        private delegate void SetProgressDeleg(int tmpProgress);
        private delegate void SetTextDeleg(string tmpMessage);
        private delegate void SendComleteDeleg();

        /// <summary>
        /// Offset of the block now in flight; an ACK advances it by 256 before the next send.
        /// </summary>
        int tmpDataLength = 0;
        static int dataLength = 524288;

        /// <summary>
        /// Filled by PripravData before the port opens and only read during the transfer.
        /// </summary>
        byte[] bBuffer = new byte[dataLength];

        string sBuffer = string.Empty;
        SerialPort com;//serial port objekt

        public string tName;
        /// <summary>
        /// Set to true only in SendComplete; it stays false after a cancel or a transfer error.
        /// </summary>
        public bool writeOK;

        /// <summary>
        /// Error text set by PripravMarker's ID checks. If it is not empty after encoding,
        /// PripravData returns false and bWrite_Click shows it.
        /// </summary>
        private string chybaDat;


        public wndWriteSML()
        {
            InitializeComponent();
            RefreshComPorts();
        }

        /// <summary>
        /// Refills the port list and selects the first entry, returning false when there is no port
        /// so QueryRefreshPorts can offer the driver.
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
            // Closing the port makes the handler's next port access throw, and its catch stays
            // silent because IsOpen is false. bBuffer is left as is; the next write rebuilds it
            // through PripravData.
            if (com != null)
            {
                com.DiscardInBuffer();
                com.DiscardOutBuffer();
                com.Close();
            }

            tmpDataLength = 0;

            bWrite.IsEnabled = true;
            bCancel.IsEnabled = false;
            cbComPorts.IsEnabled = true;
            progresbar1.Value = 0;
            lblStatus.Text = "Aborted by user...";
        }

        private void bWrite_Click(object sender, RoutedEventArgs e)
        {
            if (cbComPorts.Items.Count > 0)
            {
                try
                {
                    // Encoding happens before the port opens, so a bad marker ID stops the write
                    // without touching the device.
                    if (!PripravData())
                    {
                        MessageBox.Show("data preparing error.\n" + chybaDat);
                        return;
                    }

                    com = new SerialPort();
                    // When no list entry is selected, the combo box's typed text is used as the
                    // port name.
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

                    com.DataReceived += new SerialDataReceivedEventHandler(com_DataReceived);

                    progresbar1.Maximum = dataLength;
                    progresbar1.Value = 0;

                    com.ReadBufferSize = 256;

                    // Nothing is written here. All sending happens in com_DataReceived in reply to
                    // the device, and a NAK while tmpDataLength is 0 sends the first block.
                    com.Open();

                    com.DiscardInBuffer();
                    com.DiscardOutBuffer();
                    Thread.Sleep(10);

                    bWrite.IsEnabled = false;
                    bCancel.IsEnabled = true;
                    cbComPorts.IsEnabled = false;
                    lblStatus.Text = "Sending data ...";
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
            else
            {
                QueryRefreshPorts();
            }
        }

        private void com_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            byte tmpByte = 0;
            try
            {
                while (com.BytesToRead < 1) Thread.Sleep(5);
                // Only the last byte received in this event counts; any earlier bytes are read and
                // dropped.
                while (com.BytesToRead > 0)
                {
                    tmpByte = (byte)com.ReadByte();
                }

                if(tmpByte == 6)//ACK
                {
                    // If the acknowledged block is the last one, at offset 524288 - 256 = 524032,
                    // the transfer is done. Otherwise the offset moves forward 256 and that block
                    // is sent, so an ACK at offset 0 sends bytes 256 to 511.
                    if (tmpDataLength == (dataLength - 256))
                    {
                        com.Close();
                        this.Dispatcher.BeginInvoke(new SendComleteDeleg(SendComplete));
                    }
                    else
                    {

                        tmpDataLength += 256;
                        com.DiscardInBuffer();
                        com.DiscardOutBuffer();
                        com.Write(bBuffer, tmpDataLength, 256);
                        this.Dispatcher.BeginInvoke(new SetProgressDeleg(showProgress), tmpDataLength);
                    }

                }
                else if (tmpByte == 21)//NAK
                {
                    // NAK repeats the same block without moving the offset. Any other final byte
                    // is ignored until the next event.
                    com.DiscardInBuffer();
                    com.DiscardOutBuffer();
                    com.Write(bBuffer, tmpDataLength, 256);
                    this.Dispatcher.BeginInvoke(new SetProgressDeleg(showProgress), tmpDataLength);
                }

            }
            catch (Exception)
            {
                // A closed port means Cancel stopped the transfer and already said so.
                if (com.IsOpen) this.Dispatcher.BeginInvoke(new SetTextDeleg(showStatus), "error in data transfer");
            }
        }

        private void showProgress(int tmpProgress)
        {
            progresbar1.Value = tmpProgress;
        }

        private void showStatus(string Message)
        {
            lblStatus.Text = Message;
        }

        /// <summary>
        /// Runs on the UI thread after the last ACK, sets writeOK and closes the window.
        /// </summary>
        private void SendComplete()
        {
            bWrite.IsEnabled = true;
            bCancel.IsEnabled = false;
            cbComPorts.IsEnabled = true;
            progresbar1.Value = 0;
            lblStatus.Text = "Send data completed.";
            writeOK = true;
            MessageBox.Show("Send data completed.");
            this.Close();
        }

        #region Spracuj Do Markerov


        /// <summary>
        /// Packs records back to back from offset 0 in list order: all markers when rbAll is
        /// checked, otherwise only those with msel set. A marker whose encoding throws gets the
        /// message in chybaSML and takes no slot, so later markers move up. Only errors that also
        /// set chybaDat, which are the marker ID checks, make the method return false.
        /// </summary>
        private bool PripravData()
        {
            try
            {
                chybaDat = "";
                bool tzvsetky = rbAll.IsChecked.Value;

                int i = 0;

                foreach(MarkerLocal ma in App.VmMarkeryL.Itemlist)
                {
                    if (ma.msel | tzvsetky)
                    {
                        try
                        {
                            // Cleared first, so a marker only shows an error from this run.
                            ma.chybaSML = "";

                            byte[] chunk = PripravMarker(ma);
                            // Each record takes 64 bytes. A marker beyond the 8192nd does not fit,
                            // so CopyTo throws and that marker is flagged through chybaSML.
                            chunk.CopyTo(bBuffer, i);
                            i += 64;
                        }
                        catch(Exception ex1)
                        {
                            ma.chybaSML = ex1.Message;
                        }
                    }
                }

                if (string.IsNullOrEmpty(chybaDat))
                {
                    // Everything after the last record is set to 255, so byte 7 of each unused
                    // record is 255 and the reader skips it. Example: 3 markers give i = 192 and
                    // 524096 bytes of padding.
                    int tmpI = dataLength - i;
                    byte[] tmpData = new byte[tmpI];
                    for (int j = 0; j < tmpI; j++) tmpData[j] = 255;
                    tmpData.CopyTo(bBuffer, i);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch(Exception ex)
            {
                chybaDat = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Encodes one marker into the 64-byte layout that DajMarker reads; bytes not set here stay
        /// 0.
        /// </summary>
        private byte[] PripravMarker(MarkerLocal ma)
        {
            byte[] tmpByte = new byte[64];
            string marker = ma.markerid;

            if (string.IsNullOrEmpty(ma.markerid))//marker not defined
            {
                // A missing ID is stored as five 255 bytes, which the reader turns back into
                // blanks.
                tmpByte[0] = 255;
                tmpByte[1] = 255;
                tmpByte[2] = 255;
                tmpByte[3] = 255;
                tmpByte[4] = 255;
            }
            else
            {
                marker = marker.Replace("-", "");

                if (marker.Length != 10)
                {
                    chybaDat = "incorrect marker ID " + marker;
                    throw new Exception(chybaDat);
                }

                // Together with the length check, this requires exactly 10 hex digits once the
                // dashes are removed, so "0A-1B-2C-3D-4E" passes.
                if (!Regex.IsMatch(marker, @"\A\b[0-9a-fA-F]+\b\Z"))
                {
                    chybaDat = "incorrect marker ID " + marker;
                    throw new Exception(chybaDat);
                }

                // Pairs are stored in reverse order: "0A1B2C3D4E" puts 0x4E in byte 0 and 0x0A in
                // byte 4.
                tmpByte[0] = Convert.ToByte(marker.Substring(8, 2), 16);
                tmpByte[1] = Convert.ToByte(marker.Substring(6, 2), 16);
                tmpByte[2] = Convert.ToByte(marker.Substring(4, 2), 16);
                tmpByte[3] = Convert.ToByte(marker.Substring(2, 2), 16);
                tmpByte[4] = Convert.ToByte(marker.Substring(0, 2), 16);
            }

            if (!string.IsNullOrEmpty(ma.rownumber))
            {
                // The row number needs at least four hex digits. Shorter or non-hex text throws,
                // and PripravData then skips the marker.
                tmpByte[5] = Convert.ToByte(ma.rownumber.Substring(0, 2), 16);
                tmpByte[6] = Convert.ToByte(ma.rownumber.Substring(2, 2), 16);
            }

            // Byte 7 set to 0 marks the record as used for the reader.
            tmpByte[7] = 0;

            if (!string.IsNullOrEmpty(ma.markerdesc))//description defined
            {
                // Trimmed, padded and cut to exactly 20 characters, so the ID text that follows
                // always starts at byte 28.
                string markrdesc = ma.markerdesc.Trim().PadRight(20, ' ');
                markrdesc = markrdesc.Substring(0, 20);

                if (!string.IsNullOrEmpty(ma.markerid))
                {
                    // The dashed ID, such as 0A-1B-2C-3D-4E, adds 14 characters and fills bytes
                    // 28-41; the reader takes only bytes 8-27.
                    if (marker.Length == 10)
                        markrdesc += marker.Substring(0, 2) + "-" + marker.Substring(2, 2) + "-" + marker.Substring(4, 2) + "-" + marker.Substring(6, 2) + "-" + marker.Substring(8, 2);
                }

                // Any non-ASCII character is encoded as '?'.
                byte[] byteDescr = Encoding.ASCII.GetBytes(markrdesc);
                byteDescr.CopyTo(tmpByte, 8);
            }

            // Latitude defaults to sign byte 0 and four 255 bytes when the text is missing or
            // shorter than 10 characters.
            tmpByte[48] = 0;
            tmpByte[49] = 255;
            tmpByte[50] = 255;
            tmpByte[51] = 255;
            tmpByte[52] = 255;

            if (!string.IsNullOrEmpty(ma.gpssirka))
            {
                if (ma.gpssirka.Length > 9)
                {
                    // The text layout matches DajMarker's output: the sign at index 0, then hex
                    // pairs at 2, 4, 6 and 8, where a pair of two spaces keeps 255. Only a leading
                    // '-' changes the sign byte, to 16.
                    if (ma.gpssirka.Substring(0, 1) == "-") tmpByte[48] = 16;//0b10000
                    if (ma.gpssirka.Substring(2, 2) != "  ") tmpByte[49] = Convert.ToByte(ma.gpssirka.Substring(2, 2), 16);
                    if (ma.gpssirka.Substring(4, 2) != "  ") tmpByte[50] = Convert.ToByte(ma.gpssirka.Substring(4, 2), 16);
                    if (ma.gpssirka.Substring(6, 2) != "  ") tmpByte[51] = Convert.ToByte(ma.gpssirka.Substring(6, 2), 16);
                    if (ma.gpssirka.Substring(8, 2) != "  ") tmpByte[52] = Convert.ToByte(ma.gpssirka.Substring(8, 2), 16);
                }
            }

            tmpByte[53] = 0;
            tmpByte[54] = 255;
            tmpByte[55] = 255;
            tmpByte[56] = 255;
            tmpByte[57] = 255;

            if (!string.IsNullOrEmpty(ma.gpsdlzka))
            {
                if (ma.gpsdlzka.Length > 9)
                {
                    // The first two characters set the sign byte: -0 gives 16, -1 gives 17, +0
                    // gives 0 and +1 gives 1; anything else keeps 0.
                    if (ma.gpsdlzka.Substring(0, 2) == "-0") tmpByte[53] = 16;
                    if (ma.gpsdlzka.Substring(0, 2) == "-1") tmpByte[53] = 17;
                    if (ma.gpsdlzka.Substring(0, 2) == "+0") tmpByte[53] = 0;
                    if (ma.gpsdlzka.Substring(0, 2) == "+1") tmpByte[53] = 1;
                    if (ma.gpsdlzka.Substring(2, 2) != "  ") tmpByte[54] = Convert.ToByte(ma.gpsdlzka.Substring(2, 2), 16);
                    if (ma.gpsdlzka.Substring(4, 2) != "  ") tmpByte[55] = Convert.ToByte(ma.gpsdlzka.Substring(4, 2), 16);
                    if (ma.gpsdlzka.Substring(6, 2) != "  ") tmpByte[56] = Convert.ToByte(ma.gpsdlzka.Substring(6, 2), 16);
                    if (ma.gpsdlzka.Substring(8, 2) != "  ") tmpByte[57] = Convert.ToByte(ma.gpsdlzka.Substring(8, 2), 16);
                }
            }

            return tmpByte;
        }

        #endregion

        private void bRefreshCom_Click(object sender, RoutedEventArgs e)
        {
            QueryRefreshPorts();
        }

        /// <summary>
        /// Rescans the ports and, when none are found, offers to run the driver installer from the
        /// application directory; any exception is swallowed.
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
