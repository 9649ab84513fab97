/*
 * Adapts the Windows Installer Session to ISession, so custom-action logic can run against a
 * substitute session, and to log4net's ILog, so code that expects a log4net logger writes into the
 * installer log. Property access, actions, features and messages pass straight through to the
 * wrapped session. Every ILog method builds a string with a level prefix and sends it through Log,
 * which adds a local time stamp. All levels report enabled, Logger throws NotSupportedException,
 * and the IFormatProvider overloads drop their message.
 */
using System;
using Microsoft.Deployment.WindowsInstaller;
using log4net;
using log4net.Core;

namespace InstallerCustomActions.Common
{
    public class SessionWrapper:ISession, ILog
    {
        /// <summary>
        /// The wrapper's only state, set once by the constructor; all forwarding goes through it.
        /// </summary>
        private readonly Session _session;


        public SessionWrapper(Session session)
        {
            _session = session;
        }

        /// <summary>
        /// Gets and sets installer properties by name, as strings. In Windows Installer an
        /// undefined property reads as an empty string.
        /// </summary>
        public string this[string property] 
        {  
            get
            {
                return _session[property];
            }
            set
            {
                _session[property] = value;
            }
        
        }

        /// <summary>
        /// Runs another installer action by name from inside this custom action.
        /// </summary>
        public void DoAction(string action)
        {
            _session.DoAction(action);
        }

        public void DoAction(string action, CustomActionData actionData)
        {
            _session.DoAction(action, actionData);
        }

        public FeatureInfoCollection Features 
        { 
            get
            {
                return _session.Features;
            }        
        }
        
        /// <summary>
        /// Changes only the requested state; the installer works out the feature's actual state
        /// from it later.
        /// </summary>
        public void SetFeatureRequestState(string featureName, InstallState installState)
        {
            _session.Features[featureName].RequestState = installState;
        }


        /// <summary>
        /// Every line gets a local time stamp. The stamp contains no braces, so adding it in front
        /// before formatting leaves the placeholders in msg as they are.
        /// </summary>
        public void Log(string msg, params object[] args)
        {
            var timeStampedMessage = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " - " + msg;
            // Only a message with args is a format string; one without is passed on as it is, so
            // literal braces in an already formatted message stay.
            if (args != null && args.Length > 0)
                _session.Log(timeStampedMessage, args);
            else
                _session.Log(timeStampedMessage);
        }

        /// <summary>
        /// Sends an installer message, such as the ActionStart record built in InstallerCommon, and
        /// returns the installer's or user's response.
        /// </summary>
        public MessageResult Message(InstallMessage messageType, Record record)
        {
            return _session.Message(messageType, record);
        }


        #region ILog Implementation to allow to be passed to PBServer API

        /// <summary>
        /// The log4net level-checking logger object is not provided; any caller that reads Logger
        /// gets NotSupportedException.
        /// </summary>
        public ILogger Logger { get { throw new NotSupportedException(); } }

        /// <summary>
        /// The level methods differ only in their prefix text; the Info, Error and Fatal prefixes
        /// have two spaces after the dash.
        /// </summary>
        public void Debug(object message)
        {
            var logMessage = string.Format("DEBUG - {0}", message);
            Log(logMessage);
        }

        /// <summary>
        /// The exception is written through its ToString text, which includes type, message and
        /// stack trace.
        /// </summary>
        public void Debug(object message, Exception exception)
        {
            var logMessage = string.Format("DEBUG - message: {0}, exception: {1}", message, exception);
            Log(logMessage);
        }

        /// <summary>
        /// Formats here, before logging, so a malformed format string throws FormatException back
        /// to the caller, and escaped braces become single braces even when there are no args.
        /// </summary>
        public void DebugFormat(string format, params object[] args)
        {
            var logMessage = "DEBUG - " + string.Format(format, args);
            Log(logMessage);
        }

        public void DebugFormat(string format, object arg0)
        {
            var logMessage = "DEBUG - " + string.Format(format, arg0);
            Log(logMessage);
        }

        public void DebugFormat(string format, object arg0, object arg1)
        {
            var logMessage = "DEBUG - " + string.Format(format, arg0, arg1);
            Log(logMessage);
        }

        public void DebugFormat(string format, object arg0, object arg1, object arg2)
        {
            var logMessage = "DEBUG - " + string.Format(format, arg0, arg1, arg2);
            Log(logMessage);
        }

        /// <summary>
        /// Logs only a fixed notice; the format and args passed in are discarded.
        /// </summary>
        public void DebugFormat(IFormatProvider provider, string format, params Object[] args)
        {
            Log("DEBUG - IFormatProvider not implemented");
        }

        public void Info(object message)
        {
            var logMessage = string.Format("INFO -  {0}", message);
            Log(logMessage);
        }

        public void Info(object message, Exception exception)
        {
            var logMessage = string.Format("INFO -  message: {0}, exception: {1}", message, exception);
            Log(logMessage);
        }

        public void InfoFormat(string format, params object[] args)
        {
            var logMessage = "INFO -  " + string.Format(format, args);
            Log(logMessage);
        }

        public void InfoFormat(string format, object arg0)
        {
            var logMessage = "INFO -  " + string.Format(format, arg0);
            Log(logMessage);
        }

