/*
 * Runs the _bfboot.py shim in an IronPython engine whose only search path is the shim folder under
 * the test output. xUnit builds a new BootTests for each test, so each test gets a fresh engine
 * and scope. run_main must expose the script's path and the Revit objects under the expected names
 * and let SystemExit reach the caller. begin_run and begin_hook must be undone one level per
 * end_run, newest first. A real command script is run against the stub Revit types.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using IronPython.Hosting;
using IronPython.Runtime.Exceptions;
using Microsoft.Scripting.Hosting;
using Xunit;

// _bfboot.py como é distribuído (shim/ na pasta do add-in), no IronPython.
public class BootTests
{
    readonly ScriptEngine _py = Python.CreateEngine();
    readonly ScriptScope _s;
    readonly dynamic _boot;

    public BootTests()
    {
        _py.SetSearchPaths(new[] { Path.Combine(AppContext.BaseDirectory, "shim") });
        _s = _py.CreateScope();
        // The sys and builtins imports make both modules visible to the Py expressions, which run
        // in this same scope.
        _py.Execute("import _bfboot, builtins, sys", _s);
        _boot = _s.GetVariable("_bfboot");
    }

    bool Py(string expr) { return _py.Execute<bool>(expr, _s); }

    [Fact]
    public void RunMainDaOsNomesAoScriptEDeixaPassarSystemExit()
    {
        var app = new object(); var data = new object();
        // The script keeps its four names on sys, a module shared with the test scope, so they can
        // still be read after sys.exit.
        string src = "import sys\nsys.visto = (__file__, __name__, __revit__, __commandData__)\nsys.exit()";
        // sys.exit raises SystemExit, which reaches .NET as SystemExitException, so run_main has
        // to let it pass.
        Assert.Throws<SystemExitException>(() => _boot.run_main("/ext/cmd/script.py", src, app, data));
        var visto = (IronPython.Runtime.PythonTuple)_py.Execute("sys.visto", _s);
        Assert.Equal(new object[] { "/ext/cmd/script.py", "__main__", app, data }, visto);
    }

    [Fact]
    public void EndRunDesfazBeginRunEBeginHook()
    {
        _boot.begin_run("app", "/ext/cmd/script.py");
        Assert.True(Py("sys.path[0] == '/ext/cmd' and __revit__ == 'app'"));
        _boot.begin_hook("sender", "args", "doc", "/ext/hooks/doc-opened.py");
        Assert.True(Py("sys.path[0] == '/ext/hooks' and (__eventsender__, __eventargs__, __eventdoc__) == ('sender', 'args', 'doc')"));
        _boot.end_run();
        // The first end_run removes only the hook's path and names; the command's sys.path entry
        // and __revit__ must still be there.
        Assert.True(Py("sys.path[0] == '/ext/cmd' and not hasattr(builtins, '__eventdoc__') and __revit__ == 'app'"));
        _boot.end_run();
        Assert.True(Py("'/ext/cmd' not in sys.path and not hasattr(builtins, '__revit__')"));
    }

    [Fact]
    public void ScriptSemPranchasSelecionadasCancela()
    {
        // The stub Revit assembly is loaded into the engine so the script can import Document and
        // the other Revit types from it.
        _py.Runtime.LoadAssembly(typeof(Document).Assembly);
        string script = Path.Combine(AppContext.BaseDirectory, "LansaVex.extension", "LansaVex.tab", "08 Pranchas.panel", "04 Alterar Categoria.pushbutton", "script.py");
        var doc = new Document();
        var uidoc = new UIDocument { Document = doc };
        // The selection holds a plain Element, not a ViewSheet, so there are no selected sheets,
        // and the script is expected to end with SystemExit.
        uidoc.Selection.SetElementIds(new List<ElementId> { doc.Adicionar(new Element()) });
        var app = new UIApplication { ActiveUIDocument = uidoc };
        Assert.Throws<SystemExitException>(() => _boot.run_main(script, File.ReadAllText(script), app, new ExternalCommandData { Application = app }));
    }
}
