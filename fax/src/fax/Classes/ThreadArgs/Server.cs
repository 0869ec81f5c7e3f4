using System;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using System.Windows.Forms;

namespace fax.Classes.ThreadArgs
{
    public delegate void AppendArgs(string[] Args);

    /// <summary>
    /// Listens on a named pipe named after the user; each message is the arguments of a later
    /// fax.exe of that user, one per line. OnAppendArgs is raised on the thread that started the
    /// server, the UI thread, as a window message would bring the arguments there.
    /// </summary>
    public class Server : IDisposable
    {
        public event AppendArgs OnAppendArgs;
        private string pipeName;
        private Thread thread;
        private Control invoker;
        private bool disposed;

        private Server(string name)
        {
            pipeName = "DorroLor_" + name;
        }

        public static Server Create(string name)
        {
            return new Server(name);
        }

        public void Start()
        {
            invoker = new Control();
            invoker.CreateControl();
            thread = new Thread(Listen) { IsBackground = true, Name = "ThreadArgsServer" };
            thread.Start();
        }

        private void Listen()
        {
            while (!disposed)
            {
                using (NamedPipeServerStream pipe = new NamedPipeServerStream(pipeName, PipeDirection.In))
                {
                    pipe.WaitForConnection();
                    string text = new StreamReader(pipe).ReadToEnd();
                    if (OnAppendArgs != null && text != "")
                        invoker.BeginInvoke(OnAppendArgs, new object[] { text.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries) });
                }
            }
        }

        public void Dispose()
        {
            disposed = true;
            if (thread != null)
                thread.Abort();
        }
    }

    /// <summary>
    /// Hands the arguments over to the Server of the user.
    /// </summary>
    public class Client
    {
        private string pipeName;

        public Client(string name)
        {
            pipeName = "DorroLor_" + name;
        }

        public void Send(string[] args)
        {
            using (NamedPipeClientStream pipe = new NamedPipeClientStream(".", pipeName, PipeDirection.Out))
            {
                pipe.Connect(5000);
                using (StreamWriter writer = new StreamWriter(pipe))
                    writer.Write(string.Join("\n", args));
            }
        }
    }
}
