// Stand-in do Revit (host CAD, não reconstruído): só os membros que o LansaVex chama, com os nomes
// do Revit, e o que o exemplo precisa para fazer a parte do Revit (ler a faixa, abrir um documento).
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;

namespace Autodesk.Revit.Attributes
{
    public enum TransactionMode { Manual }
    public class TransactionAttribute : Attribute { public TransactionAttribute(TransactionMode mode) { } }
}

namespace Autodesk.Revit.DB
{
    public class ElementId { public ElementId(long value) { Value = value; } public long Value { get; } }
    public class ElementSet { }

    public class Element
    {
        public ElementId Id { get; internal set; }
        public string Name { get; set; }
        public Dictionary<string, Parameter> Parametros { get; } = new Dictionary<string, Parameter>();
        public Parameter LookupParameter(string name) { return Parametros.TryGetValue(name, out var p) ? p : null; }
    }
    public class ViewSheet : Element { }

    public class Parameter
    {
        string _valor;
        public bool Set(string value) { _valor = value; return true; }
        public string AsString() { return _valor; }
    }

    public class Document
    {
        readonly Dictionary<long, Element> _elementos = new Dictionary<long, Element>();
        public string Title { get; set; }
        public ElementId Adicionar(Element e) { e.Id = new ElementId(_elementos.Count + 1); _elementos[e.Id.Value] = e; return e.Id; }
        public Element GetElement(ElementId id) { return _elementos.TryGetValue(id.Value, out var e) ? e : null; }
    }

    public class Transaction
    {
        public Transaction(Document document, string name) { }
        /// <summary>
        /// Start and Commit do nothing here and return nothing; in Revit they return a
        /// TransactionStatus, and a document can only be changed inside a started transaction.
        /// </summary>
        public void Start() { }
        public void Commit() { }
    }
}

namespace Autodesk.Revit.DB.Events
{
    public class DocumentOpenedEventArgs : EventArgs
    {
        public DocumentOpenedEventArgs(Document document) { Document = document; }
        public Document Document { get; }
    }
}

namespace Autodesk.Revit.ApplicationServices
{
    public class ControlledApplication
    {
        public event EventHandler<DocumentOpenedEventArgs> DocumentOpened;
        // Parte do host: abrir um documento levanta DocumentOpened.
        public void Abrir(Document d) { DocumentOpened?.Invoke(this, new DocumentOpenedEventArgs(d)); }
    }
}

namespace Autodesk.Revit.UI.Selection
{
    public class Selection
    {
        ICollection<ElementId> _ids = new List<ElementId>();
        public ICollection<ElementId> GetElementIds() { return _ids; }
        public void SetElementIds(ICollection<ElementId> ids) { _ids = ids; }
    }
}

namespace Autodesk.Revit.UI
{
    public enum Result { Failed = -1, Succeeded = 0, Cancelled = 1 }

    public interface IExternalCommand { Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements); }

    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);
        Result OnShutdown(UIControlledApplication application);
    }

    public class ExternalCommandData { public UIApplication Application { get; set; } }
    public class UIApplication { public UIDocument ActiveUIDocument { get; set; } }

    public class UIDocument
    {
        public Document Document { get; set; }
        public Selection.Selection Selection { get; } = new Selection.Selection();
    }

    // Escreve no console o que mostraria.
    public class TaskDialog
    {
        readonly string _titulo;
        public TaskDialog(string title) { _titulo = title; }
        public string MainInstruction { get; set; }
        public string MainContent { get; set; }
        public string ExpandedContent { get; set; }
        /// <summary>
        /// This writes to the console and returns nothing; Revit's TaskDialog.Show opens a modal
        /// dialog and returns a TaskDialogResult.
        /// </summary>
        public void Show() { Console.WriteLine("[" + _titulo + "] " + MainInstruction + "\n" + MainContent + "\n" + ExpandedContent); }
        public static void Show(string title, string mainInstruction) { Console.WriteLine("[" + title + "] " + mainInstruction); }
    }

    public class PushButtonData
    {
        public PushButtonData(string name, string text, string assemblyName, string className)
        {
            Name = name; Text = text; AssemblyName = assemblyName; ClassName = className;
        }
        public string Name { get; }
        public string Text { get; }
        public string AssemblyName { get; }
        public string ClassName { get; }
    }

    public class RibbonPanel
    {
        public string Aba { get; set; }
        public string Name { get; set; }
        public List<PushButtonData> Itens { get; } = new List<PushButtonData>();
        public void AddItem(PushButtonData item) { Itens.Add(item); }
    }

    public class UIControlledApplication
    {
        public ApplicationServices.ControlledApplication ControlledApplication { get; } = new ApplicationServices.ControlledApplication();
        public List<string> Abas { get; } = new List<string>();
        public List<RibbonPanel> Paineis { get; } = new List<RibbonPanel>();
        public void CreateRibbonTab(string tabName) { Abas.Add(tabName); }
        public RibbonPanel CreateRibbonPanel(string tabName, string panelName)
        {
            var p = new RibbonPanel { Aba = tabName, Name = panelName };
            Paineis.Add(p);
            return p;
        }
    }
}