        public void InfoFormat(string format, object arg0, object arg1)
        {
            var logMessage = "INFO -  " + string.Format(format, arg0, arg1);
            Log(logMessage);
        }

        public void InfoFormat(string format, object arg0, object arg1, object arg2)
        {
            var logMessage = "INFO -  " + string.Format(format, arg0, arg1, arg2);
            Log(logMessage);
        }

        public void InfoFormat(IFormatProvider provider, string format, params Object[] args)
        {
            Log("INFO -  IFormatProvider not implemented");
        }

        public void Warn(object message)
        {
            var logMessage = string.Format("WARN - {0}", message);
            Log(logMessage);
        }

        public void Warn(object message, Exception exception)
        {
            var logMessage = string.Format("WARN - message: {0}, exception: {1}", message, exception);
            Log(logMessage);
        }

        public void WarnFormat(string format, params object[] args)
        {
            var logMessage = "WARN - " + string.Format(format, args);
            Log(logMessage);
        }

        public void WarnFormat(string format, object arg0)
        {
            var logMessage = "WARN - " + string.Format(format, arg0);
            Log(logMessage);
        }

        public void WarnFormat(string format, object arg0, object arg1)
        {
            var logMessage = "WARN - " + string.Format(format, arg0, arg1);
            Log(logMessage);
        }

        public void WarnFormat(string format, object arg0, object arg1, object arg2)
        {
            var logMessage = "WARN - " + string.Format(format, arg0, arg1, arg2);
            Log(logMessage);
        }

        public void WarnFormat(IFormatProvider provider, string format, params Object[] args)
        {
            Log("WARN - IFormatProvider not implemented");
        }

        public void Error(object message)
        {
            var logMessage = string.Format("ERROR -  {0}", message);
            Log(logMessage);
        }

        public void Error(object message, Exception exception)
        {
            var logMessage = string.Format("ERROR -  message: {0}, exception: {1}", message, exception);
            Log(logMessage);
        }

        /// <summary>
        /// Unlike the other levels, this passes format and args on to Log, which formats only when
        /// args are present. So ErrorFormat("x {0}") with no args logs x {0} as written, while
        /// DebugFormat would throw.
        /// </summary>
        public void ErrorFormat(string format, params object[] args)
        {
            var logMessage = "ERROR -  " + format;
            Log(logMessage, args);
        }

        /// <summary>
        /// arg0 is wrapped into a one-element args array, so formatting still happens, inside the
        /// session's Log.
        /// </summary>
        public void ErrorFormat(string format, object arg0)
        {
            var logMessage = "ERROR -  " + format;
            Log(logMessage, arg0);
        }

        /// <summary>
        /// This overload formats here, like the other levels do, not in Log.
        /// </summary>
        public void ErrorFormat(string format, object arg0, object arg1)
        {
            var logMessage = "ERROR -  " + string.Format(format, arg0, arg1);
            Log(logMessage);
        }

        /// <summary>
        /// The three args go to Log as its params array and are formatted there.
        /// </summary>
        public void ErrorFormat(string format, object arg0, object arg1, object arg2)
        {
            var logMessage = "ERROR -  " + format;
            Log(logMessage, arg0, arg1, arg2);
        }

        public void ErrorFormat(IFormatProvider provider, string format, params Object[] args)
        {
            Log("ERROR -  IFormatProvider not implemented");
        }

        public void Fatal(object message)
        {
            var logMessage = string.Format("FATAL -  {0}", message);
            Log(logMessage);
        }

        public void Fatal(object message, Exception exception)
        {
            var logMessage = string.Format("FATAL -  message: {0}, exception: {1}", message, exception);
            Log(logMessage);
        }

        public void FatalFormat(string format, params object[] args)
        {
            var logMessage = "FATAL -  " + string.Format(format, args);
            Log(logMessage);
        }

        public void FatalFormat(string format, object arg0)
        {
            var logMessage = "FATAL -  " + string.Format(format, arg0);
            Log(logMessage);
        }

        public void FatalFormat(string format, object arg0, object arg1)
        {
            var logMessage = "FATAL -  " + string.Format(format, arg0, arg1);
            Log(logMessage);
        }

        public void FatalFormat(string format, object arg0, object arg1, object arg2)
        {
            var logMessage = "FATAL -  " + string.Format(format, arg0, arg1, arg2);
            Log(logMessage);
        }

        public void FatalFormat(IFormatProvider provider, string format, params Object[] args)
        {
            Log("FATAL -  IFormatProvider not implemented");
        }

        /// <summary>
        /// Every level reports enabled, so callers that check before logging always build and send
        /// the message.
        /// </summary>
        public bool IsDebugEnabled 
        { 
            get 
            { 
                return true; 
            }
        }

        public bool IsInfoEnabled 
        { 
            get 
            { 
                return true; 
            }
        }

        public bool IsWarnEnabled 
        { 
            get 
            { 
                return true; 
            }
        }

        public bool IsErrorEnabled 
        { 
            get 
            { 
                return true; 
            }
        }

        public bool IsFatalEnabled 
        { 
            get 
            { 
                return true; 
            }
        }

        #endregion
    }
}
