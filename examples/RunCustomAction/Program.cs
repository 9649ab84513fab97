/*
 * Finds a custom action by name through reflection over two assemblies, fills a Session from the
 * command-line pairs, invokes the action and reports what happened. The exit code is 0 when the
 * action returns, 1 when it throws, and 2 for missing arguments or an unknown name.
 */
using System;
using System.Linq;
using System.Reflection;
using Microsoft.Deployment.WindowsInstaller;

namespace RunCustomAction
{
    /// <summary>
    /// Plays the installer's part: RunCustomAction ActionName [NAME=VALUE ...] finds the
    /// [CustomAction] method of that name in the custom-action assemblies, calls it with a Session
    /// holding the given properties, and prints the result and the properties afterwards.
    /// </summary>
    public static class Program
    {
        private static readonly string[] CustomActionAssemblies = { "InstallerCustomActions.Common.Wind", "garbenia.IA.CustomActions" };

        [STAThread]
        public static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.Error.WriteLine("usage: RunCustomAction ActionName [NAME=VALUE ...]");
                return 2;
            }

            // Assemblies are searched in array order and the first public static method with that
            // exact, case-sensitive name and [CustomAction] wins; Assembly.Load throws if either
            // assembly cannot be loaded.
            var action = CustomActionAssemblies
                .SelectMany(name => Assembly.Load(name).GetTypes())
                .SelectMany(t => t.GetMethods(BindingFlags.Public | BindingFlags.Static))
                .FirstOrDefault(m => m.Name == args[0] && m.IsDefined(typeof(CustomActionAttribute), false));
            if (action == null)
            {
                Console.Error.WriteLine("no custom action named " + args[0]);
                return 2;
            }

            var session = new Session();
            foreach (var pair in args.Skip(1))
            {
                var split = pair.IndexOf('=');
                // A pair without '=' sets the property to empty, and only the first '=' splits, so
                // "A=b=c" gives A the value "b=c".
                session[split < 0 ? pair : pair.Substring(0, split)] = split < 0 ? string.Empty : pair.Substring(split + 1);
            }

            try
            {
                var result = (ActionResult)action.Invoke(null, new object[] { session });
                Console.WriteLine("ActionResult: " + result);
            }
            catch (TargetInvocationException e)
            {
                Console.WriteLine("Exception: " + e.InnerException);
                return 1;
            }
            finally
            {
                // In finally, so the properties are printed even when the action threw, showing
                // what it had set before failing.
                foreach (var property in session.Properties)
                {
                    Console.WriteLine("{0}={1}", property.Key, property.Value);
                }
            }
            return 0;
        }
    }
}
