/*
 * Runs request/response exchanges with the device over one serial port configured for 57600 baud,
 * 8 data bits and even parity. SendRequest builds a package's frame, makes the package current
 * under _lockCom and writes the frame. It then blocks on _signal until the DataReceived handler
 * has assembled a complete reply, passed it to the package's handleResult and set the signal.
 * Bytes past the end of a frame are kept for the next receive. Errors are published as ComMessage
 * through Messenger, and port open/closed changes are published as bool by a timer that starts
 * after the first successful login.
 */
using ZalteTia.DataInfo.Message;
using System;
using System.IO.Ports;
using System.Threading;
using ZalteTia.DataInfo.Package.OuputPackage;
using GalaSoft.MvvmLight.Messaging;
using SysaniaCommon;
using SysaniaCommon.Configuration;

namespace ZalteTia.DataInfo
{
    public class ComManagement : IDisposable
    {
        public static readonly ComManagement Instance = new ComManagement();

        /// <summary>
        /// Created once, on the first successful sendLogin, and then calls checkConnection every
        /// 2000 ms until Dispose.
        /// </summary>
        private Timer timer;

        private readonly object _lockCom = new object();
        private string _currentPort = null;
        /// <summary>
        /// Received bytes that are not yet part of a delivered frame. The receive handler owns
        /// them, and SendRequest clears them under the lock before each new request.
        /// </summary>
        private int tempDataLength = 0;
        private byte[] tempData = null;

        /// <summary>
        /// The package waiting for a reply. It is null when nothing is pending or after a timeout,
        /// and then complete frames are buffered but never delivered.
        /// </summary>
        private OutputPackageBase CurrentRequest = null;
        private ManualResetEvent _signal = new ManualResetEvent(false);
        private SerialPort serPort = new SerialPort();
        private void initComList()
        {
            // Uses the configured "defaultCom" when it is among the port names and otherwise the
            // first port found. With no ports, CurrentPort stays null.
            SerPortList = SerialPort.GetPortNames();
            if (SerPortList != null && SerPortList.Length != 0)
            {
                string com = ConfigurationMaster.Get("defaultCom");
                foreach (string s in SerPortList)
                {
                    if (s == com)
                    {
                        // Going through the property closes an open port, sets PortName and saves
                        // the choice back to the configuration.
                        this.CurrentPort = com;
                    }
                }
                if (string.IsNullOrWhiteSpace(this.CurrentPort))
                {
                    this.CurrentPort = SerPortList[0];
                }
            }
        }
        public string[] SerPortList { get; private set; }

        /// <summary>
        /// A null or blank value is stored but leaves the serial port alone. The port is closed
        /// before PortName changes because SerialPort does not allow renaming an open port.
        /// </summary>
        public string CurrentPort { get { return _currentPort; } set {
            _currentPort = value;
            if (!string.IsNullOrWhiteSpace(value))
            {
                if (serPort.IsOpen)
                {
                    serPort.Close();
                }
                this.serPort.PortName = value;
                ConfigurationMaster.Set("defaultCom", value);
            }
        } }

        public bool IsBusy { get; private set; }
        private ComManagement()
        {
            initComList();
            this.serPort.BaudRate = 57600;
            this.serPort.DataBits = 8;
            this.serPort.Parity = Parity.Even;
        }

        /// <summary>
        /// Runs on the thread pool and posts a "正在&lt;request name&gt;..." status string. Nothing
        /// is posted when the name is blank.
        /// </summary>
        private void SendRequestMessage(object msg)
        {
            if (!string.IsNullOrWhiteSpace(msg.ToString()))
            {
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<string>("正在" + msg.ToString() + "...");
            }
        }

