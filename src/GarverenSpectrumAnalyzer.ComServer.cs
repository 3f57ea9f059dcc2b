/*
 * Drives a spectrum analyzer through a remote server over a TCP Telnet-style link. open connects
 * or reconnects the TcpClient. For servers other than Mikrotik, open then waits for the device
 * name banner, logs in through proxyLogin and starts a serial terminal session to the USB device
 * in openUsbDevice. processCmd wraps a single exchange: it opens the link, clears answerString,
 * sends the command one byte at a time with sendString, and polls readUntil until the device
 * prompt appears. Every read goes through readBuffer, which answers Telnet option requests, strips
 * escape and cursor codes, and appends the text to the shared answerString and readLog. A caller
 * must clear answerString before each exchange it wants to match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net.Sockets;
using System.Net.NetworkInformation;

namespace SpectrumAnalyzerControl
{
    public class ComServer
    {
        /// <summary>
        /// Both client and stream are null before the first open and after close. open treats a
        /// null client as a first connection.
        /// </summary>
        private TcpClient client;
        public NetworkStream stream;
        private GarverenSpectrumAnalyzer SA;

        public string ipAddress = "";
        public int port = 23;
        
        /// <summary>
        /// readUntil only ever waits on the first entry of each prompt array. Further entries would
        /// matter only to checkPrompt.
        /// </summary>
        private string[] _garverenPrompts = new string[] { "->" };
        private string[] _linuxPrompts = new string[] { "~$" };
        /// <summary>
        /// The filter keeps state between calls, so an escape sequence split across two reads is
        /// still removed.
        /// </summary>
        private EscapeSequenceFilter inputFilter = new EscapeSequenceFilter();

        /// <summary>
        /// Holds the text gathered by readBuffer since a caller last cleared it. readUntil and the
        /// login checks search a lower-cased copy, so wait strings must be lower case to ever
        /// match.
        /// </summary>
        public string answerString = "";
        
        protected System.Text.Encoding textEncoding = System.Text.Encoding.ASCII;

        public static string SERVER_NAME = AppRes.DevicePrefix + " Server";
        /// <summary>
        /// Milliseconds slept after each byte in sendString, so a 20-character command takes at
        /// least 200 ms to send.
        /// </summary>
        public static int CHAR_TIMEOUT = 10;

        private int _comSpeed = 115200;
        private int _usbDevId;
        /// <summary>
        /// openUsbDevice formats this with _usbDevId as {0} and _comSpeed as {1}. Nothing in this
        /// class assigns _usbDevId, so it keeps its default of 0.
        /// </summary>
        private string _proxyConnectionString = "minicom -D/dev/ttyACM{0} -b {1} -8 -w";
        private string _deviceName = "sc-monitoring-station";

        /// <summary>
        /// Rolling copy of everything read. Once it passes 100000 characters, readBuffer drops the
        /// oldest 50000.
        /// </summary>
        public System.Text.StringBuilder readLog = new StringBuilder();

        //mikrotik settings
        public COMServerType type;
        public string user = "admin", password = "admin";
        /// <summary>
        /// Starts at -1 so the first successful connection brings it to 0.
        /// </summary>
        public int reconnects = -1;
        public long latency = -1;

        public ComServer(string ip, GarverenSpectrumAnalyzer sa, string user, string password, COMServerType type, int port)
        {
            SA = sa;
            ipAddress = ip;
            this.user = user;
            this.password = password;
            this.type = type;
            this.port = port;
        }

        public override string ToString()
        {
            return String.Format("{0} @ {1}", SERVER_NAME, ipAddress);
        }

        public string Prompt
        {
            get { return _garverenPrompts[0]; }
        }

        public static string MSG_CONNECTING = "Connecting ...\r\n";
        public static string MSG_CONNECTED = "Connected!\r\n";
        public static string MSG_DEVICE_FOUND = "Device Found On\r\n";
        public static string MSG_NOT_RESPONDING = AppRes.DeviceName + "\r\nIs not connected or is off!";
        public static string MSG_LOCKED = AppRes.DeviceName + " is already in use!"; 

        /// <summary>
        /// Errors from closing are ignored. Nulling both objects makes the next open build a fresh
        /// TcpClient.
        /// </summary>
        public void close()
        {
            try { client.Close(); }
            catch (Exception) { }
            try { stream.Close(); }
            catch (Exception) { }
            client = null;
            stream = null;
            GarverenSpectrumAnalyzer.TelnetEvent("Telnet Closed!");
        }

        //try to establish new network connection to server
        public bool open()
        {
            // Set only when this call made a new connection. The banner wait and login run only in
            // that case.
            bool change = false;
            //open stream
            if (client == null)
            {
                GarverenSpectrumAnalyzer.TelnetEvent("Creating new telnet connection!");
                SA.SAError = MSG_CONNECTING + this.ToString();
                client = new TcpClient();
                client.Connect(ipAddress, port);
                stream = client.GetStream();
                change = true;

                if (type == COMServerType.Mikrotik)
                    reconnects++;
            }
            //reopen stream if it's closed
            if (!client.Connected)
            {
                GarverenSpectrumAnalyzer.TelnetEvent("Reopening existing telnet connection!");
                SA.SAError = MSG_CONNECTING + this.ToString();
                close();
                client = new TcpClient();
                client.Connect(ipAddress, port);
                stream = client.GetStream();
                change = true;

                if (type == COMServerType.Mikrotik)
                    reconnects++;
            }

            // Mikrotik servers skip the banner, login and device steps entirely.
            if (client.Connected && type == COMServerType.Mikrotik)
                return true;

            if (client.Connected && change == true)
            {
                reconnects++;
                SA.SAError = MSG_CONNECTED + this.ToString();
                answerString = "";
                // Waits up to about 20 s, polling every 500 ms, for the lower-case device name.
                readUntil(_deviceName, 20000, 500);

                if (answerString.ToLower().Contains(_deviceName))//Device Found!
                {
                    SA.log("Login prompt received from remote COM server @ " + ipAddress);
                    GarverenSpectrumAnalyzer.TelnetEvent(AppRes.DevicePrefix + " Server connected!");
                    try
                    {
                        GarverenSpectrumAnalyzer.TelnetEvent(AppRes.DevicePrefix + " server login ...");
                        // proxyLogin either returns true or throws, and the catch below turns a
                        // throw into a closed link and a false result.
                        if (proxyLogin())
                        {
                            GarverenSpectrumAnalyzer.TelnetEvent("Logged in OK!");
                            GarverenSpectrumAnalyzer.TelnetEvent("Connecting To Device ...");
                            return openUsbDevice();
                        }
                    }
                    catch (Exception e)
                    {
                        SA.log("Failed to connect to the : " + ipAddress + " Error : " + e.Message.ToString());
                        GarverenSpectrumAnalyzer.TelnetEvent(AppRes.DevicePrefix + " server login/detect failed. Error = " + e.Message.ToString());
                        close();
                        return false;
                    }
                }
                else
                {
                    close();
                    return false;
                }
            }
                
            // Reached when an already connected client was reused and nothing new was set up.
            return true;
        }

        /// <summary>
        /// Encodes cmd as ASCII and writes it one byte at a time, pausing charTimeout ms after each
        /// byte. On a write error it logs, closes the link and then throws. If the client is not
        /// connected it throws without writing. Callers here ignore the bool result and rely on the
        /// exception.
        /// </summary>
        public bool sendString(string cmd, int charTimeout)
        {
            if (client.Connected)
            {
                byte[] sendBuff = textEncoding.GetBytes(cmd.ToCharArray());
                try
                {
                    foreach (byte b in sendBuff)
                    {
                        stream.WriteByte(b);
                        System.Threading.Thread.Sleep(charTimeout);
                    }
                    return true;
                }
                catch (Exception e)
                {
                    // The text is masked only when the command is exactly the password followed by
                    // CR, so the password never reaches the log.
                    string logCmd = cmd == password + "\r" ? "********" : cmd;
                    Console.WriteLine("String sending failed ! " + e.ToString() + " Trace"+e.StackTrace);
                    GarverenSpectrumAnalyzer.log("Failed <" + logCmd + ">. Error : " + e.Message.ToString(), true);
                    GarverenSpectrumAnalyzer.TelnetEvent("Telnet send failed! CMD = " + logCmd + " Error = " + e.Message.ToString());
                    close();
                }
            }

            throw new Exception("Remote server connection failed");
        }

        /// <summary>
        /// Lower-cases the received text but not the prompts, so each prompt must already be lower
        /// case.
        /// </summary>
        private bool checkPrompt(string rec, string[] prompts)
        {
            foreach (string prompt in prompts)
                if (rec.ToLower().Contains(prompt))
                    return true;
            return false;
        }

        /// <summary>
        /// Builds a single reply to the option requests found in the first 100 bytes. For each 255
        /// byte with two more bytes after it, the reply gets 255, then either 251, the option byte
        /// and a fixed byte sequence when the byte two places on is 24, or 252 and that option byte
        /// otherwise. The reply is sent in one write, followed by a 2 s sleep. Any exception is
        /// swallowed.
        /// </summary>
        private void negotiate(byte[] rec)
        {
            try
            {
                List<byte> buffer = new List<byte>();

                for (int i = 0; i < 100; i++)
                {
                    if (rec[i] == 255 && i + 2 < rec.Length)
                    {
                        buffer.Add(255);
                        if (rec[i + 2] == 24)
                        {
                            buffer.Add(251);
                            buffer.Add(rec[i + 2]);
                            buffer.AddRange(new byte[] { 255, 250, 24, 0, 88, 84, 69, 82, 77, 255, 240 });
                        }
                        else
                        {
                            buffer.Add(252);
                            buffer.Add(rec[i + 2]);
                        }
                    }
                }
                stream.Write(buffer.ToArray(), 0, buffer.Count);

                System.Threading.Thread.Sleep(2000);
            }
            catch { }
        }

        /// <summary>
        /// Returns 0 at once when no data is waiting, so it never blocks. Otherwise it returns the
        /// length of the filtered text appended to answerString.
        /// </summary>
        public int readBuffer()
        {
            if (!stream.DataAvailable)
                return 0;

            byte[] rec = null;
            int len, iEndBuffer = 0;
            bool nego = false;
            string earlier = "";
            do
            {
                // the text read with the negotiation is kept
                if (nego)
                    earlier += textEncoding.GetString(rec, 0, iEndBuffer);
                // A fresh zero-filled buffer each time means the first zero byte marks the end of
                // what Read delivered.
                rec = new byte[8192];
                stream.Read(rec, 0, rec.Length);
                // len is always 8192, not the count read, so the end of the data is located by
                // zero bytes instead.
                len = rec.Length;
                iEndBuffer = Array.IndexOf(rec, (byte)0);
                if (iEndBuffer == -1)
                    iEndBuffer = len;

                //look if any special Telnet codes exist and response  to them
                nego = false;
                // A 255 byte whose byte two places on is above 1 counts as a negotiation. The loop
                // then reads again while more data waits, and text from the earlier chunk is kept
                // in earlier.
                for (int i = 0; i < 100; i++)
                    if (rec[i] == 255 && rec[i + 2] > 1)
                    {
                        negotiate(rec);
                        nego = true;
                        break;
                    }
            }
            while (nego && stream.DataAvailable);

            // When a zero byte was found, the end moves to the first pair of zero bytes, so a
            // single zero inside the text does not cut it. For example, with bytes "ab\0c\0\0",
            // the end moves from 2 to 4 and "ab\0c" is kept.
            if (iEndBuffer != len)
            {
                for (int i = 0; i < rec.Length - 1; i++)
                {
                    if (rec[i] == '\0' && rec[i + 1] == '\0')
                    {
                        iEndBuffer = i;
                        break;
                    }
                }
            }
            string buffer = earlier + textEncoding.GetString(rec, 0, iEndBuffer);
            // Filter out escape sequences
            if (inputFilter != null)
                buffer = inputFilter.Filter(buffer);
            //filter cursor position codes with following CR and LF codes
            int start = buffer.IndexOf("[");

            if (start > -1)
            {
                int end = buffer.IndexOf("H");
                if (buffer.IndexOf(";") == start + 3 && end > start + 3 && end <= start + 6)
                {
                    if (buffer.Length >= end + 1)
                        for (int i = end + 1; i < buffer.Length; i++)
                        {
                            if (buffer[i] != '\n' && buffer[i] != '\r' && buffer[i] != ' ')
                                break;
                            else end = i;
                        }
                    buffer = buffer.Remove(start, end - start + 1);
                }
            }

            answerString += buffer;

            readLog.Append(buffer);
            if (readLog.Length > 100000)
                readLog.Remove(0, 50000);

            return buffer.Length;
        }

        /// <summary>
        /// Sleeps before each read, so even an immediate match costs one step. The loop runs while
        /// slept &lt;= waitUntil, so a 20000/500 wait polls 41 times. waitFor is compared
        /// case-sensitively against the lower-cased answer.
        /// </summary>
        public bool readUntil(string waitFor, int waitUntil, int timeoutStep)
        {
            int slept = 0;
            while (slept <= waitUntil)
            {
                System.Threading.Thread.Sleep(timeoutStep);
                slept += timeoutStep;
                readBuffer();
                if (answerString.ToLower().Contains(waitFor))
                {
                    SA.log(waitFor + " : received in " + slept);
                    return true;
                }
            }
            SA.log(waitFor + " : not received READ = " + answerString);
            return false;
        }

        /// <summary>
        /// Sets a shell timeout, then starts the serial terminal command and waits 5 s for its
        /// banner. If the banner arrives, it sends "stop" and waits 3 s for the device prompt. On
        /// failure it classifies the cause from answerString as a missing device file or a lock,
        /// sets SAError and pauses 5 s, then closes in every failure case. Exceptions from
        /// sendString propagate to the catch in open.
        /// </summary>
        private bool openUsbDevice()
        {
            answerString = "";
            sendString("export TMOUT=90\r", 0);
            System.Threading.Thread.Sleep(2000);
            sendString(String.Format(_proxyConnectionString, _usbDevId, _comSpeed) + "\r", 0);
            if (readUntil("welcome to minicom", 5000, 500))
            {
                answerString = "";
                sendString("stop\r", CHAR_TIMEOUT);
                if (readUntil(_garverenPrompts[0], 3000, 250))
                {
                    GarverenSpectrumAnalyzer.TelnetEvent("Device OK!");
                    return true;
                }
                else
                {
                    SA.SAError = MSG_NOT_RESPONDING;
                    GarverenSpectrumAnalyzer.TelnetEvent("Device Not responding!");
                    System.Threading.Thread.Sleep(5000);
                    close();
                }
            }
            else if (answerString.ToLower().Contains("cannot open") && answerString.ToLower().Contains("no such file"))
            {
                GarverenSpectrumAnalyzer.TelnetEvent("Device Not responding!");
                SA.SAError = MSG_NOT_RESPONDING;
                System.Threading.Thread.Sleep(5000);
                close();
            }
            else if (answerString.ToLower().Contains("locked"))
            {
                GarverenSpectrumAnalyzer.TelnetEvent(AppRes.DevicePrefix + " device in use!");
                SA.SAError = MSG_LOCKED;
                System.Threading.Thread.Sleep(5000);
                close();
            }
            else
                close();
            return false;
        }

        /// <summary>
        /// Returns true at once when the text shows a shell prompt with no login or password
        /// request.
        /// </summary>
        private bool proxyLogin()
        {
            if (answerString.ToLower().Contains("login:") || answerString.ToLower().Contains("password:") || !checkPrompt(answerString, _linuxPrompts))
            {
                for (int i = 0; i < 6; i++)
                {
                    // IndexOf gives -1 when "password" is absent, so this branch runs when
                    // "login:" is present and "password" is either missing or appears earlier than
                    // "login".
                    if (answerString.ToLower().Contains("login:") && answerString.ToLower().IndexOf("password") < answerString.ToLower().IndexOf("login"))
                    {
                        answerString = "";
                        sendString(user + "\r", 0);
                        if (readUntil("password:", 5000, 500))
                        {
                            // If the reply to the user name asks for login again, the password is
                            // not sent and the round ends with a bare CR.
                            if (!answerString.ToLower().Contains("login"))
                            {
                                answerString = "";
                                sendString(password + "\r", 0);
                                if (readUntil(_linuxPrompts[0], 5000, 500))
                                    return true;
                            }
                        }
                        else
                            SA.log("On Login : Device returned : " + answerString);
                    }
                    answerString = "";
                    sendString("\r", 0);
                    if (readUntil(_linuxPrompts[0], 5000, 500))
                        return true;
                }
            }
            else
                return true;
            // Reached after 6 rounds without a shell prompt. open catches this exception and
            // closes the link.
            throw new Exception("Remote Server login failed!");
        }

        /// <summary>
        /// Makes at most two attempts. A timeout or any exception closes the link, so the next
        /// attempt reconnects through open. The result is the text collected up to and including
        /// the prompt, or "" after both attempts fail.
        /// </summary>
        public string processCmd(string cmd, int waitTime)
        {
            for (int i = 0; i < 2; i++)
            {
                try
                {
                    if (!open()) continue;
                    answerString = "";
                    sendString(cmd + "\r", CHAR_TIMEOUT);
                    if (readUntil(_garverenPrompts[0], waitTime, 250))
                    {
                        SA.log("Command <" + cmd + "> success @ try " + (i + 1));
                        return answerString;
                    }
                    else
                        throw new Exception("Timed Out");
                }
                catch
                {
                    close();
                }
            }
            return "";
        }
    }

    /// <summary>
    /// Removes escape sequences from text that arrives in pieces. inSequence and seqLength carry a
    /// sequence cut off at the end of one call into the next call.
    /// </summary>
    public class EscapeSequenceFilter : ITextStreamFilter
    {
        private const char escChar = (char)27;
        private bool inSequence;
        private int seqLength;

        public void Reset()
        {
            inSequence = false;
            seqLength = 0;
        }

        /// <summary>
        /// A sequence starts at ESC and ends at the first character from '@' to '~', except a '['
        /// directly after ESC. For example, "a" ESC "[2Jb" yields "ab": the '[' continues the
        /// sequence, '2' is below '@', and 'J' ends it.
        /// </summary>
        public string Filter(string s)
        {
            StringBuilder output;
            int pos = 0;

            // Fast path: when not inside a sequence and no ESC is present, the input string is
            // returned unchanged.
            if (!inSequence)
            {
                pos = s.IndexOf(escChar);
                if (pos < 0)
                    return s;
                output = new StringBuilder();
                if (pos > 0)
                    output.Append(s.Substring(0, pos));
                pos++;
                inSequence = true;
                seqLength = 1;
            }
            else
                output = new StringBuilder();

            while (pos < s.Length)
            {
                if (inSequence)
                {
                    if (s[pos] >= '@' && s[pos] <= '~' && (seqLength != 1 || s[pos] != '['))
                    {
                        inSequence = false;
                        seqLength = 0;
                    }
                    else
                        seqLength++;
                }
                else
                {
                    int nextPos = s.IndexOf(escChar, pos);
                    if (nextPos < 0)
                    {
                        // No ESC remains, so everything from pos onward is copied and the scan
                        // ends.
                        output.Append(s.Remove(0, pos));
                        break;
                    }
                    output.Append(s.Substring(pos, nextPos - pos));
                    pos = nextPos;
                    inSequence = true;
                    seqLength = 1;
                }
                pos++;
            }
            return output.ToString();
        }
    }
}
