using System;
using System.Threading;
using System.Threading.Tasks;
using DeviceStandIn;
using Xunit;
using ZalteTia.DataInfo;
using ZalteTia.DataInfo.Package.OuputPackage;

namespace ZalteTia.Tests
{
    /// <summary>
    /// Hosts the door-controller stand-in on a pseudo-terminal and points ComManagement at it, as the
    /// login dialog points it at the chosen port.
    /// </summary>
    internal static class Controller
    {
        public const string Password = "123456";
        public const byte PrivilegePrint = 200;
        static DoorController device;

        /// <summary>A new, empty controller of the kind on a new pty; the previous one is stopped.</summary>
        public static DoorController Start(string kind)
        {
            var next = new DoorController(kind, Password, PrivilegePrint);
            ComManagement.Instance.CurrentPort = next.OpenPty();
            device?.Dispose();
            device = next;
            return next;
        }

        /// <summary>Start, log in, set the clock and load the rights data, as MainViewModel does after the login dialog.</summary>
        public static DoorController Login(string kind)
        {
            var d = Start(kind);
            Assert.True(ComManagement.Instance.sendLogin(Password));
            CacheManagement.MaxEmployees = kind == "finger" ? 89 : 200;
            Send<CmdAck>(new WriteDeviceTime());
            Reload();
            return d;
        }

        public static T Send<T>(OutputPackageBase request)
        {
            return ComManagement.Instance.SendRequest<T>(request);
        }

        /// <summary>Reads the rights data again, as after a reconnect.</summary>
        public static void Reload()
        {
            CacheManagement.Instance.reConnect();
            Assert.True(CacheManagement.Instance.loadCache());
        }

        /// <summary>Sends a request that waits on the reader, gives the reader its input once it waits, returns the reply.</summary>
        public static T Reader<T>(OutputPackageBase request, Action input)
        {
            var reply = Task.Run(() => ComManagement.Instance.SendRequest<T>(request));
            var until = DateTime.Now.AddSeconds(5);
            while (device.Waiting == null && DateTime.Now < until)
            {
                Thread.Sleep(10);
            }
            input();
            return reply.Result;
        }
    }
}