        /// <summary>
        /// A reply's length is the byte at index 1 plus 3. For example, if that byte is 0x05 the
        /// frame is 8 bytes; with 11 bytes on hand, the first 8 go to handleResult and 3 are kept.
        /// With fewer bytes than the frame needs, everything is kept for the next event.
        /// </summary>
        private void serPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            try
            {
                SerialPort port = (SerialPort)sender;
                if (port != null)
                {
                    int receiveNum = port.BytesToRead;//获取并显示串口缓冲区字节数
                    if (receiveNum > 0)
                    {
                        //开辟一个新空间，大小为新收到的数据数加余下来的数据数
                        byte[] receive = new byte[receiveNum + tempDataLength];

                        //如果有余留数据，将他放在新空间的最前面
                        if (tempDataLength > 0 && tempData != null && tempData.Length > 0)
                        {
                            Array.Copy(tempData, 0, receive, 0, tempDataLength);
                        }
                        port.Read(receive, tempDataLength, receiveNum);

                        int dataLength = 0;
                        if (receive.Length > 1)
                        {
                            dataLength = receive[1] + 3;
                        }
                        else if (receive.Length == 1)
                        {
                            // One byte does not yet include the length field, so it is saved and
                            // joined to the next bytes that arrive.
                            this.tempData = new byte[1];
                            tempData[0] = receive[0];
                            this.tempDataLength = 1;
                            return;
                        }

                        if (receive.Length >= dataLength)
                        {
                            // Taken with SendRequest's lock, so a reply is handed to the request
                            // that is current for the whole of its handling.
                            lock (_lockCom)
                            {
                                if (this.CurrentRequest != null)
                                {
                                    //是否有余留数据
                                    if (receive.Length > dataLength)
                                    {
                                        byte[] bs = new byte[dataLength];
                                        Array.Copy(receive, 0, bs, 0, dataLength);
                                        this.CurrentRequest.handleResult(bs);//因为之前的数据可能会有丢失，所以调用时只传递关注的数据
                                    }
                                    else
                                    {
                                        this.CurrentRequest.handleResult(receive);//因为之前的数据可能会有丢失，所以调用时只传递关注的数据
                                    }
                                    // Releases the SendRequest caller only after handleResult has
                                    // stored resultData.
                                    _signal.Set(); //数据处理完毕后放行
                                }
                            }

                            //第一次一律会有冗余数据，所以第一次处理数据后设第1次数据为false，后续数据对应等处理完后打开，如果超时，认为出错，丢弃数据
                            this.tempDataLength = receive.Length - dataLength;
                            // When nothing is left over, the old tempData array is not cleared. It
                            // is ignored anyway because the copy above runs only when
                            // tempDataLength is above 0.
                            if (this.tempDataLength > 0)
                            {
                                this.tempData = new byte[this.tempDataLength];
                                Array.Copy(receive, dataLength, this.tempData, 0, this.tempDataLength);
                            }
                        }
                        else
                        {
                            // The frame is not complete yet, so the whole buffer is kept and the
                            // next DataReceived event adds to it.
                            this.tempDataLength = receive.Length;
                            this.tempData = receive;
                        }
                    }
                }
            }
            catch (Exception ee)
            {
                // Reported as a ComMessage error, which sets CacheManagement's comerror and ends
                // any load in progress.
                Logger.Exception(ee.Message, ee);
                Messenger.Default.Send<ComMessage>(new ComMessage { Error = true, Msg = ee.Message });
            }
        }
        public bool IsOpen
        {
            get
            {
                return serPort.IsOpen;
            }
        }
        /// <summary>
        /// Errors are only logged; callers check IsOpen to find out whether opening worked.
        /// </summary>
        private void open()
        {
            try
            {
                if (!serPort.IsOpen)
                {
                    this.serPort.Open();
                }
            }
            catch (Exception ee)
            {
                Logger.Exception("打开串口失败", ee);
            }
        }
        public void Start()
        {
            // The port is closed and reopened. The handler is removed before it is added so that
            // repeated Start calls attach it only once. If opening fails, no handler is attached.
            if(serPort.IsOpen){
                serPort.Close();            
            }
            open();
            if (serPort.IsOpen)
            {
                this.serPort.DataReceived -= serPort_DataReceived;
                this.serPort.DataReceived += serPort_DataReceived;
            }
        }

        public void Stop()
        {
            // Only detaches the handler. The port stays open, but replies are no longer read.
            this.serPort.DataReceived -= serPort_DataReceived;
        }
        private void sendNotify()
        {
            Messenger.Default.Send<bool>(IsOpen);
        }

        private bool _lastStatus = false;
        /// <summary>
        /// Timer callback that sends a bool message only when the open state differs from the last
        /// one seen.
        /// </summary>
        private void checkConnection(object sender)
        {
            if (_lastStatus != IsOpen)
            {
                _lastStatus = IsOpen;
                sendNotify();
            }
        }

        /// <summary>
        /// A blank password returns false without touching the port. Otherwise Start reopens the
        /// port and attaches the handler before the password check is sent.
        /// </summary>
        public bool sendLogin(string psw)
        {
            if (!string.IsNullOrWhiteSpace(psw))
            {
                this.Start();
                if (IsOpen)
                {
                    bool b = SendRequest<Boolean>(new ValidAdminPassword(psw));
                    if (b && timer == null)
                    {
                        timer = new Timer(this.checkConnection, null, 0, 2000);
                    }
                    return b;
                }

            }
            return false;
        }


        /// <summary>
        /// Returns default(T) for a null package, a timeout, a null resultData or any exception,
        /// including a failed cast to T. It calls open() but not Start, so replies arrive only if
        /// Start has attached the handler.
        /// </summary>
        public T SendRequest<T>(OutputPackageBase package)
        {
            if (package != null)
            {
                open();
                try
                {
                    ThreadPool.QueueUserWorkItem(SendRequestMessage, package.RequestName);

                    byte[] b = package.generateFrameData();

                    // The password frame is masked in the log; all other frames are logged as hex
                    // bytes.
                    Logger.Debug(string.Format("{0}{1}{2}", package.RequestName, Environment.NewLine, package is ValidAdminPassword ? "******" : BitConverter.ToString(b).Replace("-"," ")));
                    // The signal, the current request and the leftover buffer change together
                    // under the receive handler's lock before writing, and a timed-out request is
                    // dropped below, so a late reply to an earlier request cannot complete this one.
                    lock (_lockCom)
                    {
                        _signal.Reset();
                        this.CurrentRequest = package;
                        this.tempData = null;
                        this.tempDataLength = 0;
                    }
                    if (b != null && b.Length > 0)
                    {
                        serPort.Write(b, 0, b.Length);
                    }
                    // Waits for as long as the package's own packageTimeout allows.
                    if (_signal.WaitOne(package.packageTimeout, true))
                    {
                        if (package.resultData != null)
                        {
                            return (T)package.resultData;
                        }
                    }
                    else
                    {
                        Logger.Debug("=========================超时================================");
                        lock (_lockCom)
                        {
                            // After a timeout the package stops being current, so a late reply
                            // cannot fill its resultData.
                            this.CurrentRequest = null;
                        }
                    }
                    
                }
                catch (Exception ee)
                {
                    Logger.Exception("发送数据失败", ee);
                    Messenger.Default.Send<ComMessage>(new ComMessage { Error = true, Msg = ee.Message });
                }
                return default(T);
            }
            return default(T);
        }

        /// <summary>
        /// Releases the timer, the receive handler and the port.
        /// </summary>
        public void Dispose()
        {
            if (this.timer != null)
            {
                this.timer.Dispose();
            }
            this.Stop();
            if (this.serPort != null)
            {
                this.serPort.Dispose();
            }
        }
    }
}
