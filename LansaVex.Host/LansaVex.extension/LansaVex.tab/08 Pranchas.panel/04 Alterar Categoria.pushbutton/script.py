# Alterar Categoria: grava o parâmetro "Categoria" das pranchas selecionadas.
import sys
from Autodesk.Revit.DB import ViewSheet, Transaction
from Autodesk.Revit.UI import TaskDialog

uidoc = __revit__.ActiveUIDocument
doc = uidoc.Document
pranchas = [e for e in (doc.GetElement(i) for i in uidoc.Selection.GetElementIds()) if isinstance(e, ViewSheet)]
if not pranchas:
    TaskDialog.Show("LansaVex", "Selecione as pranchas.")
    sys.exit()

from System.Windows.Markup import XamlReader
janela = XamlReader.Parse(
    '<Window xmlns="http://schemas.microsoft.com/winfx/2006/xaml/presentation" Title="Alterar Categoria"'
    ' Width="300" SizeToContent="Height" WindowStartupLocation="CenterScreen"><StackPanel Margin="10">'
    '<TextBlock Text="Nova categoria:"/><TextBox Name="Valor" Margin="0,5"/>'
    '<Button Name="Ok" Content="OK" IsDefault="True" Width="80" HorizontalAlignment="Right"/>'
    '</StackPanel></Window>')


def ok(sender, args):
    janela.DialogResult = True


janela.FindName("Ok").Click += ok
categoria = janela.FindName("Valor").Text.strip() if janela.ShowDialog() else ""
if not categoria:
    sys.exit()

t = Transaction(doc, "Alterar Categoria")
t.Start()
n = 0
for p in pranchas:
    par = p.LookupParameter("Categoria")
    if par is not None and par.Set(categoria):
        n += 1
t.Commit()
TaskDialog.Show("LansaVex", "%d prancha(s) alterada(s)." % n)
