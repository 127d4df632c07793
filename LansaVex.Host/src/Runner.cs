using System.IO;
using System.Reflection;
using Autodesk.Revit.UI;

namespace LansaVex.Host {

// Carrega o motor (LansaVex.Engine.dll, ao lado deste assembly) uma só vez e o conduz: comandos e hooks.
public static class Runner
{
    static IBfEngine _motor;

    static string Pasta { get { return Path.GetDirectoryName(typeof(Runner).Assembly.Location); } }
    public static string Extensao { get { return Path.Combine(Pasta, "LansaVex.extension"); } }

    static IBfEngine Motor
    {
        get
        {
            if (_motor == null)
            {
                var m = (IBfEngine)Assembly.LoadFrom(Path.Combine(Pasta, "LansaVex.Engine.dll")).CreateInstance("LansaVex.Engine.PyEngine");
                m.Initialize(Pasta, Extensao);
                _motor = m;
            }
            return _motor;
        }
    }

    // script: relativo à raiz da extensão. O motor devolve 0/1/2.
    public static Result Run(string script, ExternalCommandData c, ref string m)
    {
        int r = Motor.Run(Path.Combine(Extensao, script), c, out string msg);
        m = msg;
        return r == 0 ? Result.Succeeded : r == 1 ? Result.Cancelled : Result.Failed;
    }

    public static void Hook(string script, object sender, object args, object doc) { Motor.RunHook(script, sender, args, doc); }
}

}
