/*
 * Hosts an IronPython engine that runs scripted commands and event hooks inside Revit. Initialize
 * must be called first: it creates the engine, loads host and WPF assemblies, extends the module
 * search path, sends script output to an appended log file and imports _bfboot into a shared boot
 * scope. Run and RunHook read a script, preferring a sibling ".bfx" file read through
 * Bfx.SourceText, and wrap its execution in _bfboot calls, with end_run in a finally block. Run
 * reports failures in a dialog, while RunHook compiles each path once and throttles its error
 * logging per hook.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using LansaVex.Host;
using IronPython.Hosting;
using IronPython.Runtime.Operations;
using Microsoft.Scripting.Hosting;

namespace LansaVex.Engine
{
    public class PyEngine : IBfEngine
    {
        private ScriptEngine _py;
        private ScriptScope _boot;
        /// <summary>
        /// Compiled hooks keyed by script path; entries are added but never removed, so a hook's
        /// source is read only on its first run.
        /// </summary>
        private readonly Dictionary<string, CompiledCode> _hookCode = new Dictionary<string, CompiledCode>();
        /// <summary>
        /// Time each hook's last error was logged, used to throttle repeated logging.
        /// </summary>
        private readonly Dictionary<string, DateTime> _hookErro = new Dictionary<string, DateTime>();
        private string _base, _ext;
        private Stream _out;

        public void Initialize(string baseDir, string extRoot)
        {
            _base = baseDir; _ext = extRoot;
            // Turns on IronPython frame tracking, which scripts using sys._getframe rely on.
            var opts = new Dictionary<string, object> { ["Frames"] = true, ["FullFrames"] = true };
            _py = Python.CreateEngine(opts);

            // preload das assemblies do host e WPF
            foreach (var asm in new[] {
                    typeof(Document).Assembly, typeof(UIApplication).Assembly, typeof(Bfx).Assembly,
                    typeof(System.Windows.Window).Assembly, typeof(System.Windows.UIElement).Assembly,
                    typeof(System.Windows.DependencyObject).Assembly, typeof(System.Xaml.XamlReader).Assembly })
            {
                // Load failures are ignored so one missing assembly does not stop startup.
                try { _py.Runtime.LoadAssembly(asm); } catch { }
            }

            // caminhos do mundo .NET no sys.path do IronPython
            var paths = _py.GetSearchPaths().ToList();
            // Appended after the default paths and only when absent, so repeated entries are not
            // added.
            foreach (var p in new[] { Path.Combine(_base, "shim"), Path.Combine(_base, "Lib"),
                                      Path.Combine(_base, "Lib", "site-packages"), Path.Combine(_ext, "lib") })
                if (!paths.Contains(p)) paths.Add(p);
            _py.SetSearchPaths(paths);

            // stdout/stderr do IronPython -> log
            try
            {
                var arq = Path.Combine(Log.Pasta, "LansaVex_PRO_saida.log");
                // Append keeps earlier output; ReadWrite sharing lets the log be opened elsewhere
                // while written. If opening fails, script output stays at the engine default.
                _out = new FileStream(arq, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
                _py.Runtime.IO.SetOutput(_out, Encoding.UTF8);
                _py.Runtime.IO.SetErrorOutput(_out, Encoding.UTF8);
            }
            catch { }

            _boot = _py.CreateScope();
            // If this import fails, Initialize throws; Run and RunHook both depend on the module
            // in _boot.
            _py.Execute("import _bfboot", _boot);
        }

        // ===== execução de comando =====
        public int Run(string scriptPath, ExternalCommandData data, out string message)
        {
            message = null;
            // Lookup order: scriptPath + ".bfx", then scriptPath itself, else a dialog and result
            // 2.
            string entrada = scriptPath + ".bfx";
            string src;
            if (File.Exists(entrada)) src = Bfx.SourceText(entrada);
            else if (File.Exists(scriptPath)) src = File.ReadAllText(scriptPath, Encoding.UTF8);
            else { TaskDialog.Show("LansaVex", "Comando não encontrado:\n" + scriptPath); return 2; }
            var scope = _py.CreateScope();
            scope.SetVariable("__file__", scriptPath);
            scope.SetVariable("__name__", "__main__");
            scope.SetVariable("__revit__", data.Application);
            scope.SetVariable("__commandData__", data);

            var boot = _boot.GetVariable("_bfboot");
            // A failing begin_run is only logged; the script still runs.
            try { boot.begin_run(data.Application, scriptPath); } catch (Exception e) { Log.Erro("begin_run", e); }
            try
            {
                // Results: 0 on success, 1 when the script calls sys.exit, 2 on error or missing
                // file.
                boot.run_main(scriptPath, src, data.Application, data);
                return 0;
            }
            catch (IronPython.Runtime.Exceptions.SystemExitException) { return 1; }
            catch (Exception ex)
            {
                string trace;
                try { trace = _py.GetService<ExceptionOperations>().FormatException(ex); } catch { trace = ex.ToString(); }
                // The title uses the script's folder name, e.g. ".../Export.pushbutton/script.py"
                // gives "Export.pushbutton".
                var rel = Log.Erro("Erro no comando " + Path.GetFileName(Path.GetDirectoryName(scriptPath)), trace);
                new TaskDialog("LansaVex")
                {
                    // Shows the last non-blank trace line; the expanded part keeps only the last
                    // 3000 characters, so a 5000-character trace shows characters 2000 onward.
                    MainInstruction = "O comando parou com um erro.",
                    MainContent = Ultima(trace) + "\n\nRelatório: " + rel,
                    ExpandedContent = trace.Length > 3000 ? trace.Substring(trace.Length - 3000) : trace
                }.Show();
                message = trace;
                return 2;
            }
            finally
            {
                try { boot.end_run(); } catch { }
                // Flushing makes the run's output reach the log file before returning.
                try { _out?.Flush(); } catch { }
            }
        }

        // ===== hooks de evento =====
        // scriptPath aponta para o hook original; preferimos a versão .bfx, como os comandos.
        public void RunHook(string scriptPath, object sender, object args, object doc)
        {
            // Reading or compile errors happen outside the try, so they go to the caller
            // unthrottled.
            if (!_hookCode.TryGetValue(scriptPath, out var code))
            {
                var entrada = scriptPath + ".bfx";
                var origem = File.Exists(entrada) ? Bfx.SourceText(entrada) : File.ReadAllText(scriptPath, Encoding.UTF8);
                code = _py.CreateScriptSourceFromString(origem, scriptPath, Microsoft.Scripting.SourceCodeKind.File).Compile();
                _hookCode[scriptPath] = code;
            }
            // A fresh scope per call keeps hook runs from sharing globals.
            var scope = _py.CreateScope();
            scope.SetVariable("__file__", scriptPath);
            scope.SetVariable("__name__", "__main__");

            var boot = _boot.GetVariable("_bfboot");
            try
            {
                boot.begin_hook(sender, args, doc, scriptPath);
                code.Execute(scope);
            }
            catch (IronPython.Runtime.Exceptions.SystemExitException) { }
            catch (Exception ex)
            {
                // Logs if never logged or over 60 seconds ago: errors at 0s and 61s are logged,
                // one at 30s is not.
                if (!_hookErro.TryGetValue(scriptPath, out var t0) || (DateTime.Now - t0).TotalSeconds > 60)
                {
                    _hookErro[scriptPath] = DateTime.Now;
                    string trace; try { trace = _py.GetService<ExceptionOperations>().FormatException(ex); } catch { trace = ex.ToString(); }
                    Log.Erro("Evento " + Path.GetFileName(scriptPath), trace);
                }
            }
            finally
            {
                try { boot.end_run(); } catch { }
            }
        }

        /// <summary>
        /// Returns the last non-blank line, trimmed; for a traceback ending "ValueError: x" that
        /// line is returned, and null or blank text gives "".
        /// </summary>
        private static string Ultima(string txt)
        {
            var l = (txt ?? "").Replace("\r", "").Split('\n').Where(x => x.Trim().Length > 0).ToArray();
            return l.Length == 0 ? "" : l[l.Length - 1].Trim();
        }
    }
}
