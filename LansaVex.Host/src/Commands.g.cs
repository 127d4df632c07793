using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace LansaVex.Host {
[Transaction(TransactionMode.Manual)]
public class Cmd_LansaVex_tab_08_Pranchas_04_Alterar_Categoria : IExternalCommand
{
    public Result Execute(ExternalCommandData c, ref string m, ElementSet e)
    {
        return Runner.Run(@"LansaVex.tab\08 Pranchas.panel\04 Alterar Categoria.pushbutton\script.py", c, ref m);
    }
}

}
