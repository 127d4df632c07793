// Faz a parte do Revit, e só ela, sobre o stand-in: inicia o add-in, clica cada botão, abre um documento.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

// The .addin manifest's Assembly entry may use Windows backslashes, so they become slashes before
// Path.GetFileName keeps only the file name, and the DLL is then looked for next to this program.
string pasta = AppContext.BaseDirectory;
var addin = XDocument.Load(Path.Combine(pasta, "LansaVex.addin")).Root.Element("AddIn");
string dll = Path.Combine(pasta, Path.GetFileName(addin.Element("Assembly").Value.Replace('\\', '/')));
var app = (IExternalApplication)Assembly.LoadFrom(dll).CreateInstance(addin.Element("FullClassName").Value);
var ui = new UIControlledApplication();
// OnStartup registers the tabs, panels and buttons on ui, and the loop below reads them back from
// ui.Paineis.
Console.WriteLine("OnStartup: " + app.OnStartup(ui));

var doc = new Document { Title = "Exemplo.rvt" };
var ids = new List<ElementId>();
var pranchas = new List<ViewSheet>();
foreach (string nome in new[] { "A-101", "A-102" })
{
    var f = new ViewSheet { Name = nome };
    // Without this entry, LookupParameter in the printing loop would return null and AsString
    // would throw.
    f.Parametros["Categoria"] = new Parameter();
    ids.Add(doc.Adicionar(f));
    pranchas.Add(f);
}
var uidoc = new UIDocument { Document = doc };
uidoc.Selection.SetElementIds(ids);
var data = new ExternalCommandData { Application = new UIApplication { ActiveUIDocument = uidoc } };

foreach (var painel in ui.Paineis)
    foreach (var b in painel.Itens)
    {
        Console.WriteLine(painel.Aba + " > " + painel.Name + " > " + b.Text + " (" + b.ClassName + ")");
        var cmd = (IExternalCommand)Assembly.LoadFrom(b.AssemblyName).CreateInstance(b.ClassName);
        string msg = null;
        // msg is passed by ref so a command can report text with its Result, and the catch keeps
        // one failing command from stopping the remaining buttons.
        try { Console.WriteLine("  Result: " + cmd.Execute(data, ref msg, new ElementSet()) + " " + msg); }
        catch (Exception ex) { Console.WriteLine("  o motor parou: " + ex.Message); }
        // Each sheet's Categoria is printed after every command, so the change each button made is
        // visible.
        foreach (var f in pranchas) Console.WriteLine("  " + f.Name + " Categoria = " + f.LookupParameter("Categoria").AsString());
    }

Console.WriteLine("Abrindo " + doc.Title);
// Abrir raises DocumentOpened on the handlers attached to ControlledApplication, for instance
// during OnStartup.
try { ui.ControlledApplication.Abrir(doc); }
catch (Exception ex) { Console.WriteLine("  o motor parou: " + ex.Message); }
