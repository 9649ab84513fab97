// Stand-in for Windows Installer's DTF assembly (Microsoft.Deployment.WindowsInstaller).
// Windows Installer is the host that loads these custom actions; it is not rebuilt here. This
// assembly holds only the members the custom actions call, so that they build and run outside
// an installer: the Session keeps its properties in memory, Log writes its line to standard output
// and Message writes the message type and the record's fields there.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Deployment.WindowsInstaller
{
    public enum ActionResult
    {
        Success,
        SkipRemainingActions,
        UserExit,
        Failure,
        NotExecuted,
    }

    [Flags]
    public enum InstallMessage
    {
        FatalExit = 0x00000000,
        Error = 0x01000000,
        Warning = 0x02000000,
        User = 0x03000000,
        Info = 0x04000000,
        ActionStart = 0x08000000,
        ActionData = 0x09000000,
        Progress = 0x0A000000,
    }

    public enum MessageResult
    {
        None = 0,
        OK = 1,
        Cancel = 2,
    }

    public enum InstallState
    {
        Unknown = -1,
        Absent = 2,
        Local = 3,
        Source = 4,
        Default = 5,
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class CustomActionAttribute : Attribute
    {
    }

    public class CustomActionData : Dictionary<string, string>
    {
    }

    public class Record
    {
        private readonly object[] _fields;

        public Record(int fieldCount)
        {
            _fields = new object[fieldCount + 1];
        }

        /// <summary>
        /// The real DTF Record stores these values from field 1 on and keeps field 0 for the
        /// format; this stub stores them from field 0.
        /// </summary>
        public Record(params object[] fields)
        {
            _fields = fields;
        }

        public object this[int field]
        {
            get { return _fields[field]; }
            set { _fields[field] = value; }
        }

        public override string ToString()
        {
            return string.Join(" | ", _fields.Select(f => Convert.ToString(f)));
        }
    }

    public class FeatureInfo
    {
        public FeatureInfo(string name)
        {
            Name = name;
            RequestState = InstallState.Unknown;
        }

        public string Name { get; private set; }
        public InstallState RequestState { get; set; }
    }

    public class FeatureInfoCollection
    {
        private readonly Dictionary<string, FeatureInfo> _features = new Dictionary<string, FeatureInfo>();

        public FeatureInfo this[string feature]
        {
            get
            {
                FeatureInfo info;
                if (!_features.TryGetValue(feature, out info))
                {
                    info = _features[feature] = new FeatureInfo(feature);
                }
                return info;
            }
        }
    }

    public class Session
    {
        private readonly FeatureInfoCollection _features = new FeatureInfoCollection();

        /// <summary>The installer properties; a missing one reads as an empty string.</summary>
        public IDictionary<string, string> Properties { get; } = new SortedDictionary<string, string>();

        public string this[string property]
        {
            get
            {
                string value;
                return Properties.TryGetValue(property, out value) ? value : string.Empty;
            }
            set { Properties[property] = value ?? string.Empty; }
        }

        public FeatureInfoCollection Features
        {
            get { return _features; }
        }

        public void Log(string msg)
        {
            Console.WriteLine(msg);
        }

        public void Log(string format, params object[] args)
        {
            Log(string.Format(format, args));
        }

        /// <summary>
        /// Only prints the name; the real Session.DoAction runs the named action.
        /// </summary>
        public void DoAction(string action)
        {
            Console.WriteLine("DoAction: " + action);
        }

        public void DoAction(string action, CustomActionData actionData)
        {
            Console.WriteLine("DoAction: " + action + " " + string.Join(";", actionData.Select(p => p.Key + "=" + p.Value)));
        }

        /// <summary>
        /// Always returns None; the real Session.Message returns the installer's answer to the
        /// message.
        /// </summary>
        public MessageResult Message(InstallMessage messageType, Record record)
        {
            Console.WriteLine("Message " + messageType + ": " + record);
            return MessageResult.None;
        }
    }
}
