# Hook de exemplo: roda quando um documento é aberto.
from Autodesk.Revit.UI import TaskDialog
TaskDialog.Show("LansaVex", "Documento aberto: " + __eventdoc__.Title)
