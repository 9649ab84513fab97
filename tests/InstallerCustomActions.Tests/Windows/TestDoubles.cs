using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading;
using System.Windows.Forms;

namespace InstallerCustomActions.Tests.Windows
{
    /// <summary>
    /// The test's own stand-in for an interface handed in to the code (adapters, IMachineInfo,
    /// ILog): records each call as "Name(arg, ...)" and answers from Answers by method name, else
    /// with the default value of the return type.
    /// </summary>
    public class Recorder<T> : RealProxy
    {
        public readonly List<string> Calls = new List<string>();
        public readonly Dictionary<string, Func<object[], object>> Answers = new Dictionary<string, Func<object[], object>>();

        public Recorder() : base(typeof(T))
        {
        }

        public T Object
        {
            get { return (T)GetTransparentProxy(); }
        }

        public override IMessage Invoke(IMessage msg)
        {
            var call = (IMethodCallMessage)msg;
            Calls.Add(string.Format("{0}({1})", call.MethodName, string.Join(", ", call.Args)));
            var returnType = ((MethodInfo)call.MethodBase).ReturnType;
            Func<object[], object> answer;
            var result = Answers.TryGetValue(call.MethodName, out answer) ? answer(call.Args)
                : returnType.IsValueType && returnType != typeof(void) ? Activator.CreateInstance(returnType) : null;
            return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
        }
    }

    /// <summary>
    /// Plays the user at the screen (tests run under Xvfb): closes every window the code opens,
    /// such as a message box, and keeps their captions.
    /// </summary>
    public sealed class BoxCloser : IDisposable
    {
        public readonly List<string> Captions = new List<string>();
        private readonly HashSet<Form> _closed = new HashSet<Form>();
        private readonly Thread _thread;
        private volatile bool _stop;

        public BoxCloser()
        {
            _thread = new Thread(Watch) { IsBackground = true };
            _thread.Start();
        }

        private void Watch()
        {
            while (!_stop)
            {
                Thread.Sleep(100);
                try
                {
                    foreach (var form in Application.OpenForms.Cast<Form>().Where(f => f.IsHandleCreated && !_closed.Contains(f)).ToList())
                    {
                        Captions.Add(form.Text);
                        _closed.Add(form);
                        form.BeginInvoke((Action)form.Close);
                    }
                }
                catch (InvalidOperationException)
                {
                    // The list of open forms changed while it was read: look again.
                }
            }
        }

        public void Dispose()
        {
            _stop = true;
            _thread.Join();
        }
    }

    public static class StubLog
    {
        /// <summary>Empties the stand-ins' log, so that a test reads only its own commands.</summary>
        public static void Clear()
        {
            File.Delete(TestEnvironment.StubLog);
        }

        public static string[] Lines()
        {
            return TestEnvironment.ReadStubLog().Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
        }
    }
}
