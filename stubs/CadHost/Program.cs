// Example host standing in for AutoCAD's side of LorroRio: opens a drawing (an XML file, see
// CadFacade.cs), starts the plug-in with the resources folder beside this program and runs the
// command named on the command line, handing over the drawing's objects where AutoCAD would hand
// over the user's selection.
// Usage: mono CadHost.exe <drawing.xml> <command>   (commands: the public methods of LorroRio.Commands)
using System;
using System.IO;
using LorroRio;

namespace CadHost
{
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.WriteLine("Usage: CadHost.exe <drawing.xml> <command>");
                return 1;
            }
            var cad = new CadFacade(args[0]);
            var commands = new Commands(cad, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources"));
            var command = typeof(Commands).GetMethod(args[1]);
            command.Invoke(commands, command.GetParameters().Length == 0 ? null : new object[] { cad.GetObjects() });
            return 0;
        }
    }
}
