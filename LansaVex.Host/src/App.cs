/*
 * Adds a LansaVex ribbon tab with one "Alterar Categoria" button bound to a command class. On
 * every document open, it runs the doc-opened hook script from the extension folder through
 * Runner, if File.Exists or Bfx.Exists finds it.
 */
using System.IO;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;

namespace LansaVex.Host {

// Aplicação do Revit: faixa de opções e hooks de evento.
public class App : IExternalApplication
{
    public Result OnStartup(UIControlledApplication app)
    {
        // Nomes de LansaVex.tab\08 Pranchas.panel\04 Alterar Categoria.pushbutton; os números só ordenam.
        app.CreateRibbonTab("LansaVex");
        var painel = app.CreateRibbonPanel("LansaVex", "Pranchas");
        var cmd = typeof(Cmd_LansaVex_tab_08_Pranchas_04_Alterar_Categoria);
        painel.AddItem(new PushButtonData(cmd.Name, "Alterar Categoria", cmd.Assembly.Location, cmd.FullName));
        // The handler stays subscribed for the whole session, since OnShutdown never removes it.
        app.ControlledApplication.DocumentOpened += DocumentoAberto;
        return Result.Succeeded;
    }

    public Result OnShutdown(UIControlledApplication app) { return Result.Succeeded; }

    static void DocumentoAberto(object sender, DocumentOpenedEventArgs args)
    {
        string hook = Path.Combine(Runner.Extensao, "hooks", "doc-opened.py");
        // If neither check finds the hook, opening a document does nothing here.
        if (File.Exists(hook) || Bfx.Exists(hook)) Runner.Hook(hook, sender, args, args.Document);
    }
}

}
